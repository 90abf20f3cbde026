/*
 * Defines a lookless WPF control that takes its template from a style keyed by its own type. It
 * exposes dependency properties for an orientation, a styled text label, a combo box (style,
 * items, selected item, index and command) and a text input (style, border brush and value). Any
 * visible behaviour comes from a template bound to these properties; the class itself only
 * registers them and handles five of them in change callbacks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DravoLio.Views.CustomControl
{
    class ModuleMappingListItem : Control
    {
        /// <summary>
        /// Each field holds the identifier returned by Register in the static constructor; XAML
        /// finds a property through the field named after it with "Property" added.
        /// </summary>
        public static DependencyProperty CustomOrientationProperty;
        public static DependencyProperty CustomTextStyleProperty;
        public static DependencyProperty CustomTextValueProperty;
        public static DependencyProperty CustomComboBoxStyleProperty;
        public static DependencyProperty CustomComboBoxItemsSourceProperty;
        public static DependencyProperty CustomComboBoxSelectedItemProperty;
        public static DependencyProperty CustomComboBoxSelectedIndexProperty;
        public static DependencyProperty CustomComboBoxCommandProperty;
        public static DependencyProperty CustomTextInputStyleProperty;
        public static DependencyProperty CustomTextInputBorderBrushProperty;
        public static DependencyProperty CustomTextInputValueProperty;

        /// <summary>
        /// Runs once for the type before any instance is created, so every property is registered
        /// before the first GetValue or SetValue.
        /// </summary>
        static ModuleMappingListItem()
        {
            // Registered without metadata, so the default is default(Orientation), which is
            // Horizontal; the style, text and brush properties registered the same way default to
            // null.
            CustomOrientationProperty = DependencyProperty.Register("CustomOrientation", typeof(Orientation), typeof(ModuleMappingListItem));

            CustomTextStyleProperty = DependencyProperty.Register("CustomTextStyle", typeof(Style), typeof(ModuleMappingListItem));
            CustomTextValueProperty = DependencyProperty.Register("CustomTextValue", typeof(string), typeof(ModuleMappingListItem));

            CustomComboBoxStyleProperty = DependencyProperty.Register("CustomComboBoxStyle", typeof(Style), typeof(ModuleMappingListItem));
            // ItemsSource and SelectedItem are typed object, so any collection or item can be
            // bound, and both default to null.
            CustomComboBoxItemsSourceProperty = DependencyProperty.Register("CustomComboBoxItemsSource", typeof(object), typeof(ModuleMappingListItem),
                new PropertyMetadata(null, new PropertyChangedCallback(OnItemsSourcePropertyChanged)));
            // Plain PropertyMetadata does not set BindsTwoWayByDefault, so a binding to
            // SelectedItem, SelectedIndex or CustomTextInputValue is one-way unless it sets
            // Mode=TwoWay.
            CustomComboBoxSelectedItemProperty = DependencyProperty.Register("CustomComboBoxSelectedItem", typeof(object), typeof(ModuleMappingListItem),
                new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedItemPropertyChanged)));
            // Defaults to 0 rather than -1, so an unbound control starts with the first item's
            // index.
            CustomComboBoxSelectedIndexProperty = DependencyProperty.Register("CustomComboBoxSelectedIndex", typeof(int), typeof(ModuleMappingListItem),
                new PropertyMetadata(0, new PropertyChangedCallback(OnSelectedIndexPropertyChanged)));
            CustomComboBoxCommandProperty = DependencyProperty.Register("CustomComboBoxCommand", typeof(ICommand), typeof(ModuleMappingListItem),
                new PropertyMetadata(null, new PropertyChangedCallback(OnComboBoxCommandPropertyChanged)));

            CustomTextInputStyleProperty = DependencyProperty.Register("CustomTextInputStyle", typeof(Style), typeof(ModuleMappingListItem));
            CustomTextInputBorderBrushProperty = DependencyProperty.Register("CustomTextInputBorderBrush", typeof(Brush), typeof(ModuleMappingListItem));

            CustomTextInputValueProperty = DependencyProperty.Register("CustomTextInputValue", typeof(string), typeof(ModuleMappingListItem),
                new PropertyMetadata(null, new PropertyChangedCallback(OnTextInputValuePropertyChanged)));

            // Overriding DefaultStyleKey makes WPF look for a theme style keyed by this type;
            // without one the control has no template and renders nothing.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModuleMappingListItem),
                new FrameworkPropertyMetadata(typeof(ModuleMappingListItem)));
        }

        public Orientation CustomOrientation
        {
            get { return (Orientation)GetValue(CustomOrientationProperty); }
            set { SetValue(CustomOrientationProperty, value); }
        }

        public Style CustomTextStyle
        {
            get { return (Style)GetValue(CustomTextStyleProperty); }
            set { SetValue(CustomTextStyleProperty, value); }
        }

        public string CustomTextValue
        {
            get { return (string)GetValue(CustomTextValueProperty); }
            set { SetValue(CustomTextValueProperty, value); }
        }

        public Style CustomComboBoxStyle
        {
            get { return (Style)GetValue(CustomComboBoxStyleProperty); }
            set { SetValue(CustomComboBoxStyleProperty, value); }
        }

        public object CustomComboBoxItemsSource
        {
            get { return GetValue(CustomComboBoxItemsSourceProperty); }
            set { SetValue(CustomComboBoxItemsSourceProperty, value); }
        }

        public object CustomComboBoxSelectedItem
        {
            get { return GetValue(CustomComboBoxSelectedItemProperty); }
            set { SetValue(CustomComboBoxSelectedItemProperty, value); }
        }

        /// <summary>
        /// The cast never meets null, because the property is an int with default 0.
        /// </summary>
        public int CustomComboBoxSelectedIndex
        {
            get { return (int)GetValue(CustomComboBoxSelectedIndexProperty); }
            set { SetValue(CustomComboBoxSelectedIndexProperty, value); }
        }

        /// <summary>
        /// Holds a command for the template to bind; the class itself never executes it.
        /// </summary>
        public ICommand CustomComboBoxCommand
        {
            get { return (ICommand)GetValue(CustomComboBoxCommandProperty); }
            set { SetValue(CustomComboBoxCommandProperty, value); }
        }

        public Style CustomTextInputStyle
        {
            get { return (Style)GetValue(CustomTextInputStyleProperty); }
            set { SetValue(CustomTextInputStyleProperty, value); }
        }

        public Brush CustomTextInputBorderBrush
        {
            get { return (Brush)GetValue(CustomTextInputBorderBrushProperty); }
            set { SetValue(CustomTextInputBorderBrushProperty, value); }
        }

        public string CustomTextInputValue
        {
            get { return (string)GetValue(CustomTextInputValueProperty); }
            set { SetValue(CustomTextInputValueProperty, value); }
        }

        /// <summary>
        /// The change callbacks assign the new value back to the same property. Setting a
        /// dependency property to its current value raises no second change, so this does not
        /// recurse. SetCurrentValue keeps any binding on the property in place.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ModuleMappingListItem modelMapListItem = (ModuleMappingListItem)obj;
            modelMapListItem.SetCurrentValue(CustomComboBoxItemsSourceProperty, args.NewValue);
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ModuleMappingListItem modelMapListItem = (ModuleMappingListItem)obj;
            modelMapListItem.SetCurrentValue(CustomComboBoxSelectedItemProperty, args.NewValue);
        }

        private static void OnSelectedIndexPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ModuleMappingListItem modelMapListItem = (ModuleMappingListItem)obj;
            // Unboxes the new value, which the property type guarantees to be an int.
            modelMapListItem.SetCurrentValue(CustomComboBoxSelectedIndexProperty, (int)args.NewValue);
        }

        private static void OnComboBoxCommandPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ModuleMappingListItem modelMapListItem = (ModuleMappingListItem)obj;
            // Casting null to ICommand gives null, so clearing the command passes through without
            // error.
            modelMapListItem.SetCurrentValue(CustomComboBoxCommandProperty, (ICommand)args.NewValue);
        }

        private static void OnTextInputValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ModuleMappingListItem modelMapListItem = (ModuleMappingListItem)obj;
            // The text input follows the same pattern; a null string passes through the cast
            // unchanged.
            modelMapListItem.SetCurrentValue(CustomTextInputValueProperty, (string)args.NewValue);
        }

    }
}
