/*
 * Builds a MahApps.Metro window's resources from several XAML dictionaries, using a theme chosen
 * at construction. Both constructors center the window and call SetStartupTheme. On first use,
 * that method loads twelve per-instance dictionaries from fixed pack URIs. It then merges the
 * common colours, fonts and controls, one light or dark base, one accent picked by the theme, and
 * finally the window styles, and assigns the result as the window's Resources. A derived
 * constructor runs after this one, so it can already read keys from the merged resources.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evnonex.Base.UI
{
    /// <summary>
    /// Base dialog class with localized and themed control templates.
    /// </summary>
    public class ThemedDialog : MetroWindow
    {
        /// <summary>
        /// Each window loads its own copy of these dictionaries, and each theme uses only one base
        /// and one accent from the set.
        /// </summary>
        private ResourceDictionary _rdColours;

        private ResourceDictionary _rdFonts;

        private ResourceDictionary _rdControls;

        private ResourceDictionary _rdBaseLight;

        private ResourceDictionary _rdBaseDark;

        private ResourceDictionary _rdWindowStyles;

        private ResourceDictionary _rdAccentBlue;

        private ResourceDictionary _rdAccentGreen;

        private ResourceDictionary _rdAccentOrange;

        private ResourceDictionary _rdAccentRed;

        private ResourceDictionary _rdAccentPurple;

        private ResourceDictionary _rdAccentEvnonex;

        /// <summary>
        /// The URIs are static and shared by every instance; only the dictionaries built from them
        /// are per instance.
        /// </summary>
        private static readonly Uri AccentGreenUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/Green.xaml");

        private static readonly Uri AccentBlueUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/Blue.xaml");

        private static readonly Uri AccentOrangeUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/Orange.xaml");

        private static readonly Uri AccentRedUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/Red.xaml");

        private static readonly Uri AccentPurpleUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/Purple.xaml");

        /// <summary>
        /// Unlike the other accents, this file is looked up inside the MahApps.Metro assembly under
        /// the Evnonex name, so that assembly must contain it.
        /// </summary>
        private static readonly Uri AccentEvnonexUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/Evnonex.xaml");

        private static readonly Uri ColoursUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Colours.xaml");

        private static readonly Uri FontsUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Fonts.xaml");

        private static readonly Uri ControlsUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Controls.xaml");

        private static readonly Uri BaseLightUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/BaseLight.xaml");

        private static readonly Uri BaseDarkUri = new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/BaseDark.xaml");

        /// <summary>
        /// This is the only URI that points into this library's own assembly rather than
        /// MahApps.Metro; its dictionary is merged last.
        /// </summary>
        private static readonly Uri WindowStylesUri = new Uri("pack://application:,,,/Evnonex.Base.UI;component/Themes/Evnonex.Theme.Windows.xaml");

        /// <summary>
        /// This flag is per instance and starts false, so the first SetStartupTheme call on each
        /// window loads all twelve dictionaries.
        /// </summary>
        private bool _resourceDictionariesInitialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="Evnonex.Base.UI.ThemedDialog"/> class with the Evnonex theme.
        /// </summary>
        public ThemedDialog()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // This runs in the base constructor, so a derived class that reads Resources
            // afterwards finds the themed keys already present.
            this.SetStartupTheme(Theme.Evnonex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Evnonex.Base.UI.ThemedDialog"/> class with a given theme.
        /// </summary>
        /// <param name="theme">Theme to apply.</param>
        public ThemedDialog(Theme theme)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Any Theme value is accepted here, including None or an undefined number;
            // SetStartupTheme decides what gets merged.
            this.SetStartupTheme(theme);
        }

        /// <summary>
        /// Creates the resource dictionaries.
        /// </summary>
        private void InitializeResourceDictionaries()
        {
            _rdColours = new ResourceDictionary();
            // Setting Source loads the XAML right away, so a pack URI that cannot be resolved
            // throws here, inside the window's constructor.
            _rdColours.Source = ColoursUri;

            _rdFonts = new ResourceDictionary();
            _rdFonts.Source = FontsUri;

            _rdControls = new ResourceDictionary();
            _rdControls.Source = ControlsUri;

            _rdBaseLight = new ResourceDictionary();
            _rdBaseLight.Source = BaseLightUri;

            _rdBaseDark = new ResourceDictionary();
            _rdBaseDark.Source = BaseDarkUri;

            _rdWindowStyles = new ResourceDictionary();
            _rdWindowStyles.Source = WindowStylesUri;

            _rdAccentBlue = new ResourceDictionary();
            _rdAccentBlue.Source = AccentBlueUri;

            _rdAccentGreen = new ResourceDictionary();
            _rdAccentGreen.Source = AccentGreenUri;

            _rdAccentOrange = new ResourceDictionary();
            _rdAccentOrange.Source = AccentOrangeUri;

            _rdAccentRed = new ResourceDictionary();
            _rdAccentRed.Source = AccentRedUri;

            _rdAccentPurple = new ResourceDictionary();
            _rdAccentPurple.Source = AccentPurpleUri;

            _rdAccentEvnonex = new ResourceDictionary();
            _rdAccentEvnonex.Source = AccentEvnonexUri;

            // The flag is set only after all loads succeed, so an exception above leaves it false.
            _resourceDictionariesInitialized = true;
        }

        /// <summary>
        /// Sets the resource dictionaries to apply the style with the given theme.
        /// </summary>
        /// <param name="theme">Theme to apply.</param>
        private void SetStartupTheme(Theme theme)
        {
            if (!_resourceDictionariesInitialized)
            {
                InitializeResourceDictionaries();
            }

            // A new dictionary is built on each call; the cached dictionaries are reused inside it
            // instead of being reloaded.
            ResourceDictionary styleResource = new ResourceDictionary();

            // These three are merged for every theme, even None or a value that matches no branch
            // below.
            styleResource.MergedDictionaries.Add(_rdColours);
            styleResource.MergedDictionaries.Add(_rdFonts);
            styleResource.MergedDictionaries.Add(_rdControls);

            // Each branch adds one base and then one accent; for example, BlueDark yields Colours,
            // Fonts, Controls, BaseDark, AccentBlue and WindowStyles, which is six dictionaries.
            // None or an undefined value adds neither, which leaves only four dictionaries.
            if (theme == Theme.Evnonex)
            {
                styleResource.MergedDictionaries.Add(_rdBaseLight);
                styleResource.MergedDictionaries.Add(_rdAccentEvnonex);
            }
            else if (theme == Theme.EvnonexDark)
            {
                styleResource.MergedDictionaries.Add(_rdBaseDark);
                styleResource.MergedDictionaries.Add(_rdAccentEvnonex);
            }
            else if (theme == Theme.Blue)
            {
                styleResource.MergedDictionaries.Add(_rdBaseLight);
                styleResource.MergedDictionaries.Add(_rdAccentBlue);
            }
            else if (theme == Theme.BlueDark)
            {
                styleResource.MergedDictionaries.Add(_rdBaseDark);
                styleResource.MergedDictionaries.Add(_rdAccentBlue);
            }
            else if (theme == Theme.Orange)
            {
                styleResource.MergedDictionaries.Add(_rdBaseLight);
                styleResource.MergedDictionaries.Add(_rdAccentOrange);
            }
            else if (theme == Theme.OrangeDark)
            {
                styleResource.MergedDictionaries.Add(_rdBaseDark);
                styleResource.MergedDictionaries.Add(_rdAccentOrange);
            }
            else if (theme == Theme.Green)
            {
                styleResource.MergedDictionaries.Add(_rdBaseLight);
                styleResource.MergedDictionaries.Add(_rdAccentGreen);
            }
            else if (theme == Theme.GreenDark)
            {
                styleResource.MergedDictionaries.Add(_rdBaseDark);
                styleResource.MergedDictionaries.Add(_rdAccentGreen);
            }
            else if (theme == Theme.Purple)
            {
                styleResource.MergedDictionaries.Add(_rdBaseLight);
                styleResource.MergedDictionaries.Add(_rdAccentPurple);
            }
            else if (theme == Theme.PurpleDark)
            {
                styleResource.MergedDictionaries.Add(_rdBaseDark);
                styleResource.MergedDictionaries.Add(_rdAccentPurple);
            }
            else if (theme == Theme.Red)
            {
                styleResource.MergedDictionaries.Add(_rdBaseLight);
                styleResource.MergedDictionaries.Add(_rdAccentRed);
            }
            else if (theme == Theme.RedDark)
            {
                styleResource.MergedDictionaries.Add(_rdBaseDark);
                styleResource.MergedDictionaries.Add(_rdAccentRed);
            }

            // This is added last, and later merged dictionaries take precedence in WPF lookup, so
            // its entries win over any duplicate key above.
            styleResource.MergedDictionaries.Add(_rdWindowStyles);

            // Assigning the whole dictionary replaces any resources the window held before, rather
            // than adding to them.
            this.Resources = styleResource;
        }
    }
}
