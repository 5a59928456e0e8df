/*
 * Code-behind for the master-detail main page; it only loads its XAML.
 */
using SwitchApp.Service;

using Xamarin.Forms;

namespace SwitchApp
{
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
