/*
 * Defines a popup animation and the first-launch popup page, which shows localized text and closes
 * when its button is pressed. The animation runs the inherited background fade alongside a
 * vertical slide of the content. Preparing hides the page and records the content's resting
 * TranslationY. Appearing and Disappearing then slide the content between that resting value and a
 * top offset, and Disposing restores both the visibility and the position.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations.Base;

using Rg.Plugins.Popup.Services;
using SwitchApp.Localization;
using SwitchApp.Tools.Style;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace SwitchApp.Page.General
{
    internal class RgAnimation : FadeBackgroundAnimation
    {
        double _defaultTranslationY = 0;

        public RgAnimation()
        {
            // Both directions last 300 ms; CubicOut slows the content as it arrives, and CubicIn
            // speeds it up as it leaves.
            DurationIn = DurationOut = 300;
            EasingIn = Easing.CubicOut;
            EasingOut = Easing.CubicIn;
        }

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);

            // The page stays hidden until Appearing has moved the content to the top offset, so
            // the content never shows at its resting position for a moment.
            page.IsVisible = false;
            if (content != null)
            {
                // This resting position is the target that Appearing slides back to.
                _defaultTranslationY = content.TranslationY;
            }
        }

        public override void Disposing(View content, PopupPage page)
        {
            base.Disposing(content, page);

            page.IsVisible = true;
            if (content != null)
            {
                // Resets the position that Disappearing left at the top offset, so the content is
                // back at its resting value the next time it is shown.
                content.TranslationY = _defaultTranslationY;
            }
        }

        public override async Task Appearing(View content, PopupPage page)
        {
            var animationTasks = new List<Task>()
            {
                 base.Appearing(content, page)
            };

            if (content != null)
            {
                // The content jumps to the offset before the page is made visible below, and then
                // slides down to the saved position.
                var topOffset = GetTopOffset(content, page);
                content.TranslationY = topOffset;
                animationTasks.Add(content.TranslateTo(content.TranslationX, _defaultTranslationY, DurationIn, EasingIn));
            }

            page.IsVisible = true;
            // Waits for both the fade and the slide, so the caller resumes only after the longer
            // of the two ends.
            await Task.WhenAll(animationTasks);
        }

        public override async Task Disappearing(View content, PopupPage page)
        {
            var animationTasks = new List<Task>()
            {
                base.Disappearing(content, page)
            };

            if (content != null)
            {
                // The position is read again here because it may have changed since Appearing;
                // Disposing later restores this value.
                _defaultTranslationY = content.TranslationY;
                var topOffset = GetTopOffset(content, page);
                animationTasks.Add(content.TranslateTo(content.TranslationX, topOffset, DurationOut, EasingOut));
            }

            await Task.WhenAll(animationTasks);
        }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstLaunchPage : PopupPage
    {
        public FirstLaunchPage()
        {
            InitializeComponent();
            lblContent.Text = LocalizedStrings.FirstLaunchPage_Content;
            // Gives the validate button the shared blue style from the Styler singleton.
            Styler.GetInstance().MakeupButton(btnValidate, Styler.ButtonStyle.Blue);
        }        

        void btnValidate_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.PopAsync();
        }
    }
}
