// Stand-in for Rg.Plugins.Popup 1.x: PopupPage, the popup stack (PopupNavigation, the INavigation extensions) and the
// animations' base classes. A popup shows over the pages: a push logs it ("[page] <type>") and makes it appear, a pop makes
// it disappear and logs what is shown again (the popup below, or the app's page). A tap on a popup's background is
// PopupPage.SendBackgroundClicked().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public IPopupAnimation Animation { get; set; }

        // Says whether a background tap closes the popup.
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        // User entry point: a tap on the popup's background, outside its content.
        public void SendBackgroundClicked()
        {
            Device.RunOnMainThread(() =>
            {
                if (OnBackgroundClicked())
                    _ = Services.PopupNavigation.RemovePageAsync(this, true);
            });
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly List<PopupPage> stack = new List<PopupPage>();

        // The popups on screen, the top one last.
        public static IReadOnlyList<PopupPage> PopupStack => stack;

        public static async Task PushAsync(PopupPage page, bool animate = true)
        {
            var animation = animate ? page.Animation : null;
            animation?.Preparing(page.Content, page);
            stack.Add(page);
            Application.OnPageShown(page);
            page.SendAppearing();
            if (animation != null)
                await animation.Appearing(page.Content, page);
        }

        public static Task PopAsync(bool animate = true)
        {
            return stack.Count == 0 ? Task.FromException(new InvalidOperationException("No popup page to pop")) : RemovePageAsync(stack.Last(), animate);
        }

        internal static async Task RemovePageAsync(PopupPage page, bool animate)
        {
            if (!stack.Remove(page))
                throw new InvalidOperationException("The popup page is not shown");
            var animation = animate ? page.Animation : null;
            if (animation != null)
                await animation.Disappearing(page.Content, page);
            page.SendDisappearing();
            Application.OnPageShown(stack.LastOrDefault() ?? Application.Current?.MainPage);
            animation?.Disposing(page.Content, page);
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => Services.PopupNavigation.PushAsync(page, animate);

        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true) => Services.PopupNavigation.RemovePageAsync(page, animate);
    }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);
        void Disposing(View content, PopupPage page);
        Task Appearing(View content, PopupPage page);
        Task Disappearing(View content, PopupPage page);
    }

    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; protected set; } = Easing.Linear;
        public Easing EasingOut { get; protected set; } = Easing.Linear;

        public abstract void Preparing(View content, PopupPage page);
        public abstract void Disposing(View content, PopupPage page);
        public abstract Task Appearing(View content, PopupPage page);
        public abstract Task Disappearing(View content, PopupPage page);

        // How far the content moves up to leave the page by its top edge.
        protected int GetTopOffset(View content, Xamarin.Forms.Page page) => (int)((content.Height + page.Height) / 2);
    }

    // Fades the page's background colour in as the popup appears and out as it disappears.
    public class FadeBackgroundAnimation : BaseAnimation
    {
        Color background;

        public override void Preparing(View content, PopupPage page)
        {
            background = page.BackgroundColor;
            page.BackgroundColor = new Color(background.R, background.G, background.B, 0);
        }

        public override void Disposing(View content, PopupPage page) => page.BackgroundColor = background;

        public override Task Appearing(View content, PopupPage page) => Fade(page, 0, background.A, DurationIn, EasingIn);

        public override Task Disappearing(View content, PopupPage page) => Fade(page, background.A, 0, DurationOut, EasingOut);

        Task Fade(PopupPage page, double from, double to, uint length, Easing easing)
        {
            var done = new TaskCompletionSource<bool>();
            AnimationExtensions.Run(16, length, easing, v => page.BackgroundColor = new Color(background.R, background.G, background.B, from + (to - from) * v),
                () => done.TrySetResult(true) && false);
            return done.Task;
        }
    }
}
