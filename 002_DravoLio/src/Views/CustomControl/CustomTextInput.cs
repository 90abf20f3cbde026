/*
 * Defines a lookless labeled text field with a title, a text, widths for the title and the input,
 * and a string tooltip, all as dependency properties. Text starts null and has a change callback.
 * The horizontal and vertical subclasses reuse these properties with their own style keys.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// CustomTextInput
    /// </summary>
    public class CustomTextInput : System.Windows.Controls.Control
    {
        public static DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(CustomTextInput));
        public static DependencyProperty ToolTipProperty = DependencyProperty.Register(nameof(ToolTip), typeof(string), typeof(CustomTextInput));

        /// <summary>
        /// The widths have no metadata, so unset they are 0.
        /// </summary>
        public static DependencyProperty TitleWidthProperty = DependencyProperty.Register(nameof(TitleWidth), typeof(double), typeof(CustomTextInput));
        public static DependencyProperty InputWidthProperty = DependencyProperty.Register(nameof(InputWidth), typeof(double), typeof(CustomTextInput));
        public static DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(CustomTextInput), new PropertyMetadata(null, OnValuePropertyChanged));

        static CustomTextInput()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTextInput), new FrameworkPropertyMetadata(typeof(CustomTextInput)));
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public double TitleWidth { get => (double)GetValue(TitleWidthProperty); set => SetValue(TitleWidthProperty, value); }
        public double InputWidth { get => (double)GetValue(InputWidthProperty); set => SetValue(InputWidthProperty, value); }
        /// <summary>
        /// Hides the inherited object-typed ToolTip with a string version.
        /// </summary>
        public string ToolTip { get => (string)GetValue(ToolTipProperty); set => SetValue(ToolTipProperty, value); }

        /// <summary>
        /// Reasserts the incoming Text through SetCurrentValue, which leaves a binding on Text
        /// intact. Since the value matches, WPF raises no further change and the callback stops.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CustomTextInput).SetCurrentValue(TextProperty, (string)args.NewValue);
        }
    }
}
