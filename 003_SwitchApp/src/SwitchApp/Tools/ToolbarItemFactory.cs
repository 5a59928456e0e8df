/*
 * Makes the two main-page toolbar buttons. The logo button does nothing when tapped. The info
 * button opens the Information page and is given priority 1.
 */
using SwitchApp.Service;
using Xamarin.Forms;

namespace SwitchApp.Tools
{
    public static class ToolbarItemFactory
    {
        public static ToolbarItem GetBluetoothItem()
        {
            return new ToolbarItem(string.Empty, "switch_logo_top_tellenor.png", () =>
            {
            }, ToolbarItemOrder.Primary);
        }

        public static ToolbarItem GetInformationItem()
        {
            return new ToolbarItem(string.Empty, "switch_info.png", () =>
            {
                NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.Information);
            }, ToolbarItemOrder.Primary,1);
        }
    }
}
