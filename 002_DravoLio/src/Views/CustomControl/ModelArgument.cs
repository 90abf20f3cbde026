/*
 * Defines a lookless control that holds five strings for a template to display: a name, a
 * description of that name, a general description, a value and a link address. None has a callback
 * or metadata, so each starts null and is plain storage. The default style key makes WPF look up a
 * template registered for this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// 模型参数
    /// </summary>
    public class ModelArgument : System.Windows.Controls.Control
    {
        public static DependencyProperty CustomNameProperty = DependencyProperty.Register(nameof(CustomName), typeof(string), typeof(ModelArgument));
        public static DependencyProperty CustomNameDescriptionProperty = DependencyProperty.Register(nameof(CustomNameDescription), typeof(string), typeof(ModelArgument));
        public static DependencyProperty CustomDescriptionProperty = DependencyProperty.Register(nameof(CustomDescription), typeof(string), typeof(ModelArgument));
        public static DependencyProperty CustomValueProperty = DependencyProperty.Register(nameof(CustomValue), typeof(string), typeof(ModelArgument));
        /// <summary>
        /// CustomLinkUrl is only a string here. No code opens or checks it, so any navigation is
        /// left to the template.
        /// </summary>
        public static DependencyProperty CustomLinkUrlProperty = DependencyProperty.Register(nameof(CustomLinkUrl), typeof(string), typeof(ModelArgument));
        static ModelArgument()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ModelArgument), new FrameworkPropertyMetadata(typeof(ModelArgument)));
        }

        public string CustomName { get => (string)GetValue(CustomNameProperty); set => SetValue(CustomNameProperty, value); }
        public string CustomNameDescription { get => (string)GetValue(CustomNameDescriptionProperty); set => SetValue(CustomNameDescriptionProperty, value); }
        public string CustomDescription { get => (string)GetValue(CustomDescriptionProperty); set => SetValue(CustomDescriptionProperty, value); }
        public string CustomValue { get => (string)GetValue(CustomValueProperty); set => SetValue(CustomValueProperty, value); }
        public string CustomLinkUrl { get => (string)GetValue(CustomLinkUrlProperty); set => SetValue(CustomLinkUrlProperty, value); }
    }
}
