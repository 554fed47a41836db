/*
 * Serialization shape of the function list file: one public field that Newtonsoft writes under the
 * name functionkey_list, plus a helper that logs every entry at Info level.
 */
using ExpertWidget.Models;
using System.Collections.Generic;

namespace ExpertWidget.Utility.ConfigManager
{
    // dummy class for operating json
    internal class JsonConfig
    {
        public List<FunctionCommand> functionkey_list = new List<FunctionCommand>();

        public JsonConfig()
        {
            
        }

        public void dump() {
            foreach ( FunctionCommand functionKey in functionkey_list ) {
                Logger.Logger.Log(Logger.Logger.LogType.Info, "JsonConfig", "list: " + functionKey.Type + " ," + functionKey.Name + " ," + functionKey.Path);
            }
        }
    }
}
