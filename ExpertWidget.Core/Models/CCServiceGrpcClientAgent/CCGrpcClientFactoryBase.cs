/*
 * Abstract seam through which CCGrpcClientAgent turns each new channel into a client.
 */
using Grpc.Net.Client;
using Ccgrpc;

namespace ExpertWidget.Models.CCServiceGrpcClientAgent
{
    public abstract class CCGrpcClientFactoryBase
    {
        public abstract CCGrpc.CCGrpcClient Generate(GrpcChannel channel);
    }
}
