/*
 * Builds a key label from the converter parameter, prefixing "Fn+" when the bound FnKeyOption is
 * LockFn. The parameter must be non-null and the value must be that enum.
 */
using System;
using ExpertWidget.Core.Kernel.Enumeration;
using Microsoft.UI.Xaml.Data;

namespace ExpertWidget.UI.Converters
{
    public class FnKeyLockedToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            string content = parameter.ToString();
            FnKeyOption isFnLocked = (FnKeyOption)value;

            if (isFnLocked == FnKeyOption.LockFn)
            {
                // With parameter "F5" and LockFn the label is "Fn+F5"; any other option leaves
                // "F5".
                content = "Fn+" + parameter.ToString();
            }

            return content;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
