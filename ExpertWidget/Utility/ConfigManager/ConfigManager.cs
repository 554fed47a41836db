/*
 * Moves the function command list between a signed local JSON file and the gRPC service.
 * GetFunctionList uses the file when it exists and its signature verifies. Otherwise it resets the
 * service, builds a default list from the service's feature names plus a trailing "None" entry,
 * and writes that list out signed. SaveFunctionList overwrites the file. ResetFunctionList deletes
 * it so the next GetFunctionList rebuilds it, and can also reset the service.
 */
using ExpertWidget.Global;
using ExpertWidget.Models;
using ExpertWidget.Utility.CCGrpcClientAgent;
using ExpertWidget.Utility.Logger;
using ExpertWidget.Utility.RsaSignature;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace ExpertWidget.Utility.ConfigManager
{
    [ExcludeFromCodeCoverage]
    internal class ConfigManager
    {
        public ConfigManager(){ }

        public List<FunctionCommand> GetFunctionList()
        {
            JsonParser jsonParser = new JsonParser(Constant.FUNCTION_LIST_PATH);
            // The existence check must come first, because FileIsVerify reads the file and would
            // throw on a missing one; && skips it in that case.
            if (jsonParser.FileIsExist() && jsonParser.FileIsVerify()) {
                return jsonParser.ReadJSONAsync().functionkey_list;
            }

            // Add function command list
            List<FunctionCommand> functionCommandList = new List<FunctionCommand>();
            // The return code is ignored. If the service is unreachable, the feature list comes
            // back empty and the default list holds only the "None" entry.
            new CCGrpcClientAgent.CCGrpcClientAgent().ResetFunctionCommandList();
            List<string> featureList = new CCGrpcClientAgent.CCGrpcClientAgent().GetFeatureList();
            foreach (string aFeature in featureList)
            {
                functionCommandList.Add(new FunctionCommand("default", aFeature));
            }
            functionCommandList.Add(new FunctionCommand("default", "None"));

            // Create the directory if not exists
            Directory.CreateDirectory(Constant.FOLDER_PATH);

            // write JOSN to the file
            JsonConfig config = new JsonConfig();
            // Each default entry is built from "default" and a feature name, and the same list is
            // both written to disk and returned.
            config.functionkey_list = functionCommandList;
            JsonParser writeJsonParser = new JsonParser(Constant.FUNCTION_LIST_PATH);  // config
            writeJsonParser.WriteJSONAsync(config);
            return functionCommandList;
        }

        public List<FunctionCommand> GetConfigList()
        {
            // Reads the list held by the service, not the local file, and returns an empty list
            // when the call fails.
            return new CCGrpcClientAgent.CCGrpcClientAgent().GetFunctionCommandList();
        }

        public void SaveFunctionList(List<FunctionCommand> list)
        {
            JsonParser jsonWriter = new JsonParser(Constant.FUNCTION_LIST_PATH);  // config
            JsonConfig config = new JsonConfig();
            config.functionkey_list = list;
            jsonWriter.WriteJSONAsync(config);
        }

        /// <summary>
        /// Returns 0 when resetConfig is false, otherwise the service's Ret code or -1.
        /// </summary>
        public int ResetFunctionList(bool resetConfig)
        {
            // Delete the local functionlist.json
            try {
                // Only IOException is caught. An UnauthorizedAccessException, for example from a
                // read-only file, reaches the caller.
                if (System.IO.File.Exists(Constant.FUNCTION_LIST_PATH)) {
                    System.IO.File.Delete(Constant.FUNCTION_LIST_PATH);
                }
            }
            catch (System.IO.IOException e) {
                Logger.Logger.Log(Logger.Logger.LogType.Error, "ResetFunctionList", e.Message);
            }

            // Reload functionlist.json
            if (resetConfig)
                return new CCGrpcClientAgent.CCGrpcClientAgent().ResetFunctionCommandList();
            else
                return 0;
        }
    }
}
