/*
 * Decides whether a teaching tip opens: true only when the bound bool is false and the converter
 * parameter is a true bool.
 */
using System;
using Microsoft.UI.Xaml.Data;

namespace ExpertWidget.UI.Converters
{
    public class TeachingTipOpenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            bool isInvalid = (bool)value;
            // A null parameter counts as false; a non-null parameter that is not a bool throws on
            // the cast.
            bool isTouchRadioButtonSelected = parameter != null && (bool)parameter;
            bool isTeachingTipOpen = false;
            if (!isInvalid && isTouchRadioButtonSelected)
            {
                isTeachingTipOpen = true;
            }
            return isTeachingTipOpen;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
