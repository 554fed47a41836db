/*
 * Concrete factory that wraps a supplied gRPC channel in a new generated CCGrpc client.
 */
using Grpc.Net.Client;
using Ccgrpc;



namespace ExpertWidget.Models.CCServiceGrpcClientAgent
{
    public class CCGrpcClientFactory : CCGrpcClientFactoryBase
    {
        public override CCGrpc.CCGrpcClient Generate(GrpcChannel channel)
        {
            return new CCGrpc.CCGrpcClient(channel);
        }
    }
}
