// Stands in here for the NGettext.Wpf library: a small replacement written from this code base's calls.
// It hands on to NGettext (Catalog). This is not the maker's code.

using System;
using System.Globalization;
using System.Windows.Input; // ICommand lives in System.dll on .NET Framework 4.5+, so no WPF load.

namespace NGettext.Wpf
{
    /// <summary>Switches the current culture (argument: culture name or CultureInfo) and reloads the catalog.</summary>
    public class ChangeCultureCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is CultureInfo || (parameter is string s && s.Length > 0);
        }

        public void Execute(object parameter)
        {
            CultureInfo culture = parameter as CultureInfo
                ?? CultureInfo.GetCultureInfo((string)parameter ?? throw new ArgumentNullException(nameof(parameter)));
            Localizer.ChangeCulture(culture);
        }
    }
}
