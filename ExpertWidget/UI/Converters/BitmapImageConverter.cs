/*
 * Turns a bound value into a BitmapImage for one-way binding: a string becomes an absolute Uri, a
 * MemoryStream is decoded, and anything else gives null.
 */
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.IO;
using Windows.Storage;
using Windows.Storage.Streams;

namespace ExpertWidget.UI.Converters
{
    public class BitmapImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is string uri)
            {
                return new BitmapImage(new Uri(uri));
            }

            if (value is MemoryStream memStream)
            {
                // Rewind, so decoding starts at the first byte even if the stream was just
                // written.
                memStream.Position = 0;
                var bitmap = new BitmapImage();
                // Not awaited: the still-empty bitmap is returned and fills in once decoding
                // completes.
                _ = bitmap.SetSourceAsync(memStream.AsRandomAccessStream());
                return bitmap;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
