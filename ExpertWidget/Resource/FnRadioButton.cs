/*
 * A WPF RadioButton that adds two dependency properties, a string command name and a corner
 * radius, and looks up its own default style keyed on its type rather than inheriting the
 * RadioButton one.
 */
using System.Windows;
using System.Windows.Controls;

namespace ExpertWidget.Resource
{
    public class FnRadioButton : RadioButton
    {
        public static readonly DependencyProperty CommandNameProperty;
        public static readonly DependencyProperty CornerRadiusProperty;

        static FnRadioButton()
        {
            // Both properties are registered without metadata, so CommandName defaults to null and
            // CornerRadius to a radius of zero on every corner.
            CommandNameProperty = DependencyProperty.Register(nameof(CommandName), typeof(string), typeof(FnRadioButton));
            CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(FnRadioButton));
            // Without this override WPF would keep applying the RadioButton theme style, so a
            // template for this control would never be picked up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FnRadioButton), new FrameworkPropertyMetadata(typeof(FnRadioButton)));
        }

        public string CommandName
        {
            get => (string)GetValue(CommandNameProperty);
            set => SetValue(CommandNameProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
