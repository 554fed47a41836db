/*
 * Reads and writes the function list file, expanding environment variables in the stored path on
 * every access. Writing serializes the config as indented JSON and appends an RSA signature
 * directly after the final closing brace. Verifying and reading split the text at the last '}', so
 * everything after it is treated as the signature. Callers check FileIsExist and FileIsVerify
 * before calling ReadJSONAsync.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Newtonsoft.Json;

namespace ExpertWidget.Utility.ConfigManager
{
    [ExcludeFromCodeCoverage]
    internal class JsonParser
    {
        private string pathWithEnv;
        public JsonParser(string path)
        {
            pathWithEnv = path;
        }

        // Write to a json format
        public void WriteJSONAsync(JsonConfig config)
        {
            string file = JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented);

            DalneLia.Security.Cryptography.RSAEncryptor myRsaSignature = new DalneLia.Security.Cryptography.RSAEncryptor();
            string signature = myRsaSignature.Sign(file);
            // This layout depends on the signature text containing no '}' character, since readers
            // split at the last brace.
            file += signature;

            File.WriteAllText(Environment.ExpandEnvironmentVariables(pathWithEnv), file);
        }

        // Read from a json file
        public JsonConfig ReadJSONAsync()
        {
            string file = File.ReadAllText(Environment.ExpandEnvironmentVariables(pathWithEnv));
            // Drops the trailing signature so only the JSON reaches the deserializer.
            int closingTagPosition = file.LastIndexOf("}");
            JsonConfig result = JsonConvert.DeserializeObject<JsonConfig>(file.Remove(closingTagPosition + 1));
            result.dump();
            return result;
        }

        public bool FileIsExist()
        {
            return File.Exists(Environment.ExpandEnvironmentVariables(pathWithEnv));
        }

        public bool FileIsVerify()
        {
            string data = File.ReadAllText(Environment.ExpandEnvironmentVariables(pathWithEnv));
            int closingTagPosition = data.LastIndexOf("}");
            // Example: for the text "{...}ABC" of length 8, the last brace is at index 4, so the
            // signature is Substring(5, 3), which is "ABC".
            string signature = data.Substring(closingTagPosition + 1, data.Length - closingTagPosition - 1);
            try
            {
                data = data.Remove(closingTagPosition + 1);
            }
            catch
            {
                Logger.Logger.Log(Logger.Logger.LogType.Warn, "FileIsVerify",
                    "Can not find signature!");
                return false;
            }

            // Verify is given exactly the text that was signed on write, namely everything up to
            // and including the last brace.
            DalneLia.Security.Cryptography.RSAEncryptor myRsaSignature = new DalneLia.Security.Cryptography.RSAEncryptor();
            // if can't verify use the default config file.
            if (!myRsaSignature.Verify(data, signature))
            {
                return false;
            }

            return true;
        }
    }
}
