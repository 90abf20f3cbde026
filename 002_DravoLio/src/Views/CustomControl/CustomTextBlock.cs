/*
 * Provides a templated control exposing Title, Command and CommandParameter as dependency
 * properties for the template of its default style. The class has no code that runs Command;
 * whatever the template binds these to decides when it executes and with which parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DravoLio.Views.CustomControl
{
    public class CustomTextBlock : Control
    {
        public static DependencyProperty TitleProperty;
        public static DependencyProperty CommandProperty;
        public static DependencyProperty CommandParameterProperty;

        static CustomTextBlock()
        {
            CustomTextBlock.TitleProperty = DependencyProperty.Register("Title", typeof(String), typeof(CustomTextBlock));
            CustomTextBlock.CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomTextBlock));
            // Typed Object with no metadata, so the parameter defaults to null and accepts any
            // value.
            CustomTextBlock.CommandParameterProperty= DependencyProperty.Register("CommandParameter", typeof(Object), typeof(CustomTextBlock));
            // The theme style keyed by this type supplies the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTextBlock), new FrameworkPropertyMetadata(typeof(CustomTextBlock)));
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

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public Object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
