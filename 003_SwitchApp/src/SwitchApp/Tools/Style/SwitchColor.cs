/*
 * A fixed RGB palette for the app's styling, grouped into backgrounds, text, buttons and a few
 * general colours; each field is created once when the type is initialized.
 */
using Xamarin.Forms;

namespace SwitchApp.Tools.Style
{
    public static class SwitchColor
    {
        /// <summary>
        /// Several entries share values, such as ButtonBlue, TextBlue and BackgroundListBlue, or
        /// ButtonBlack, TextBlack and DarkGray; changing one does not change the others.
        /// </summary>
        public static readonly Color BackgroundBlue = Color.FromRgb(0, 154, 222);
        public static readonly Color BackgroundListBlue = Color.FromRgb(0, 152, 216);
		public static readonly Color BackgroundBlack = Color.FromRgb(16, 16, 12);		
		public static readonly Color BackgroundWhite = Color.FromRgb(255, 255, 255);
		public static readonly Color BackgroundGreen = Color.FromRgb(0, 204, 102);
		public static readonly Color BackgroundRed = Color.FromRgb(252, 56, 65);
		public static readonly Color BackgroundGray = Color.FromRgb(232, 232, 232);

        /// <summary>
        /// TextWhite, TextBlack, TextDarkGreen and TextDarkRed are the values Styler.MakeupLabel
        /// applies.
        /// </summary>
        public static readonly Color TextWhite = Color.FromRgb(255, 255, 255);
		public static readonly Color TextBlack = Color.FromRgb(53, 53, 53);
		public static readonly Color TextGray = Color.FromRgb(113, 113, 113);
		public static readonly Color TextBlue = Color.FromRgb(0, 152, 216);
		public static readonly Color TextDarkGreen = Color.FromRgb(0, 168, 84);
		public static readonly Color TextDarkRed = Color.FromRgb(210, 24, 44);
        public static readonly Color TextLightGray = Color.FromRgb(195, 195, 195);

        /// <summary>
        /// Styler.MakeupButton maps each ButtonStyle to one of these four.
        /// </summary>
        public static readonly Color ButtonBlue = Color.FromRgb(0, 152, 216);
		public static readonly Color ButtonRed = Color.FromRgb(252, 56, 65);
		public static readonly Color ButtonBlack = Color.FromRgb(53, 53, 53);
		public static readonly Color ButtonDarkBlue = Color.FromRgb(0, 103, 145);

		public static readonly Color DarkGray = Color.FromRgb(53, 53, 53);
		public static readonly Color Red = Color.FromRgb(252, 56, 65);

        public static readonly Color FramingWhite = Color.FromRgb(255, 255, 255);
        public static readonly Color ListSeparatorGray = Color.FromRgb(195, 195, 195);
    }
}
