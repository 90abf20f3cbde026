/*
 * Defines a lookless labeled path field: a title, a path string, widths for both parts, a string
 * tooltip and a command with its parameter, all held in dependency properties for a template to
 * use. Only Path has a change callback, which writes each new value back through SetCurrentValue;
 * the other properties are plain storage. The subclasses differ only by their default style key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// CustomPathSelector
    /// </summary>
    public class CustomPathSelector : System.Windows.Controls.Control
    {
        public static DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(CustomPathSelector));
        public static DependencyProperty ToolTipProperty = DependencyProperty.Register(nameof(ToolTip), typeof(string), typeof(CustomPathSelector));
        /// <summary>
        /// Command and CommandParameter are only stored. Nothing here executes them, so invoking
        /// the command depends on the template.
        /// </summary>
        public static DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(CustomPathSelector));
        public static DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(CustomPathSelector));

        /// <summary>
        /// Both widths default to 0 because no metadata is given.
        /// </summary>
        public static DependencyProperty TitleWidthProperty = DependencyProperty.Register(nameof(TitleWidth), typeof(double), typeof(CustomPathSelector));
        public static DependencyProperty PathWidthProperty = DependencyProperty.Register(nameof(PathWidth), typeof(double), typeof(CustomPathSelector));
        /// <summary>
        /// Path starts as null and is the only property here with a change callback.
        /// </summary>
        public static DependencyProperty PathProperty = DependencyProperty.Register(nameof(Path), typeof(string), typeof(CustomPathSelector), new PropertyMetadata(null, OnValuePropertyChanged));

        static CustomPathSelector()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomPathSelector), new FrameworkPropertyMetadata(typeof(CustomPathSelector)));
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string Path { get => (string)GetValue(PathProperty); set => SetValue(PathProperty, value); }

        public double TitleWidth { get => (double)GetValue(TitleWidthProperty); set => SetValue(TitleWidthProperty, value); }
        public double PathWidth { get => (double)GetValue(PathWidthProperty); set => SetValue(PathWidthProperty, value); }
        /// <summary>
        /// This string ToolTip hides the inherited FrameworkElement.ToolTip, so access through a
        /// base-typed reference reaches the framework property instead.
        /// </summary>
        public string ToolTip { get => (string)GetValue(ToolTipProperty); set => SetValue(ToolTipProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public Object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        /// <summary>
        /// Runs after Path changes and sets the same value again through SetCurrentValue, which
        /// changes the effective value without removing a binding. Because the value is equal, WPF
        /// raises no second change, so the callback does not recurse.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CustomPathSelector).SetCurrentValue(PathProperty, (string)args.NewValue);
        }
    }
}
