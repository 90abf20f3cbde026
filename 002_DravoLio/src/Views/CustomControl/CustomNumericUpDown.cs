/*
 * Provides a templated control that exposes a title, a tooltip, a title width, the numeric field's
 * width and height, and a Number value as dependency properties for the template of its default
 * style. Number carries a change callback that writes the new value back through SetCurrentValue,
 * which keeps any binding on it; the other properties use type defaults, null for strings and 0.0
 * for sizes.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    public class CustomNumericUpDown : Control
    {
        public static DependencyProperty TitleProperty;
        public static DependencyProperty ToolTipProperty;
        public static DependencyProperty TitleWidthProperty;
        public static DependencyProperty NumericUpDownWidthProperty;
        public static DependencyProperty NumericUpDownHeightProperty;
        public static DependencyProperty NumberProperty;

        static CustomNumericUpDown()
        {
            TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(CustomNumericUpDown));
            ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(string), typeof(CustomNumericUpDown));
            TitleWidthProperty = DependencyProperty.Register("TitleWidth", typeof(double), typeof(CustomNumericUpDown));
            NumericUpDownWidthProperty = DependencyProperty.Register("NumericUpDownWidth", typeof(double), typeof(CustomNumericUpDown));
            NumericUpDownHeightProperty = DependencyProperty.Register("NumericUpDownHeight", typeof(double), typeof(CustomNumericUpDown));
            // The default must be written as 0d: registering a double property with an int 0
            // default throws ArgumentException, since the default's type must match the property
            // type.
            NumberProperty = DependencyProperty.Register("Number", typeof(double), typeof(CustomNumericUpDown), new PropertyMetadata(0d, new PropertyChangedCallback(OnValuePropertyChanged)));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomNumericUpDown), new FrameworkPropertyMetadata(typeof(CustomNumericUpDown)));
        }

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public double Number
        {
            get
            {
                return (double)GetValue(NumberProperty);
            }
            set
            {
                SetValue(NumberProperty, value);
            }
        }

   

        /// <summary>
        /// Unlike the combo box sizes, these doubles carry no LengthConverter, so XAML values with
        /// unit suffixes such as "cm" are not converted.
        /// </summary>
        public double TitleWidth
        {
            get
            {
                return (double)GetValue(TitleWidthProperty);
            }
            set
            {
                SetValue(TitleWidthProperty, value);
            }
        }

        public double NumericUpDownWidth
        {
            get
            {
                return (double)GetValue(NumericUpDownWidthProperty);
            }
            set
            {
                SetValue(NumericUpDownWidthProperty, value);
            }
        }

        public double NumericUpDownHeight
        {
            get
            {
                return (double)GetValue(NumericUpDownHeightProperty);
            }
            set
            {
                SetValue(NumericUpDownHeightProperty, value);
            }
        }


        /// <summary>
        /// Hides FrameworkElement.ToolTip with a separate string property; reading ToolTip through
        /// a FrameworkElement reference gets the base value.
        /// </summary>
        public new string ToolTip
        {
            get
            {
                return (string)GetValue(ToolTipProperty);
            }
            set
            {
                SetValue(ToolTipProperty, value);
            }
        }


        /// <summary>
        /// NewValue is always a double here because the property is typed double; writing the same
        /// value back raises no second change.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            obj.SetCurrentValue(NumberProperty, (double)args.NewValue);
        }
    }
}
