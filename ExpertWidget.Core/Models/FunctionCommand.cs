/*
 * Models one command that can be bound to a function key: a built-in default command identified by
 * its Name, or a custom one such as an app with a Path. Instances come from a default type, from a
 * gRPC message, or from Newtonsoft through the JSON constructor, and the icon travels in JSON as
 * image_base64. ImageOrPath picks what to show. For an app that holds an image stream, that stream
 * is used. Otherwise it returns an icon path, looked up by Name for defaults and apps, or by Type
 * for other custom commands. Disposing the command disposes a held image stream.
 */
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Kernel.Parameter;
using ExpertWidget.Models.ShellFolder;
using ExpertWidget.Models.ShellFolder.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace ExpertWidget.Models
{
    public class FunctionCommand : IDisposable
    {
        public FunctionCommand(DefaultFunctionCommandTypeProvider commandType)
        {
            Type = FunctionCommandType.Default;
            // The original name is kept even when the provider parsed it to None. Path stays empty
            // and no icon is held.
            Name = commandType.OriginalTypeName;
        }

        public FunctionCommand(SupportedDefaultFunctionCommandType defaultCommandType)
        {
            Type = FunctionCommandType.Default;
            Name = defaultCommandType.ToString();
        }

        public FunctionCommand(Ccgrpc.FunctionCommand grpcItem, IShellAppObjMgr shellAppObjMgr)
        {
            // Parsing ignores case, so "app" and "App" both give FunctionCommandType.App. When
            // parsing fails, the command becomes Default with Name and Path unset, so Name reads
            // "None" and Path is empty.
            if (System.Enum.TryParse(grpcItem.Type,
                                     ignoreCase: true,
                                     out FunctionCommandType parsedType))
            {
                Type = parsedType;
                Name = grpcItem.Name;
                Path = grpcItem.Path;
                if (Type == FunctionCommandType.App)
                {
                    // Only App commands look up an icon here, using Path as the shell parsing
                    // name. AppExe commands built by this constructor hold no stream. The command
                    // keeps the same MemoryStream object that the ShellAppObj holds. If the app
                    // isn't found, nothing is stored.
                    var app = shellAppObjMgr.GetSpecifiedApp(Path);
                    if (app != null)
                    {
                        _customIconStream = app.ImageStream;
                    }
                }
            }
            else
            {
                Type = FunctionCommandType.Default;
            }
        }

        /// <summary>
        /// Uses a new ShellAppObjMgr, which enumerates the shell folder for App items.
        /// </summary>
        public FunctionCommand(Ccgrpc.FunctionCommand grpcItem) : this(grpcItem, new ShellAppObjMgr()) { }

        /// <summary>
        /// Newtonsoft passes type, name and path from the JSON. No JSON property feeds stream, so
        /// it stays null, and any icon arrives afterwards through the IconBase64 setter.
        /// </summary>
        [JsonConstructor]
        public FunctionCommand(FunctionCommandType type, string name, string path, MemoryStream stream = null)
        {
            Type = type;
            Name = name;
            Path = path;
            _customIconStream = stream;
        }

        [JsonProperty("type")]
        public FunctionCommandType Type { get; private set; }

        [JsonProperty("name")]
        public string Name
        {
            get
            {
                // An unset or empty name reads as "None". Such commands therefore compare equal in
                // Equals and look up the "None" entry in the default icon map.
                if (!string.IsNullOrEmpty(_name))
                {
                    return _name;
                }
                return "None";
            }
            private set => _name = value;
        }

        [JsonProperty("path")]
        public string Path { get; private set; } = string.Empty;


        [JsonIgnore]
        public object ImageOrPath
        {
            get
            {
                if (IsApp)
                {
                    // A value set through the setter that isn't a MemoryStream, such as a string,
                    // is passed over here, and the default icon path is used instead.
                    if (_customIconStream is MemoryStream)
                    {
                        return _customIconStream;
                    }
                    else
                    {
                        return GetDefaultIconPathAccordingToType();
                    }
                }

                string resultIconPath;
                if (Type == FunctionCommandType.Default)
                {
                    resultIconPath = GetDefaultIconPathAccordingToType();
                }
                else
                {
                    // Custom commands that aren't apps are looked up by Type, falling back to the
                    // generic asset icon when the type has no entry.
                    if (!FunctionCommandMappingParameter.CustomFunctionCommandIconPathMap.TryGetValue(Type, out resultIconPath))
                    {
                        resultIconPath = IconParameter.AssetsIconDefault;
                    }
                }
                return resultIconPath;
            }
            set => _customIconStream = value;
        }


        [JsonProperty("image_base64")]
        public string IconBase64
        {
            get
            {
                // Only app commands holding a MemoryStream give a value, and every path result
                // gives "". The JSON therefore carries image bytes only for apps.
                if (!(ImageOrPath is MemoryStream imageStream))
                {
                    return "";
                }
                // ToArray copies the whole buffer whatever the stream's position is.
                return Convert.ToBase64String(imageStream.ToArray());
            }
            set
            {
                // Null or empty input leaves any existing image in place.
                if (!string.IsNullOrEmpty(value))
                {
                    MemoryStream imageMemStream = new(Convert.FromBase64String(value))
                    {
                        Position = 0
                    };
                    ImageOrPath = imageMemStream;
                }
            }
        }


        [JsonIgnore]
        public bool IsCustom => Type != FunctionCommandType.Default;

        [JsonIgnore]
        public bool IsApp => Type == FunctionCommandType.App || Type == FunctionCommandType.AppExe;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override bool Equals(object obj)
        {
            var item = obj as FunctionCommand;
            return item != null &&
                   Type == item.Type &&
                   Name == item.Name &&
                   Path == item.Path;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // ImageOrPath returns the stored stream only when IsApp is true.
                if (ImageOrPath is MemoryStream imageStream)
                {
                    imageStream.Dispose();
                }
            }

            _disposed = true;
        }

        private string GetDefaultIconPathAccordingToType()
        {
            // Looks up the icon by Name, so a Default command built from a
            // SupportedDefaultFunctionCommandType member finds its entry by that member's text.
            if (!FunctionCommandMappingParameter.DefaultFunctionCommandIconPathMap.TryGetValue(Name, out string resultIconPath))
            {
                resultIconPath = IconParameter.AssetsIconDefault;
            }

            return resultIconPath;
        }

        private string _name;
        /// <summary>
        /// Holds whatever ImageOrPath was set to, normally a MemoryStream of image bytes. It is
        /// typed object, so the setter accepts any value.
        /// </summary>
        private object _customIconStream;
        private bool _disposed;
    }

    public class FunctionKeyList
    {
        /// <summary>
        /// Root object of the saved JSON. Its single property is named functionkey_list.
        /// </summary>
        [JsonProperty("functionkey_list")]
        public List<FunctionCommand> FunctionCommands { get; set; }
    }
}
