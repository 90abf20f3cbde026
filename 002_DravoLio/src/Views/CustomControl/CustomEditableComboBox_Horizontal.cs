/*
 * Reuses every property of the editable combo box and only sets its own default style key, so the
 * theme can give this type a separate template.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    public class CustomEditableComboBox_Horizontal : CustomEditableComboBox
    {
        static CustomEditableComboBox_Horizontal()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomEditableComboBox_Horizontal), new FrameworkPropertyMetadata(typeof(CustomEditableComboBox_Horizontal)));
        }
    }
}
