// Stand-in for DalneLia.Shell, a library of the maker's that this repo does not hold. The Windows
// shell's Apps folder is listed from the image files of the folder named by
// EXPERTWIDGET_APPS_FOLDER: Name is the file name without extension, ParsingName the file name,
// and the thumbnail the file's bytes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalneLia.Shell
{
    public interface IKnownFolder : IEnumerable<ShellObject>
    {
    }

    public class ShellThumbnail
    {
        private readonly string _path;

        internal ShellThumbnail(string path)
        {
            _path = path;
        }

        /// <summary>A new stream of the image each time.</summary>
        public MemoryStream BmpImgMemStream => new MemoryStream(File.ReadAllBytes(_path));
    }

    public class ShellObject
    {
        internal ShellObject(string name, string parsingName, ShellThumbnail thumbnail)
        {
            Name = name;
            ParsingName = parsingName;
            Thumbnail = thumbnail;
        }

        public string Name { get; }

        public string ParsingName { get; }

        public ShellThumbnail Thumbnail { get; }
    }

    public static class KnownFolderHelper
    {
        public const string AppsFolderVariable = "EXPERTWIDGET_APPS_FOLDER";

        private static readonly Guid AppsFolderId = new Guid("{1e87508d-89c2-42f0-8a7e-645a0f50ca58}");
        private static readonly string[] ImageExtensions = { ".png", ".bmp", ".jpg", ".jpeg", ".ico" };

        public static IKnownFolder FromKnownFolderId(Guid knownFolderId)
        {
            if (knownFolderId != AppsFolderId)
            {
                throw new ArgumentException($"Known folder {knownFolderId} is not available.", nameof(knownFolderId));
            }
            return new AppsFolder(Environment.GetEnvironmentVariable(AppsFolderVariable));
        }

        private sealed class AppsFolder : ShellObject, IKnownFolder
        {
            private readonly string _folder;

            public AppsFolder(string folder) : base("Applications", "shell:AppsFolder", null)
            {
                _folder = folder;
            }

            public IEnumerator<ShellObject> GetEnumerator()
            {
                var files = string.IsNullOrEmpty(_folder) || !Directory.Exists(_folder)
                    ? Enumerable.Empty<string>()
                    : Directory.EnumerateFiles(_folder)
                               .Where(f => ImageExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase))
                               .OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
                return files.Select(f => new ShellObject(Path.GetFileNameWithoutExtension(f), Path.GetFileName(f), new ShellThumbnail(f)))
                            .GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
