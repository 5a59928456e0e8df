// Stand-in for Xamarin.Forms: Application, the pages and navigation (a real navigation stack). Nothing is drawn: one
// console line "[page] <type>" each time the shown page changes; OnAppearing/OnDisappearing follow what is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        Page mainPage;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get { return mainPage; }
            set
            {
                if (mainPage != value)
                    Navigate(() => { ReplaceLogicalChild(mainPage, value); mainPage = value; });
            }
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        // For the platform: the application has started.
        internal void SendStart() => OnStart();

        // The pages on screen, outermost first: MainPage, then the Detail of a MasterDetailPage, the top of a NavigationPage.
        static List<Page> ShownPath(Page page)
        {
            var path = new List<Page>();
            for (var p = page; p != null; p = (p as MasterDetailPage)?.Detail ?? (p as NavigationPage)?.CurrentPage)
                path.Add(p);
            return path;
        }

        static List<Page> ShownPath() => ShownPath(Current?.MainPage);

        // Runs a navigation change: pages that leave the screen disappear, the new shown page is logged, new pages appear.
        internal static void Navigate(Action change)
        {
            var before = ShownPath();
            change();
            var after = ShownPath();
            foreach (var page in Enumerable.Reverse(before).Except(after))
                page.SendDisappearing();
            if (after.Count > 0 && before.LastOrDefault() != after.Last())
                OnPageShown(after.Last());
            foreach (var page in after.Except(before))
                if (ShownPath().Contains(page))
                    page.SendAppearing();
        }

        // Hook for whatever shows a page (navigation here, popups elsewhere): logs the page that is now on screen.
        internal static void OnPageShown(Page page)
        {
            var shown = ShownPath(page).LastOrDefault();
            if (shown != null)
                Console.WriteLine("[page] " + shown.GetType().FullName);
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
    }

    public class Page : VisualElement
    {
        bool appeared;

        public Page()
        {
            Navigation = new PageNavigation(this);
        }

        /// <summary>
        /// Title is a plain property in this stub, where Xamarin.Forms makes it bindable through
        /// TitleProperty. A XAML {Binding} on Title finds no bindable property and throws.
        /// </summary>
        public string Title { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
        public INavigation Navigation { get; }

        /// <summary>
        /// Nothing is shown and no one taps cancel: this stub writes one console line and returns a
        /// task that is already complete. Xamarin.Forms completes the task only when the dialog is
        /// dismissed.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Console.WriteLine("[alert] " + title + ": " + message + " [" + cancel + "]");
            return Task.CompletedTask;
        }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        internal void SendAppearing()
        {
            if (appeared)
                return;
            appeared = true;
            OnAppearing();
        }

        internal void SendDisappearing()
        {
            if (!appeared)
                return;
            appeared = false;
            OnDisappearing();
        }

        // A page's navigation goes to the NavigationPage that holds it.
        sealed class PageNavigation : INavigation
        {
            readonly Page page;

            internal PageNavigation(Page page)
            {
                this.page = page;
            }

            NavigationPage Holder
            {
                get
                {
                    for (Element e = page; e != null; e = e.Parent)
                        if (e is NavigationPage navigationPage)
                            return navigationPage;
                    return null;
                }
            }

            public IReadOnlyList<Page> NavigationStack => Holder?.Stack ?? new List<Page>();

            public Task PushAsync(Page page)
            {
                var holder = Holder ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
                return holder.PushAsync(page);
            }
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get { return content; }
            set { ReplaceLogicalChild(content, value); content = value; }
        }
    }

    public class MasterDetailPage : Page
    {
        Page master, detail;

        public Page Master
        {
            get { return master; }
            set { ReplaceLogicalChild(master, value); master = value; }
        }

        public Page Detail
        {
            get { return detail; }
            set
            {
                if (detail != value)
                    Application.Navigate(() => { ReplaceLogicalChild(detail, value); detail = value; });
            }
        }

        public bool IsPresented { get; set; }
    }

    public class NavigationPage : Page
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root)
        {
            stack.Add(root);
            AddLogicalChild(root);
        }

        public Color BarBackgroundColor { get; set; }

        internal IReadOnlyList<Page> Stack => stack;
        internal Page CurrentPage => stack.LastOrDefault();

        public Task PushAsync(Page page)
        {
            Application.Navigate(() => { stack.Add(page); AddLogicalChild(page); });
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            Page popped = null;
            if (stack.Count > 1)
                Application.Navigate(() => popped = Pop());
            return Task.FromResult(popped);
        }

        public Task PopToRootAsync()
        {
            Application.Navigate(() => { while (stack.Count > 1) Pop(); });
            return Task.CompletedTask;
        }

        Page Pop()
        {
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            RemoveLogicalChild(page);
            return page;
        }
    }
}
