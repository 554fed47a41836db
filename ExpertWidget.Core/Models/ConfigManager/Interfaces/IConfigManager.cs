using System.Collections.Generic;

namespace ExpertWidget.Models.ConfigManager.Interfaces
{
    /// <summary>
    /// Combines the locally stored command list with the remote key configuration.
    /// </summary>
    public interface IConfigManager<T> where T : IFunctionKeyConfig
    {
        /// <summary>
        /// True if the device supports the remote service which implements CMD_CODE_KEYFUNCTION triggered switching feature; false or null if the device doesn't support the remote service.
        /// </summary>
        bool? IsFnKeySwitchSupported { get; }

        /// <summary>
        /// Key configurations, which come from the client agent.
        /// </summary>
        List<T> GetConfigList();
        List<FunctionCommand> GetFuncCmdList();
        /// <summary>
        /// Resets both the key configuration and the command list.
        /// </summary>
        int ResetConfigAndFuncCmdList();
        void SaveLocalFuncCmdList(IList<FunctionCommand> list);
        /// <summary>
        /// data source: remote Azl gRPC service
        /// </summary>
        int SaveRemoteConfigList(IList<T> list);
        void NotifyFnLockedChanged();
    }
}
