/*
 * Applies the app's button, label and menu styling from the SwitchColor palette, through a lazily
 * created singleton. Buttons get uppercase white text on a background chosen by ButtonStyle.
 * Labels take a combination of LabelStyle flags, which are checked in a fixed order, and each
 * later match overwrites the earlier one.
 */
using System;
using Xamarin.Forms;
using SwitchApp.Page.Menu;

namespace SwitchApp.Tools.Style
{
    public class Styler
    {
        public enum ButtonStyle { Blue, Red, Black, DarkBlue }

        /// <summary>
        /// Bits 0 to 5 pick a font family, bits 6 to 8 a size and bits 9 to 12 a colour.
        /// FamilyOpenSansRegular is 0, so it is the family used when no family bit is set.
        /// </summary>
        [Flags]
        public enum LabelStyle
        {
            FamilyOpenSansRegular = 0,
            FamilyOpenSansSemiBold = 1 << 0,
            FamilyOpenSansLight = 1 << 1,
            FamilyNunitoRegular = 1 << 2,
            FamilyNunitoSemiBold = 1 << 3,
            FamilyNunitoLight = 1 << 4,
            FamilyNunitoExtraLight = 1 << 5,
            SizeSmall = 1 << 6,
            SizeMedium = 1 << 7,
            SizeLarge = 1 << 8,
            ColorWhite = 1 << 9,
            ColorBlack = 1 << 10,
            ColorDarkGreen = 1 << 11,
            ColorDarkRed = 1 << 12
        }

        private static Styler instance;

        public void MakeupButton(Button button, ButtonStyle style = ButtonStyle.Blue)
        {
            // Text must already be set; it is uppercased in place, so a second call changes
            // nothing.
            button.Text = button.Text.ToUpper();
            
            button.TextColor = SwitchColor.TextWhite;
            button.Font = Font.SystemFontOfSize(NamedSize.Large);
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order. The
            // Android value names the font file and the face as "file#face", and null leaves the
            // third platform without a family.
            button.FontFamily = Device.OnPlatform("OpenSans-Semibold", "OpenSans-Semibold.ttf#OpenSans-Semibold", null);

            // A style value that is not listed leaves the background unchanged.
            switch (style)
            { 
                case ButtonStyle.Blue:
                    button.BackgroundColor = SwitchColor.ButtonBlue;
                    break;
                case ButtonStyle.Red:
                    button.BackgroundColor = SwitchColor.ButtonRed;
                    break;
                case ButtonStyle.Black:
                    button.BackgroundColor = SwitchColor.ButtonBlack;
                    break;
                case ButtonStyle.DarkBlue:
                    button.BackgroundColor = SwitchColor.ButtonDarkBlue;
                    break;
            }
        }

        /// <summary>
        /// The default gives a medium black label in OpenSans-Regular.
        /// </summary>
        public void MakeupLabel(Label label, LabelStyle style = LabelStyle.SizeMedium | LabelStyle.ColorBlack)
        {
            // With no size flag the font is left as it was; with several size flags Large wins,
            // since it is checked last.
            if (style.HasFlag(LabelStyle.SizeSmall))
            {
                label.Font = Font.SystemFontOfSize(NamedSize.Small);
            }

            if (style.HasFlag(LabelStyle.SizeMedium))
            {
                label.Font = Font.SystemFontOfSize(NamedSize.Medium);
            }

            if (style.HasFlag(LabelStyle.SizeLarge))
            {
                label.Font = Font.SystemFontOfSize(NamedSize.Large);
            }

            // HasFlag with a zero value is true for every input, so OpenSans-Regular is always
            // applied first and any other family flag then replaces it.
            if (style.HasFlag(LabelStyle.FamilyOpenSansRegular))
            {
                label.FontFamily = Device.OnPlatform("OpenSans-Regular", "OpenSans-Regular.ttf#OpenSans-Regular", null);
            }

            if (style.HasFlag(LabelStyle.FamilyOpenSansSemiBold))
            {
                label.FontFamily = Device.OnPlatform("OpenSans-Semibold", "OpenSans-Semibold.ttf#OpenSans-Semibold", null);
            }

            if (style.HasFlag(LabelStyle.FamilyOpenSansLight))
            {
                label.FontFamily = Device.OnPlatform("OpenSans-Light", "OpenSans-Light.ttf#OpenSans-Light", null);
            }

            if (style.HasFlag(LabelStyle.FamilyNunitoRegular))
            {
                label.FontFamily = Device.OnPlatform("Nunito-Regular", "Nunito-Regular.ttf#Nunito-Regular", null);
            }

            if (style.HasFlag(LabelStyle.FamilyNunitoSemiBold))
            {
                label.FontFamily = Device.OnPlatform("Nunito-SemiBold", "Nunito-SemiBold.ttf#Nunito-SemiBold", null);
            }

            if (style.HasFlag(LabelStyle.FamilyNunitoLight))
            {
                label.FontFamily = Device.OnPlatform("Nunito-Light", "Nunito-Light.ttf#Nunito-Light", null);
            }

            // Example: FamilyNunitoLight | FamilyNunitoExtraLight ends on Nunito-ExtraLight, the
            // last match.
            if (style.HasFlag(LabelStyle.FamilyNunitoExtraLight))
            {
                label.FontFamily = Device.OnPlatform("Nunito-ExtraLight", "Nunito-ExtraLight.ttf#Nunito-ExtraLight", null);
            }

            // Black is checked before white, so SizeMedium | ColorBlack | ColorWhite gives white
            // text; with no colour flag TextColor is left unchanged.
            if (style.HasFlag(LabelStyle.ColorBlack))
            {
                label.TextColor = SwitchColor.TextBlack;
            }

            if (style.HasFlag(LabelStyle.ColorWhite))
            {
                label.TextColor = SwitchColor.TextWhite;
            }

            if (style.HasFlag(LabelStyle.ColorDarkGreen))
            {
                label.TextColor = SwitchColor.TextDarkGreen;
            }

            if (style.HasFlag(LabelStyle.ColorDarkRed))
            {
                label.TextColor = SwitchColor.TextDarkRed;
            }
        }

        public static Styler GetInstance()
        {
            if (instance == null)
            {
                instance = new Styler();
            }

            return instance;
        }

        public void MakeupMenu(MenuPage menuPage)
        {
            // The page and its list share the same dark background, with separators drawn in
            // DarkGray.
            menuPage.BackgroundColor = SwitchColor.BackgroundBlack;
            menuPage.LvMasterPageItems.BackgroundColor = SwitchColor.BackgroundBlack;
            menuPage.LvMasterPageItems.SeparatorVisibility = SeparatorVisibility.Default;
            menuPage.LvMasterPageItems.SeparatorColor = SwitchColor.DarkGray;
        }
    }
}
