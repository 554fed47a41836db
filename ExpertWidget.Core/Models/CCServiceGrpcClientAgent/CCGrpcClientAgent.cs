/*
 * Client for the local CCService gRPC endpoint that exchanges function-key configuration. Each
 * public call goes through CommunicateWithServer, which opens a fresh insecure channel, builds a
 * client with the injected factory, runs the request and shuts the channel down. Failures are
 * caught and logged, so callers receive an empty or partial list, or -1, instead of an exception.
 * Incoming function commands become T items whose key names are parsed into ints, padded to six
 * entries. Outgoing items are turned back into gRPC commands using each item's KeySymbol and the
 * lowercased command type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grpc.Core;
using Grpc.Net.Client;
using ExpertWidget.Models.CCServiceGrpcClientAgent.Interfaces;
using ExpertWidget.Kernel.Enumeration;
using NLogger = NLog;


namespace ExpertWidget.Models.CCServiceGrpcClientAgent
{
    /// <summary>
    /// client agent to CCService gRPC
    /// </summary>
    public class CCGrpcClientAgent<T> : IClientAgent<T> where T : IFunctionKeyConfig, new()
    {
        private CCGrpcClientFactoryBase _clientFactory;
        /// <summary>
        /// Loopback plaintext HTTP address, matching the insecure credentials below.
        /// </summary>
        private readonly string _ccGrpcChannelAddress = "http://127.0.0.1:55168";
        /// <summary>
        /// Stripped from every server key before parsing; any key that still contains _keyPrefixF
        /// is parsed as a VirtualKey name.
        /// </summary>
        private readonly string _keyPrefix = "fn";
        private readonly string _keyPrefixF = "F";
        /// <summary>
        /// Server lists shorter than this are padded with empty configs; longer ones are kept
        /// whole.
        /// </summary>
        private readonly int    _maxFunctionKeyConfigCount = 6;

        private readonly NLogger.ILogger _logger = NLogger.LogManager.GetCurrentClassLogger();
        private readonly ChannelCredentials _channelCredentials = ChannelCredentials.Insecure;
        
        public CCGrpcClientAgent(CCGrpcClientFactoryBase clientFactory)
        {
            _clientFactory = clientFactory;
        }

        public void NotifyFnLockedChanged()
        {
            try
            {
                CommunicateWithServer(client => {
                    // Sends a single event with a fixed Id; no result comes back to check.
                    client.NotifyEvent(new Ccgrpc.Event() { Id = 1048320 });
                });
            }
            catch (Exception e)
            {
                _logger.Error(e, "Communicate with GRPC error");
            }
        }
        
        public List<DefaultFunctionCommandTypeProvider> GetFeatureList()
        {
            List<DefaultFunctionCommandTypeProvider> retList = new List<DefaultFunctionCommandTypeProvider>();
            try
            {            
                CommunicateWithServer(client => {
                    var featureStringList = client.GetFeatureList(new Ccgrpc.Empty()).Feature.ToList();
                    _logger.Info($"Receive {featureStringList.Count} features from server");
                    // If an item fails partway through, retList keeps the features added so far
                    // and the caller receives that partial list.
                    foreach (string feature in featureStringList)
                    {
                        _logger.Info($"Add feature {feature} into list.");
                        retList.Add(new DefaultFunctionCommandTypeProvider(feature));
                    }
                });
            }
            catch (Exception e)
            {
                _logger.Error(e, "Communicate with GRPC error");
            }
            return retList;
        }

        public List<T> GetFuncKeyConfigList()
        {
            List<T> retList = new List<T>();
            try
            {
                CommunicateWithServer(client =>  {
                    List<Ccgrpc.FunctionCommand> funcList = client.GetFunctionCommandList(new Ccgrpc.Empty()).Functioncommand.ToList();
                    // The conversion catches its own errors, so a bad key yields the items
                    // converted before it, without padding.
                    retList = ConvertGrpcFuncCmdLstToFuncKeyConfigList(funcList);
                });
            }
            catch (Exception e)
            {
                _logger.Error(e, "Communicate with GRPC error");
            }

            return retList;
        }

        public int SetFuncKeyConfigList(IList<T> list)
        {
            Ccgrpc.Result result = new Ccgrpc.Result();
            // Preset so that any failure before a server reply returns -1.
            result.Ret = -1;
            try
            {
                // Converted before the channel opens; a null or empty list still produces an empty
                // FunctionCommandList, which is sent.
                Ccgrpc.FunctionCommandList grpcFuncCmdList = ConvertFuncKeyConfigListToGrpcFuncCmdLst(list);
                CommunicateWithServer(client => {
                    result = client.SetFunctionCommandList(grpcFuncCmdList);
                });
            }
            catch (Exception e)
            {
                _logger.Error(e, "Communicate with GRPC error");
            }
            return result.Ret;
        }

        public int ResetFunctionCommandList()
        {
            Ccgrpc.Result result = new Ccgrpc.Result();
            
            result.Ret = -1;
            try
            {
                CommunicateWithServer(client => {
                    result = client.ResetFunctionCommandList(new Ccgrpc.Empty());
                });
            }
            catch (Exception e)
            {
                _logger.Error(e, "Communicate with GRPC error");
            }
            return result.Ret;
        }
        
        private void CommunicateWithServer(Action<Ccgrpc.CCGrpc.CCGrpcClient> communicateAction)
        {
            GrpcChannelOptions channelOptions = new GrpcChannelOptions();
            channelOptions.Credentials = _channelCredentials;
            // The using block disposes the channel even if the action throws; the orderly shutdown
            // below runs only on success.
            using (GrpcChannel channel = GrpcChannel.ForAddress(_ccGrpcChannelAddress, channelOptions))
            {
                Ccgrpc.CCGrpc.CCGrpcClient client = _clientFactory.Generate(channel);
                communicateAction(client);
                // Blocks the calling thread until the shutdown finishes.
                channel.ShutdownAsync().Wait();
            }
        }
        
        private List<T> ConvertGrpcFuncCmdLstToFuncKeyConfigList(List<Ccgrpc.FunctionCommand> grpcList)
        {
            _logger.Info($"Receive {grpcList.Count} function command from server");
            List<T> retList = new List<T>();
            try
            {
                foreach (Ccgrpc.FunctionCommand grpcItem in grpcList)
                {
                    T funcKeyConfig = new T();
                    FunctionCommand funcCmd = new FunctionCommand(grpcItem);
                    // Also rewrites grpcItem.Key in place, removing the prefix from the received
                    // object.
                    ConvertGrpcKeyToFuncKeyConfigKey(grpcItem, funcKeyConfig);
                    funcKeyConfig.SelectedFunctionCommand = funcCmd;
                    retList.Add(funcKeyConfig);
                }
                // fill up the list with empty configs
                if (retList.Count < _maxFunctionKeyConfigCount)
                {
                    // For example, if the server returns 4 commands, 2 empty configs are appended
                    // to make 6.
                    for (int i = retList.Count; i < _maxFunctionKeyConfigCount; i++)
                    {
                        retList.Add(GetEmptyDefaultFunctionKeyConfig());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Cannot get command correctly.");
            }
            
            return retList;
        }

        private T GetEmptyDefaultFunctionKeyConfig()
        {
            var funcKeyConfig = new T();
            // int.MaxValue marks an unused slot; unlike converted items, IsKeyConfigActive is not
            // set here.
            funcKeyConfig.Key = int.MaxValue;
            funcKeyConfig.SelectedFunctionCommand = new FunctionCommand(SupportedDefaultFunctionCommandType.None);

            return funcKeyConfig;
        }

        private void ConvertGrpcKeyToFuncKeyConfigKey(Ccgrpc.FunctionCommand grpcItem, T funcKeyConfig)
        {
            funcKeyConfig.IsKeyConfigActive = true;
            // Every "fn" substring is removed: "fn5" becomes "5" and parses as 5, while "fnF5"
            // becomes "F5" and is parsed as VirtualKey.F5's numeric value. The Contains check is
            // case-sensitive. Other text makes int.Parse or Enum.Parse throw, which the caller
            // catches.
            grpcItem.Key = grpcItem.Key.Replace(_keyPrefix, "");
            if (grpcItem.Key.Contains(_keyPrefixF))
            {
                funcKeyConfig.Key = (int)(Windows.System.VirtualKey)System.Enum.Parse(typeof(Windows.System.VirtualKey), grpcItem.Key);
            }
            else
            {
                funcKeyConfig.Key = int.Parse(grpcItem.Key);
            }
        }
        
        private Ccgrpc.FunctionCommandList ConvertFuncKeyConfigListToGrpcFuncCmdLst(IList<T> funcKeyConfigList)
        {
            Ccgrpc.FunctionCommandList retList = new Ccgrpc.FunctionCommandList();

            if (
                funcKeyConfigList == null
                ||
                funcKeyConfigList.Count == 0
               )
            {
                _logger.Error("'funcKeyConfigList' is null or empty!");

                return retList;
            }

            foreach (T item in funcKeyConfigList)
            {
                var funcCmd = item.SelectedFunctionCommand;
                Ccgrpc.FunctionCommand grpcItem = new Ccgrpc.FunctionCommand();
                // Sends the item's KeySymbol string, not the numeric Key that incoming conversion
                // produces.
                grpcItem.Key = item.KeySymbol;
                // The command type's enum name is sent lowercased.
                grpcItem.Type = funcCmd.Type.ToString().ToLower();
                grpcItem.Name = funcCmd.Name;
                grpcItem.Path = funcCmd.Path;
                retList.Functioncommand.Add(grpcItem);
            }
            return retList;
        }
        
    }
}
