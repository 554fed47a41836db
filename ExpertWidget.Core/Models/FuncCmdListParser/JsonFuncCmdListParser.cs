/*
 * Saves a function command list as a JSON file with a signature appended after the final closing
 * brace, checks that signature, and reads the list back. WriteAsync serializes the list, strips
 * line breaks and tabs, signs the result and writes the JSON followed by the signature.
 * IsFileVerified splits the file at the last '}' and verifies the same normalized text. ReadAsync
 * also cuts at that brace and deserializes, but it doesn't check the signature.
 */
using System;
using System.Collections.Generic;
using DalneLia.Security.Cryptography;
using ExpertWidget.Models.FuncCmdListParser.Interfaces;
using Newtonsoft.Json;
using NLog;
using System.Text.RegularExpressions;
using System.IO.Abstractions;

namespace ExpertWidget.Models.FuncCmdListParser
{
    public class JsonFuncCmdListParser : IFuncCmdListParser
    {
        private readonly string _jsonFileFullPath;
        private readonly IEncryptor _encryptor;
        private readonly ILogger _logger;
        private readonly IFileSystem _fileSystem;

        public JsonFuncCmdListParser(IEncryptor encryptor, ILogger logger, IFileSystem fileSystem, string path)
        {
            _encryptor = encryptor;
            _logger = logger;
            _fileSystem = fileSystem;
            // Environment variables in the path, such as %LOCALAPPDATA%, are expanded once here,
            // so every method works on the same resolved path.
            _jsonFileFullPath = Environment.ExpandEnvironmentVariables(path);
        }

        public void WriteAsync(IList<FunctionCommand> lstFuncCmd)
        {
            var funcKeyList = new FunctionKeyList
            {
                FunctionCommands = new List<FunctionCommand>(lstFuncCmd)
            };

            try
            {
                var json = JsonConvert.SerializeObject(funcKeyList, Newtonsoft.Json.Formatting.Indented);

                // Newtonsoft writes line breaks inside string values as escape sequences, so this
                // removes only layout, and indentation spaces stay. IsFileVerified applies the
                // same replace, so the signed text and the checked text match.
                json = Regex.Replace(json, @"\t|\n|\r", "");

                string signHash = _encryptor.Sign(json);
                json += signHash;

                _fileSystem.File.WriteAllText(_jsonFileFullPath, json);
            }
            catch (Exception ex)
            {
                // Failures in serializing, signing or writing are logged and swallowed, so the
                // caller gets no sign that the file wasn't written.
                _logger.Error(ex.ToString());
            }
        }

        public List<FunctionCommand> ReadAsync()
        {
            var json = _fileSystem.File.ReadAllText(_jsonFileFullPath);

            // Everything after the last '}' is the signature, so cutting there leaves only the
            // JSON. This relies on the signature containing no '}'.
            int end = json.LastIndexOf("}", StringComparison.Ordinal);

            return JsonConvert.DeserializeObject<FunctionKeyList>(json.Remove(end + 1)).FunctionCommands;
        }

        public bool IsFileExists()
        {
            return _fileSystem.File.Exists(_jsonFileFullPath);
        }

        public bool IsFileVerified()
        {
            bool result = false;

            var json = _fileSystem.File.ReadAllText(_jsonFileFullPath);

            int searchStart = json.LastIndexOf("}");
            // Example: for "{...}ABC", searchStart points at the '}' and the substring is "ABC",
            // the text from just after the brace to the end.
            string originalSignHash = json.Substring(searchStart + 1, json.Length - searchStart - 1);

            try
            {
                json = json.Remove(searchStart + 1);
                json = Regex.Replace(json, @"\t|\n|\r", "");
                result = _encryptor.Verify(json, originalSignHash);
                _logger.Info($"JSON file verified: {result}");
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, " Signature not found, verification FAILED.");
            }

            return result;
        }
    }
}
