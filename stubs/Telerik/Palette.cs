// Stands in here for Telerik UI for WPF (theme palette, icons, localization, app-wide switches); written for this code base, not the maker's code.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>Colours and fonts of the "Visual Studio 2013" look, with Light and Dark presets.</summary>
    public class VisualStudio2013Palette : INotifyPropertyChanged
    {
        public enum ColorVariation { Light, Dark, Blue }

        private static readonly VisualStudio2013Palette palette = new VisualStudio2013Palette();

        /// <summary>The current palette instance (one per application).</summary>
        public static VisualStudio2013Palette Palette => palette;

        private VisualStudio2013Palette()
        {
            Apply(ColorVariation.Light);
        }

        /// <summary>Switches all colours to the given variation.</summary>
        public static void LoadPreset(ColorVariation preset)
        {
            palette.Apply(preset);
        }

        public ColorVariation CurrentVariation { get; private set; }

        private void Apply(ColorVariation variation)
        {
            CurrentVariation = variation;
            // ColorVariation.Blue takes this else branch, so this stub gives it the Light colours
            // while CurrentVariation still reads Blue; the Telerik palette has its own Blue
            // colours.
            if (variation == ColorVariation.Dark)
            {
                MainColor = Rgb(0x2D, 0x2D, 0x30);
                AccentColor = Rgb(0x00, 0x7A, 0xCC);
                AccentDarkColor = Rgb(0x00, 0x5A, 0x9E);
                AccentMainColor = Rgb(0x3E, 0x3E, 0x40);
                BasicColor = Rgb(0x3F, 0x3F, 0x46);
                StrongColor = Rgb(0x99, 0x99, 0x99);
                MarkerColor = Rgb(0xF1, 0xF1, 0xF1);
                SelectedColor = Rgb(0xFF, 0xFF, 0xFF);
                ValidationColor = Rgb(0xFF, 0x33, 0x33);
                DefaultForegroundColor = Rgb(0xF1, 0xF1, 0xF1);
                ReadOnlyBackgroundColor = Rgb(0x2D, 0x2D, 0x30);
                ReadOnlyBorderColor = Rgb(0x3F, 0x3F, 0x46);
                AlternativeColor = Rgb(0x25, 0x25, 0x26);
                MouseOverColor = Rgb(0x3E, 0x3E, 0x40);
                HeaderColor = Rgb(0x00, 0x7A, 0xCC);
                DisabledForegroundColor = Rgb(0x65, 0x65, 0x65);
            }
            else
            {
                MainColor = Rgb(0xFF, 0xFF, 0xFF);
                AccentColor = Rgb(0x3E, 0x9B, 0xD7);
                AccentDarkColor = Rgb(0x00, 0x7A, 0xCC);
                AccentMainColor = Rgb(0xC9, 0xDE, 0xF5);
                BasicColor = Rgb(0xCC, 0xCE, 0xDB);
                StrongColor = Rgb(0x71, 0x71, 0x71);
                MarkerColor = Rgb(0x1E, 0x1E, 0x1E);
                SelectedColor = Rgb(0xFF, 0xFF, 0xFF);
                ValidationColor = Rgb(0xE5, 0x14, 0x00);
                DefaultForegroundColor = Rgb(0x1E, 0x1E, 0x1E);
                ReadOnlyBackgroundColor = Rgb(0xF5, 0xF5, 0xF5);
                ReadOnlyBorderColor = Rgb(0xCC, 0xCE, 0xDB);
                AlternativeColor = Rgb(0xF5, 0xF5, 0xF5);
                MouseOverColor = Rgb(0xC9, 0xDE, 0xF5);
                HeaderColor = Rgb(0x00, 0x7A, 0xCC);
                DisabledForegroundColor = Rgb(0xA2, 0xA4, 0xA5);
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        private static Color Rgb(byte r, byte g, byte b) => Color.FromArgb(0xFF, r, g, b);

        public Color MainColor { get; set; }
        public Color AccentColor { get; set; }
        public Color AccentDarkColor { get; set; }
        public Color AccentMainColor { get; set; }
        public Color BasicColor { get; set; }
        public Color StrongColor { get; set; }
        public Color MarkerColor { get; set; }
        public Color SelectedColor { get; set; }
        public Color ValidationColor { get; set; }
        public Color DefaultForegroundColor { get; set; }
        public Color ReadOnlyBackgroundColor { get; set; }
        public Color ReadOnlyBorderColor { get; set; }
        public Color AlternativeColor { get; set; }
        public Color MouseOverColor { get; set; }
        public Color HeaderColor { get; set; }
        public Color DisabledForegroundColor { get; set; }

        private FontFamily fontFamily = new FontFamily("Segoe UI");
        public FontFamily FontFamily
        {
            get { return fontFamily; }
            set { fontFamily = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FontFamily))); }
        }

        private double fontSize = 12;
        public double FontSize
        {
            get { return fontSize; }
            set { fontSize = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FontSize))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public enum IconsSet { Light, Dark, Modern }

    /// <summary>Remembers which icon set is in use.</summary>
    public static class IconSources
    {
        public static IconsSet CurrentIconsSet { get; private set; } = IconsSet.Light;

        public static void ChangeIconsSet(IconsSet iconsSet)
        {
            // This stub only records the chosen set and reloads no icon, unlike Telerik, where
            // changing the set swaps the icons that the controls show.
            CurrentIconsSet = iconsSet;
        }
    }

    /// <summary>Looks up UI strings; the callers swap in their own ResourceManager.</summary>
    public class LocalizationManager
    {
        private static LocalizationManager manager = new LocalizationManager();

        public static LocalizationManager Manager
        {
            get { return manager; }
            set { manager = value ?? new LocalizationManager(); }
        }

        public ResourceManager ResourceManager { get; set; }

        public CultureInfo Culture { get; set; }

        public virtual string GetStringOverride(string key)
        {
            return ResourceManager?.GetString(key, Culture ?? CultureInfo.CurrentUICulture);
        }

        public string GetString(string key)
        {
            return GetStringOverride(key) ?? key;
        }
    }
}

namespace Telerik.Windows.Automation.Peers
{
    public enum AutomationMode { Advanced, Basic, Disabled }

    /// <summary>App-wide UI automation switch.</summary>
    public static class AutomationManager
    {
        public static AutomationMode AutomationMode { get; set; } = AutomationMode.Advanced;
    }
}

namespace Telerik.Windows.Input.Touch
{
    /// <summary>App-wide touch switch.</summary>
    public static class TouchManager
    {
        public static bool IsTouchEnabled { get; set; } = true;
    }
}
