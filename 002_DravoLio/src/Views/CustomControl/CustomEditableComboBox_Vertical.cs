/*
 * Keeps all properties of the editable combo box and only registers its own default style key, so
 * the theme supplies a separate template for it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    public class CustomEditableComboBox_Vertical : CustomEditableComboBox
    {
        static CustomEditableComboBox_Vertical()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomEditableComboBox_Vertical), new FrameworkPropertyMetadata(typeof(CustomEditableComboBox_Vertical)));
        }
    }
}
