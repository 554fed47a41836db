/*
 * Wraps four calls to a gRPC service at a fixed loopback address, converting between the generated
 * Ccgrpc messages and the app's FunctionCommand model. Each method opens its own plaintext
 * channel, makes one blocking unary call, and then shuts the channel down. No state is kept apart
 * from the constant address, so the methods can be called in any order. RpcException and
 * ArgumentNullException are logged and swallowed: the list getters then return an empty list and
 * the setters return -1. Any other exception reaches the caller.
 */
using ExpertWidget.Global;
using ExpertWidget.Models;
using ExpertWidget.Utility.Logger;
using Grpc.Core;
using Grpc.Net.Client;
using Ccgrpc; 
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using FunctionCommand = ExpertWidget.Models.FunctionCommand;

namespace ExpertWidget.Utility.CCGrpcClientAgent
{
    [ExcludeFromCodeCoverage]
    internal class CCGrpcClientAgent
    {
        /// <summary>
        /// Plain http on the local machine, which is why every call builds its channel with
        /// ChannelCredentials.Insecure.
        /// </summary>
        private static readonly string _ccGrpcChannelAddress = "http://127.0.0.1:55168";

        public CCGrpcClientAgent()
        {
        }

        public List<string> GetFeatureList()
        {
            List<string> retFeatureList = new List<string>();
            try {
                var channelOptions = new GrpcChannelOptions { Credentials = ChannelCredentials.Insecure };
                // The using declaration disposes the channel when the try block exits, including
                // when the call throws, so the explicit shutdown below runs only after a
                // successful call.
                using var grpcChannel = GrpcChannel.ForAddress(_ccGrpcChannelAddress, channelOptions);
                var client = new CCGrpc.CCGrpcClient(grpcChannel);
                // Blocking call. Feature is a repeated protobuf field, and ToList builds a new
                // list from it.
                retFeatureList = client.GetFeatureList(new Empty()).Feature.ToList();
                // Wait blocks until shutdown finishes. If shutdown fails, the error arrives
                // wrapped in AggregateException, which neither catch handles.
                grpcChannel.ShutdownAsync().Wait();
            }
            catch (RpcException e) {
                Logger.Logger.Log(Logger.Logger.LogType.Error,
                                      "GetFeatureList", e.Message);
            }
            catch (ArgumentNullException e) {
                Logger.Logger.Log(Logger.Logger.LogType.Error, "GetFeatureList", e.Message);
            }

            // Empty both when the call failed and when the service reported no features; the
            // caller cannot tell these apart.
            return retFeatureList;
        }

        public List<FunctionCommand> GetFunctionCommandList()
        {
            List<FunctionCommand> retList = new List<FunctionCommand>();
            try {
                var channelOptions = new GrpcChannelOptions { Credentials = ChannelCredentials.Insecure };
                using var grpcChannel = GrpcChannel.ForAddress(_ccGrpcChannelAddress, channelOptions);
                var client = new CCGrpc.CCGrpcClient(grpcChannel);
                var ccFunctionList = client.GetFunctionCommandList(new Empty()).Functioncommand.ToList();
                // Entries keep the service's order, and each becomes a new model object with the
                // same key, type, name and path.
                foreach (var ccFunction in ccFunctionList)
                {
                    var function = new FunctionCommand();
                    function.key = ccFunction.Key;
                    function.type = ccFunction.Type;
                    function.name = ccFunction.Name;
                    function.path = ccFunction.Path;
                    retList.Add(function);
                }
                
                grpcChannel.ShutdownAsync().Wait();
            }
            catch (RpcException e) {
                Logger.Logger.Log(Logger.Logger.LogType.Error,
                                      "GetFunctionCommandList", e.Message);
            }
            catch (ArgumentNullException e) {
                Logger.Logger.Log(Logger.Logger.LogType.Error, "GetFunctionCommandList", e.Message);
            }

            return retList;
        }

        /// <summary>
        /// Sends the whole model list in one message and returns the service's Ret code.
        /// </summary>
        public int SetFunctionCommandList(List<FunctionCommand> list)
        {
            Ccgrpc.Result ret = new Ccgrpc.Result();
            // -1 stays in place unless a reply arrives, because ret is replaced only by a
            // successful call.
            ret.Ret = -1;
            try {
                var channelOptions = new GrpcChannelOptions { Credentials = ChannelCredentials.Insecure };
                using var grpcChannel = GrpcChannel.ForAddress(_ccGrpcChannelAddress, channelOptions);
                var client = new CCGrpc.CCGrpcClient(grpcChannel);
                var ccFunctionList = new FunctionCommandList();
                // A null list throws NullReferenceException here, which is not caught.
                foreach (var function in list)
                {
                    var ccFunction = new Ccgrpc.FunctionCommand();
                    // Generated protobuf string setters reject null with ArgumentNullException.
                    // One entry with a null string field therefore aborts the whole call, gets
                    // logged, and yields -1.
                    ccFunction.Key = function.key;
                    ccFunction.Type = function.type;
                    ccFunction.Name = function.name;
                    ccFunction.Path = function.path;
                    ccFunctionList.Functioncommand.Add(ccFunction);
                }
                ret = client.SetFunctionCommandList(ccFunctionList);
                grpcChannel.ShutdownAsync().Wait();
            }
            catch (RpcException e) {
                Logger.Logger.Log(Logger.Logger.LogType.Error,
                                      "SetFunctionCommandList", e.Message);
            }
            catch (ArgumentNullException e) {
                Logger.Logger.Log(Logger.Logger.LogType.Error, "SetFunctionCommandList", e.Message);
            }

            return ret.Ret;
        }

        /// <summary>
        /// Asks the service to restore its default function command list. Returns the service's Ret
        /// code, or -1 if the call failed.
        /// </summary>
        public int ResetFunctionCommandList()
        {
            Ccgrpc.Result ret = new Ccgrpc.Result();
            ret.Ret = -1;
            try {
                var channelOptions = new GrpcChannelOptions { Credentials = ChannelCredentials.Insecure };
                using var grpcChannel = GrpcChannel.ForAddress(_ccGrpcChannelAddress, channelOptions);
                var client = new CCGrpc.CCGrpcClient(grpcChannel);
                ret = client.ResetFunctionCommandList(new Empty());
                grpcChannel.ShutdownAsync().Wait();
            }
            catch (RpcException e) {
                Logger.Logger.Log(Logger.Logger.LogType.Error,
                                      "ResetFunctionCommandList", e.Message);
            }
            catch (ArgumentNullException e) {
                Logger.Logger.Log(Logger.Logger.LogType.Error, "ResetFunctionCommandList", e.Message);
            }

            return ret.Ret;
        }
    }
}
