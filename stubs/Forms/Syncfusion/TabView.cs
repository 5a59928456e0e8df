// Stand-in for Syncfusion.SfTabView.XForms (namespace Syncfusion.XForms.TabView): SfTabView holding its SfTabItems (each
// with a title and content, in the view's element tree) and the selected tab. Setting SelectedIndex is the user's tab tap.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public class SfTabItem : View
    {
        View content;

        public string Title { get; set; }

        public View Content
        {
            get { return content; }
            set { ReplaceLogicalChild(content, value); content = value; }
        }
    }

    [ContentProperty("Items")]
    public class SfTabView : View
    {
        int selectedIndex;

        public SfTabView()
        {
            Items = new ElementCollection<SfTabItem>(this);
        }

        public IList<SfTabItem> Items { get; }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { Device.RunOnMainThread(() => selectedIndex = value); }
        }
    }
}
