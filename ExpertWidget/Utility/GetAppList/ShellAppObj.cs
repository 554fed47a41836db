using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Drawing;
using ExpertWidget.Utility.Logger;
using ExpertWidget.Utility.ShellFolder;

namespace ExpertWidget.Utility.GetAppList
{
    /// <summary>
    /// Data for one listed app; ToString shows only name, id and path.
    /// </summary>
    public class ShellAppObj
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string SearchId { get; set; }
        public string appPath { get; set; }
        public System.Windows.Media.ImageSource ImageSource { get; set; }
        public bool IsSelected { get; set; }

        public override string ToString()
        {
            return $"name:{Name}" +
                    $"\nid:{Id}" +
                    $"\npath:{appPath}\n";
        }

        /// <summary>
        /// This method is to get the Apps Folder knownfolder
        /// </summary>
        /// <returns>return the AppFolder knownfolder that is same with Explorer's "Shell:appsfolder"</returns>
        public ShellObject GetAppsFolder()
        {
            // Get shell object from known folder, it can be get from the foldername, but won't be able to get their id
            return (ShellObject)KnownFolderHelper.FromKnownFolderId(new Guid("{1e87508d-89c2-42f0-8a7e-645a0f50ca58}")); 
        }

        /// <summary>
        /// This method is to extract the icon from the executable binary
        /// </summary>
        /// <param name="executablePath">path of executable file in translated windows FilePath type</param>
        /// <returns>return the Icon if there is associated icon in the binary</returns>
        public static Icon ExtractIconFromFilePath(string executablePath)
        {
            // Stays null when extraction throws, for example for a missing file; the failure is
            // only logged.
            Icon iconbmp = null;

            try
            {
                iconbmp = System.Drawing.Icon.ExtractAssociatedIcon(executablePath);
            }
            catch (Exception) { Logger.Logger.Log(Logger.Logger.LogType.Error, "ExtractIcon", "unable to extract the icon from the binary"); };

            return iconbmp;
        }

        /// <summary>
        /// This method is to convert Icon into ImageSource
        /// </summary>
        /// <param name="icon">the icon extracted from the corresponding binary</param>
        /// <returns>return the ImageSource so that it can be bind to the UI in List and ComboBox</returns>
        public static System.Windows.Media.ImageSource IconToImageSource(Icon icon)
        {
            // A null icon maps to the packaged default image, so the result of
            // ExtractIconFromFilePath can be passed straight in; Int32Rect.Empty takes the whole
            // icon.
            if (icon == null)
                return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/Default.png", UriKind.RelativeOrAbsolute));
            else
                return Imaging.CreateBitmapSourceFromHIcon(
                   icon.Handle,
                   System.Windows.Int32Rect.Empty,
                   BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
