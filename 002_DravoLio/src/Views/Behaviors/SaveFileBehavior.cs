/*
 * Defines an attached boolean IsEnabled property for XAML. Setting it to true on a RadMenuItem
 * builds a SaveFileBehavior that holds that menu item.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace DravoLio.Views.Behaviors
{
    class SaveFileBehavior
    {
        /// <summary>
        /// No default value is given, so the property starts as false, the default for bool. The
        /// callback runs only when the value changes.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(SaveFileBehavior), new PropertyMetadata(OnIsEnabledPropertyChanged));
        private readonly RadMenuItem _menuItem;

        public SaveFileBehavior(RadMenuItem menuItem)
        {
            _menuItem = menuItem;
        }

        public static void SetIsEnabled(DependencyObject dependencyObject, bool enabled)
        {
            dependencyObject.SetValue(IsEnabledProperty, enabled);
        }

        /// <summary>
        /// The static Get and Set pair is the accessor pattern XAML uses to read and write the
        /// attached property.
        /// </summary>
        public static bool GetIsEnabled(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsEnabledProperty);
        }

        private static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var tHost = dependencyObject as RadMenuItem;
            // Hosts that are not RadMenuItem are ignored, and so is a change to false. Switching
            // the value from true back to false does nothing here.
            if (tHost != null && (bool)e.NewValue)
            {
                new SaveFileBehavior(tHost);
            }
        }
    }

}
