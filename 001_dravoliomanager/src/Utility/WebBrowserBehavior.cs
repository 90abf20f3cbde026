/*
 * Attached property Body, which lets XAML bind an HTML string to a WebBrowser, since WebBrowser
 * has no bindable content property of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace dravolio_manager.Utility
{
    public class WebBrowserBehavior
    {
        public static readonly DependencyProperty BodyProperty = DependencyProperty.RegisterAttached(
            "Body", typeof(string), typeof(WebBrowserBehavior), new PropertyMetadata(OnChanged));

        public static string GetBody(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(BodyProperty);
        }

        public static void SetBody(DependencyObject dependencyObject, string body)
        {
            dependencyObject.SetValue(BodyProperty, body);
        }

        /// <summary>
        /// Null or empty input is replaced by a single space, so a blank page is shown instead. The
        /// cast throws if the property is attached to anything other than a WebBrowser.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((WebBrowser)d).NavigateToString(string.IsNullOrEmpty((string)e.NewValue) ? " " : (string)e.NewValue);
    }
}
