/*
 * Declares a DataTemplateSelector with no members of its own, so base selection applies.
 */
using DravoLio.Views.Pojo;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Templates
{
    public class ArgumentsTemplateSelector : DataTemplateSelector
    {
    }
}
