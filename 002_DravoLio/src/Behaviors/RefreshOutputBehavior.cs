/*
 * Declares an internal class that has no members and no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using CefSharp.Wpf;

namespace DravoLio.Behaviors
{
    class RefreshOutputBehavior
    {
    }
}
