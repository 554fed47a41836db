using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Kernel.Parameter;
using ExpertWidget.Models.ConfigManager.Interfaces;
using ExpertWidget.Models.CCServiceGrpcClientAgent.Interfaces;
using ExpertWidget.Models.FuncCmdListParser.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Abstractions;
using System.IO;
using NLogger = NLog;

namespace ExpertWidget.Models.ConfigManager
{
    /// <summary>
    /// This class is the implementation of <see cref="Models.ConfigManager.Interfaces.IConfigManager"/>. It will manaing the
    /// remote and local function command list. If the remote list is not existed, we still have one local copy that can
    /// be used for BRIVERIA Expert Widget.
    /// Once one command is changed the two lists will be updated.
    /// </summary>
    public class ConfigMgr<T> : IConfigManager<T> where T : IFunctionKeyConfig, new()
    {
        #region Private variables

        private readonly IClientAgent<T>         _clientAgent;
        private readonly IFuncCmdListParser      _funcCmdListParser;
        private readonly IFileSystem             _fileSystem;
        /// <summary>
        /// A null value means the feature list has not been fetched yet; the property getter
        /// fetches it lazily.
        /// </summary>
        private          bool?                   _isFnKeySwitchSupported;
        private readonly NLogger.ILogger         _logger = NLogger.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The symbol name of the command when the server supports Fn key switch in the bios setup.
        /// </summary>
        private readonly DefaultFunctionCommandTypeProvider _fnSwitchFeature = new DefaultFunctionCommandTypeProvider("FnKeySwitch");

        #endregion

        #region Properties
        /// <summary>
        /// Represent the server supports the Fn key switch status in the feature list, or have not get it yet.
        /// </summary>
        public bool? IsFnKeySwitchSupported
        {
            get
            {
                if (_isFnKeySwitchSupported == null)
                {
                    // This fetch calls the server, so the first read of the property can block on
                    // the service.
                    GetSupportedFeaturesAndSetFnKeySwitchStatus();
                }

                return _isFnKeySwitchSupported;
            }
            private set => _isFnKeySwitchSupported = value;
        }
        #endregion

        #region public Method

        /// <summary>
        /// Constructor for <see cref="ConfigMgr{T}"/>.
        /// </summary>
        /// <param name="clientAgent"></param>
        /// <param name="funcCmdListParser"></param>
        /// <param name="fileSystem"></param>
        /// <param name="logger"></param>
        public ConfigMgr(IClientAgent<T> clientAgent, IFuncCmdListParser funcCmdListParser, IFileSystem fileSystem, NLogger.ILogger logger = null)
        {
            _clientAgent = clientAgent;
            _funcCmdListParser = funcCmdListParser;
            _fileSystem = fileSystem;
            _logger = logger ?? NLogger.LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Notify the server that the setup button is clicked and changed.
        /// </summary>
        public void NotifyFnLockedChanged()
        {
            _clientAgent.NotifyFnLockedChanged();
        }

        /// <summary>
        /// Get function command list firstly for saving time.
        /// </summary>
        public List<FunctionCommand> GetFuncCmdList()
        {
            List<FunctionCommand> parsedLst;

            // The local file is used only when it exists and its signature verifies; otherwise the
            // list is rebuilt from the server.
            if (_funcCmdListParser.IsFileExists() && _funcCmdListParser.IsFileVerified())
            {
                parsedLst = ReadFuncCmdListFromLocalFileOrFromServerWhenFailed();
            }
            else
            {
                parsedLst = GetFuncCmdListFromServer();
            }

            return parsedLst;
        }

        /// <return>
        /// return empty list when sent name lookup error.
        /// </return>
        public List<T> GetConfigList()
        {
            return _clientAgent.GetFuncKeyConfigList();
        }

        /// <summary>
        /// This will reset the local and remote (<see cref="Kernel.Parameter.PathParameter.PathFunctionList"/> and server) function command lists.
        /// </summary>
        /// <returns>Return 0 means success. If it is -1 it represents fail.</returns>
        public int ResetConfigAndFuncCmdList()
        {
            int result = -1;

            try
            {
                // An IOException while deleting the list file is caught below, which returns -1
                // without resetting the server.
                if (_fileSystem.File.Exists(PathParameter.PathFunctionList))
                {
                    _fileSystem.File.Delete(PathParameter.PathFunctionList);
                }
                result = _clientAgent.ResetFunctionCommandList();
            }
            catch (IOException e)
            {
                _logger.Error(e);
            }

            return result;
        }

        /// <summary>
        /// Save the local function command(<see cref="Kernel.Parameter.PathParameter.PathFunctionList"/>).
        /// </summary>
        /// <param name="list"></param>
        public void SaveLocalFuncCmdList(IList<FunctionCommand> list)
        {
            // WriteAsync is not awaited here, so the write may still be running when this method
            // returns.
            _funcCmdListParser.WriteAsync(list);
        }

        /// <summary>
        /// Save the remote function key config list to the server.
        /// 
        ///     ***************** Important *****************
        ///  The config list should be the same as the previous get config list
        ///  except that you update the function command by FunctionCommand instance.
        ///  
        ///  Add or remove is forbidden.
        ///  
        ///     *********************************************
        /// </summary>
        /// <returns>Return 0 means success. If it is -1 it represents fail.</returns>
        public int SaveRemoteConfigList(IList<T> list)
        {
            return _clientAgent.SetFuncKeyConfigList(list);
        }
        #endregion

        #region Private Method

        /// <summary>
        /// When get function command list directly from the server and format it into
        /// local <see cref="Kernel.Parameter.PathParameter.PathFunctionList"/>.
        /// </summary>
        private List<FunctionCommand> GetFuncCmdListFromServer()
        {
            var parsedList = new List<FunctionCommand>();

            // The local copy and the server list are reset before the list is rebuilt; if the
            // reset fails, an empty list is returned.
            if (ResetConfigAndFuncCmdList().Equals(0))
            {
                var funcCmdTypeList = GetSupportedFeaturesAndSetFnKeySwitchStatus();
                
                if (funcCmdTypeList == null || funcCmdTypeList.Count == 0)
                {
                    _logger.Error("Feature List is null or empty!");
                }
                else
                {
                    parsedList = funcCmdTypeList.Select(x => new FunctionCommand(x)).ToList();
                    // A None command is always appended so the user can clear a key.
                    parsedList.Add(new FunctionCommand(SupportedDefaultFunctionCommandType.None));

                    _fileSystem.Directory.CreateDirectory(PathParameter.PathFolder);
                    _funcCmdListParser.WriteAsync(parsedList);
                }
            }
            
            return parsedList;
        }

        private List<DefaultFunctionCommandTypeProvider> GetSupportedFeaturesAndSetFnKeySwitchStatus()
        {
            var funcCmdTypeList = _clientAgent.GetFeatureList();

            // FnKeySwitch is removed from the returned list because it is a status flag rather
            // than a selectable command. This depends on DefaultFunctionCommandTypeProvider
            // equality matching by name.
            if (funcCmdTypeList != null && funcCmdTypeList.Contains(_fnSwitchFeature))
            {
                IsFnKeySwitchSupported = true;
                funcCmdTypeList.Remove(_fnSwitchFeature);
            }
            else
            {
                IsFnKeySwitchSupported = false;
            }

            return funcCmdTypeList;
        }

        /// <summary>
        /// Reaading local <see cref="Kernel.Parameter.PathParameter.PathFunctionList"/> first. If exception occurred while
        /// reading config file, then try to get/fill config list from server.
        /// </summary>
        /// <returns>FunctionCommand list</returns>
        private List<FunctionCommand> ReadFuncCmdListFromLocalFileOrFromServerWhenFailed()
        {
            List<FunctionCommand> parsedList;

            try
            {
                parsedList = _funcCmdListParser.ReadAsync();

                if (parsedList == null || parsedList.Count == 0)
                {
                    _logger.Error("Parsed FunctionCommand List is null or empty!");
                    // An empty or null local list falls back to the server, which also rewrites
                    // the local file.
                    parsedList = GetFuncCmdListFromServer();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e,"Exception occurred while reading local FunctionCommand file");
                parsedList = GetFuncCmdListFromServer();
            }

            return parsedList;
        }

        #endregion
    }
}
