using System.Collections.Generic;

namespace ExpertWidget.Models.CCServiceGrpcClientAgent.Interfaces
{
    /// <summary>
    /// Client for the remote function-key service. T needs a parameterless constructor so that
    /// implementations can create entries from the replies.
    /// </summary>
    public interface IClientAgent<T> where T : IFunctionKeyConfig, new()
    {
        List<DefaultFunctionCommandTypeProvider> GetFeatureList();

        /// <returns>Func config info. Returns an empty list on gRPC error.</returns>
        List<T> GetFuncKeyConfigList();

        /// <summary>
        /// Returns an int status. Its meaning is set by the implementation.
        /// </summary>
        int ResetFunctionCommandList();

        /// <summary>
        ///     Sends to the remote service a collection of function-key settings
        /// </summary>
        /// <param name="list">The collection of function-key settings and the data structure is mirroring to remote azl gRPC</param>
        int SetFuncKeyConfigList(IList<T> list);
        /// <summary>
        /// Tells the remote side that the Fn lock state has changed.
        /// </summary>
        void NotifyFnLockedChanged();
    }
}
