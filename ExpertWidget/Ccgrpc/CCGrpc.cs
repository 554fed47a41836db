/*
 * Defines the client and server plumbing for the unary RPC service ccgrpc.CCGrpc, whose five calls
 * exchange Event, Result, Empty, FeatureList and FunctionCommandList messages. Each message type
 * gets a marshaller built from the two shared helpers. Each call gets a Method descriptor that
 * ties the service and call name to its request and response marshallers. On the server,
 * BindService maps those descriptors to the virtual handlers of a CCGrpcBase subclass. On the
 * client, CCGrpcClient sends requests through the same descriptors, so both sides must agree on
 * the names and message types set here.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Grpc.Core;

namespace Ccgrpc {
    public static class CCGrpc {
        /// <summary>
        /// gRPC builds each call path as /ccgrpc.CCGrpc/&lt;call name&gt;, so this string must
        /// match the peer's service definition exactly.
        /// </summary>
        private static readonly string __ServiceName = "ccgrpc.CCGrpc";

        /// <summary>
        /// Each marshaller pairs the shared serializer with a deserializer bound to that message's
        /// static Parser. One is needed per distinct request or response type, and these five cover
        /// every call below.
        /// </summary>
        private static readonly Marshaller<Event> __Marshaller_ccgrpc_Event = Marshallers.Create<Event>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, Event.Parser));
        private static readonly Marshaller<Result> __Marshaller_ccgrpc_Result = Marshallers.Create<Result>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, Result.Parser));
        private static readonly Marshaller<Empty> __Marshaller_ccgrpc_Empty = Marshallers.Create<Empty>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, Empty.Parser));
        private static readonly Marshaller<FeatureList> __Marshaller_ccgrpc_FeatureList = Marshallers.Create<FeatureList>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, FeatureList.Parser));
        private static readonly Marshaller<FunctionCommandList> __Marshaller_ccgrpc_FunctionCommandList = Marshallers.Create<FunctionCommandList>(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, FunctionCommandList.Parser));

        /// <summary>
        /// All five calls are unary, with one request message in and one response out. The call
        /// name string becomes the last path segment and must match the handler name on the other
        /// side.
        /// </summary>
        private static readonly Method<Event, Result> __Method_NotifyEvent = new Method<Event, Result>(MethodType.Unary, __ServiceName, "NotifyEvent", __Marshaller_ccgrpc_Event, __Marshaller_ccgrpc_Result);
        private static readonly Method<Empty, FeatureList> __Method_GetFeatureList = new Method<Empty, FeatureList>(MethodType.Unary, __ServiceName, "GetFeatureList", __Marshaller_ccgrpc_Empty, __Marshaller_ccgrpc_FeatureList);
        private static readonly Method<Empty, FunctionCommandList> __Method_GetFunctionCommandList = new Method<Empty, FunctionCommandList>(MethodType.Unary, __ServiceName, "GetFunctionCommandList", __Marshaller_ccgrpc_Empty, __Marshaller_ccgrpc_FunctionCommandList);
        /// <summary>
        /// Reuses the FunctionCommandList marshaller on the request side, the reverse direction of
        /// GetFunctionCommandList.
        /// </summary>
        private static readonly Method<FunctionCommandList, Result> __Method_SetFunctionCommandList = new Method<FunctionCommandList, Result>(MethodType.Unary, __ServiceName, "SetFunctionCommandList", __Marshaller_ccgrpc_FunctionCommandList, __Marshaller_ccgrpc_Result);
        /// <summary>
        /// The request is Empty, so the call name alone selects what the server does.
        /// </summary>
        private static readonly Method<Empty, Result> __Method_ResetFunctionCommandList = new Method<Empty, Result>(MethodType.Unary, __ServiceName, "ResetFunctionCommandList", __Marshaller_ccgrpc_Empty, __Marshaller_ccgrpc_Result);

        /// <summary>
        /// Messages implementing IBufferMessage are written straight into the context's buffer
        /// writer, which needs the exact size announced first through SetPayloadLength. Other
        /// messages are serialized to a byte array and handed over in a single Complete call.
        /// </summary>
        private static void __Helper_SerializeMessage(IMessage message, SerializationContext context) {
            if(message is IBufferMessage) {
                // CalculateSize must equal what WriteTo emits, because the declared length becomes
                // the frame's payload length.
                context.SetPayloadLength(message.CalculateSize());
                MessageExtensions.WriteTo(message, context.GetBufferWriter());
                // Complete with no arguments finalizes the bytes already in the buffer writer, and
                // the return skips the byte-array path.
                context.Complete();
                return;
            }
            context.Complete(MessageExtensions.ToByteArray(message));
        }

        /// <summary>
        /// Buffer-aware message types parse directly from the payload's read-only sequence without
        /// a copy. Other types get the payload copied into a new byte array first.
        /// </summary>
        private static T __Helper_DeserializeMessage<T>(DeserializationContext context, MessageParser<T> parser) where T : IMessage<T> {
            if(__Helper_MessageCache<T>.IsBufferMessage)
                return parser.ParseFrom(context.PayloadAsReadOnlySequence());
            return parser.ParseFrom(context.PayloadAsNewBuffer());
        }

        /// <summary>
        /// Static fields of a generic class exist once per closed type. This check therefore runs
        /// on first use for each T and is reused by every later call.
        /// </summary>
        private static class __Helper_MessageCache<T> {
            public static readonly bool IsBufferMessage = typeof(IBufferMessage).GetTypeInfo().IsAssignableFrom(typeof(T));
        }

        /// <summary>
        /// Takes index 0 of CcgrpcReflection's service list, which assumes this service is the
        /// first one declared there.
        /// </summary>
        public static ServiceDescriptor Descriptor => CcgrpcReflection.Descriptor.Services[0];

        /// <summary>
        /// Routes each call to the matching override on serviceImpl. Calls the subclass does not
        /// override reach the base handlers and fail with Unimplemented.
        /// </summary>
        public static ServerServiceDefinition BindService(CCGrpcBase serviceImpl) {
            return ServerServiceDefinition.CreateBuilder()
                .AddMethod(__Method_NotifyEvent, serviceImpl.NotifyEvent)
                .AddMethod(__Method_GetFeatureList, serviceImpl.GetFeatureList)
                .AddMethod(__Method_GetFunctionCommandList, serviceImpl.GetFunctionCommandList)
                .AddMethod(__Method_SetFunctionCommandList, serviceImpl.SetFunctionCommandList)
                .AddMethod(__Method_ResetFunctionCommandList, serviceImpl.ResetFunctionCommandList)
                .Build();
        }

        /// <summary>
        /// Registers the same five calls with a binder supplied by the host, which finds this
        /// method through the BindServiceMethod attribute on CCGrpcBase. When serviceImpl is null,
        /// every call is registered with a null handler, so the binder receives only the method
        /// descriptors.
        /// </summary>
        public static void BindService(ServiceBinderBase serviceBinder, CCGrpcBase serviceImpl) {
            serviceBinder.AddMethod(__Method_NotifyEvent, serviceImpl == null ? null : new UnaryServerMethod<Event, Result>(serviceImpl.NotifyEvent));
            serviceBinder.AddMethod(__Method_GetFeatureList, serviceImpl == null ? null : new UnaryServerMethod<Empty, FeatureList>(serviceImpl.GetFeatureList));
            serviceBinder.AddMethod(__Method_GetFunctionCommandList, serviceImpl == null ? null : new UnaryServerMethod<Empty, FunctionCommandList>(serviceImpl.GetFunctionCommandList));
            serviceBinder.AddMethod(__Method_SetFunctionCommandList, serviceImpl == null ? null : new UnaryServerMethod<FunctionCommandList, Result>(serviceImpl.SetFunctionCommandList));
            serviceBinder.AddMethod(__Method_ResetFunctionCommandList, serviceImpl == null ? null : new UnaryServerMethod<Empty, Result>(serviceImpl.ResetFunctionCommandList));
        }

        /// <summary>
        /// Server implementations derive from this class and override the calls they support. Each
        /// default handler throws an RpcException with StatusCode.Unimplemented and empty detail,
        /// which the client sees as that status instead of a response.
        /// </summary>
        [BindServiceMethod(typeof(CCGrpc), "BindService")]
        public abstract class CCGrpcBase {
            protected CCGrpcBase() {
            }

            /// <summary>
            /// The ServerCallContext carries the caller's headers, deadline and cancellation for
            /// this one request.
            /// </summary>
            public virtual Task<Result> NotifyEvent(Event request, ServerCallContext context) {
                throw new RpcException(new Status(StatusCode.Unimplemented, ""));
            }

            public virtual Task<FeatureList> GetFeatureList(Empty request, ServerCallContext context) {
                throw new RpcException(new Status(StatusCode.Unimplemented, ""));
            }

            public virtual Task<FunctionCommandList> GetFunctionCommandList(Empty request, ServerCallContext context) {
                throw new RpcException(new Status(StatusCode.Unimplemented, ""));
            }

            public virtual Task<Result> SetFunctionCommandList(FunctionCommandList request, ServerCallContext context) {
                throw new RpcException(new Status(StatusCode.Unimplemented, ""));
            }

            public virtual Task<Result> ResetFunctionCommandList(Empty request, ServerCallContext context) {
                throw new RpcException(new Status(StatusCode.Unimplemented, ""));
            }
        }

        /// <summary>
        /// Every call comes in four forms: blocking or async, each taking either separate headers,
        /// deadline and token, or a prepared CallOptions. The separate-argument forms only wrap
        /// their values into CallOptions and call the virtual CallOptions form, so overriding that
        /// form changes both.
        /// </summary>
        public class CCGrpcClient : ClientBase<CCGrpcClient> {
            public CCGrpcClient(ChannelBase channel) : base(channel) {
            }

            /// <summary>
            /// Sends every call through the given CallInvoker instead of one built from a channel.
            /// </summary>
            public CCGrpcClient(CallInvoker callInvoker) : base(callInvoker) {
            }

            protected CCGrpcClient() {
            }

            protected CCGrpcClient(ClientBaseConfiguration configuration) : base(configuration) {
            }

            /// <summary>
            /// Omitted arguments mean no extra headers, no deadline and a token that is never
            /// canceled.
            /// </summary>
            public virtual Result NotifyEvent(Event request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return NotifyEvent(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual Result NotifyEvent(Event request, CallOptions options) {
                // Blocks the calling thread until the Result arrives, and a non-OK status surfaces
                // as an RpcException. The null argument is the host, so the channel's own target
                // is used.
                return CallInvoker.BlockingUnaryCall(__Method_NotifyEvent, null, options, request);
            }

            public virtual AsyncUnaryCall<Result> NotifyEventAsync(Event request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return NotifyEventAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual AsyncUnaryCall<Result> NotifyEventAsync(Event request, CallOptions options) {
                // Returns at once. Awaiting the AsyncUnaryCall yields the Result or throws
                // RpcException, and the call object also exposes response headers and the final
                // status.
                return CallInvoker.AsyncUnaryCall(__Method_NotifyEvent, null, options, request);
            }

            public virtual FeatureList GetFeatureList(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return GetFeatureList(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual FeatureList GetFeatureList(Empty request, CallOptions options) {
                // The request is Empty, so the list's contents depend only on the server.
                return CallInvoker.BlockingUnaryCall(__Method_GetFeatureList, null, options, request);
            }

            public virtual AsyncUnaryCall<FeatureList> GetFeatureListAsync(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return GetFeatureListAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual AsyncUnaryCall<FeatureList> GetFeatureListAsync(Empty request, CallOptions options) {
                return CallInvoker.AsyncUnaryCall(__Method_GetFeatureList, null, options, request);
            }

            public virtual FunctionCommandList GetFunctionCommandList(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return GetFunctionCommandList(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual FunctionCommandList GetFunctionCommandList(Empty request, CallOptions options) {
                return CallInvoker.BlockingUnaryCall(__Method_GetFunctionCommandList, null, options, request);
            }

            public virtual AsyncUnaryCall<FunctionCommandList> GetFunctionCommandListAsync(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return GetFunctionCommandListAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual AsyncUnaryCall<FunctionCommandList> GetFunctionCommandListAsync(Empty request, CallOptions options) {
                return CallInvoker.AsyncUnaryCall(__Method_GetFunctionCommandList, null, options, request);
            }

            public virtual Result SetFunctionCommandList(FunctionCommandList request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return SetFunctionCommandList(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual Result SetFunctionCommandList(FunctionCommandList request, CallOptions options) {
                // Sends the whole list in one message, and the server's answer comes back as a
                // Result.
                return CallInvoker.BlockingUnaryCall(__Method_SetFunctionCommandList, null, options, request);
            }

            public virtual AsyncUnaryCall<Result> SetFunctionCommandListAsync(FunctionCommandList request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return SetFunctionCommandListAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual AsyncUnaryCall<Result> SetFunctionCommandListAsync(FunctionCommandList request, CallOptions options) {
                return CallInvoker.AsyncUnaryCall(__Method_SetFunctionCommandList, null, options, request);
            }

            public virtual Result ResetFunctionCommandList(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return ResetFunctionCommandList(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual Result ResetFunctionCommandList(Empty request, CallOptions options) {
                // Takes no input beyond the call itself and answers with a Result.
                return CallInvoker.BlockingUnaryCall(__Method_ResetFunctionCommandList, null, options, request);
            }

            public virtual AsyncUnaryCall<Result> ResetFunctionCommandListAsync(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default) {
                return ResetFunctionCommandListAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }

            public virtual AsyncUnaryCall<Result> ResetFunctionCommandListAsync(Empty request, CallOptions options) {
                return CallInvoker.AsyncUnaryCall(__Method_ResetFunctionCommandList, null, options, request);
            }

            /// <summary>
            /// ClientBase calls this to build a copy with changed configuration, such as another
            /// host, so the copy keeps this client type.
            /// </summary>
            protected override CCGrpcClient NewInstance(ClientBaseConfiguration configuration) {
                return new CCGrpcClient(configuration);
            }
        }
    }
}
