using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ExpertWidget.Utility.tools
{
    /// <summary>
    /// The class is used to convert the image to a Base64 formatted string
    /// </summary>
    public class Base64Converter
    {
        /// <summary>
        /// OnLoad decodes the whole image before the using block disposes the stream; a string that
        /// is not valid Base64 throws FormatException.
        /// </summary>
        public static ImageSource Base64ToImageSource(string base64String)
        {
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String)))
            {
                var retVal = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                return retVal;
            }
        }
        /// <summary>
        /// Method to convert image to a Base64 formatted string.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static string ImageSourceToBase64(ImageSource image)
        {
            // The image must be a BitmapSource, and the output is always PNG whatever format the
            // source came from.
            BitmapSource bitmapSource = image as BitmapSource;
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            BitmapFrame bitmapFrame = BitmapFrame.Create(bitmapSource);
            encoder.Frames.Add(bitmapFrame);

            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}
