/*
 * Holds a shell app's name, id and path together with its image in a MemoryStream, and owns that
 * stream: Dispose disposes it once. Objects compare equal on name, id and path, and they hash on
 * id alone, which keeps equal objects in the same bucket.
 */
using System.IO;
using NLog;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ExpertWidget.Models.ShellFolder
{
    public class ShellAppObj : IDisposable
    {
        public ShellAppObj(string name, string id, string appPath)
        {
            Name = name;
            Id = id;
            AppPath = appPath;

            try
            {
                // The icon associated with the file is drawn to a bitmap and saved as PNG. Save
                // leaves the stream positioned at its end. Readers such as
                // FunctionCommand.IconBase64 use ToArray, which ignores the position.
                using var icon = Icon.ExtractAssociatedIcon(appPath);
                ImageStream = new MemoryStream();
                using var bitmap = icon.ToBitmap();
                bitmap.Save(ImageStream, ImageFormat.Png);
            }
            catch (Exception ex)
            {
                // On failure the object is still built. ImageStream stays null, or keeps the
                // stream if it was created before the failing step.
                _logger.Error(ex, "[ ExtractIcon ] unable to extract the icon from the binary");
            }
        }

        public ShellAppObj(string name, string id, string appPath, MemoryStream imgMemStream)
        {
            Name = name;
            Id = id;
            AppPath = appPath;
            // The passed stream is taken over, and Dispose will dispose it.
            ImageStream = imgMemStream;
        }

        public string Name { get; private set; }
        public string Id { get; private set; }

        public string AppPath { get; private set; }
        public MemoryStream ImageStream { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override bool Equals(object obj)
        {
            var item = obj as ShellAppObj;
            return obj is ShellAppObj &&
                   string.Equals(Name, item.Name) &&
                   string.Equals(Id, item.Id) &&
                   string.Equals(AppPath, item.AppPath);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                ImageStream?.Dispose();
            }

            _disposed = true;
        }

        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        private bool _disposed;
    }
}
