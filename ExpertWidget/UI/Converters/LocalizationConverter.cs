/*
 * Produces the display name of a bound FunctionCommand for one-way binding. Commands whose Type is
 * not Default show their Name unchanged. Default commands with a listed Name get a string from the
 * resource class, and unlisted names fall back to the Name itself.
 */
using System;
using ExpertWidget.Models;
using Microsoft.UI.Xaml.Data;

namespace ExpertWidget.UI.Converters
{
    using ExpertWidget.Resources.StringResources;

    public class LocalizationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Stays empty when the value is not a FunctionCommand, so null or other inputs show a
            // blank label.
            string content = "";

            if (value is FunctionCommand item)
            {
                // Type is compared through its ToString text, so only a value printing exactly
                // "Default" is localized.
                if (item.Type.ToString() != "Default")
                {
                    return item.Name;
                }
                switch (item.Name)
                {
                    case "None": content = Resources.None; break;
                    case "WIFIController": content = Resources.WIFIController; break;
                    case "MobileController": content = Resources.MobileController; break;
                    case "BTController": content = Resources.BTController; break;
                    case "PowerScheme": content = Resources.PowerScheme; break;
                    case "PrivacyPanel": content = Resources.PrivacyPanel; break;
                    case "ConfLedService": content = Resources.ConfLedService; break;
                    // AcoverLED reuses the ConfLedService string, so both names show the same
                    // label.
                    case "AcoverLED": content = Resources.ConfLedService; break;
                    case "MiniLED": content = Resources.MiniLED; break;
                    case "OverDrive": content = Resources.OverDrive; break;
                    // Morpho and ArcSoft both map to the MotionTracking string.
                    case "Morpho": content = Resources.MotionTracking; break;
                    case "ArcSoft": content = Resources.MotionTracking; break;
                    case "PowerMode": content = Resources.PowerMode; break;
                    case "NumberPadLock": content = Resources.NumberPadLock; break;
                    default: content = item.Name; break;
                }
            }
            return content;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
