/*
 * Builds the menu list from the session's admin flag. InitializeComponent creates the list view,
 * the style is applied, and then the entries are filled in. The entries are fixed at that moment,
 * so UpdateMenu must be called again whenever the admin flag changes.
 */
using System.Collections.Generic;
using SwitchApp.Class;
using SwitchApp.Localization;
using SwitchApp.Page.General;
using SwitchApp.Page.ManageAssociation;
using SwitchApp.Page.ManageGroup;
using SwitchApp.Page.ManageIllumination;
using SwitchApp.Service;
using SwitchApp.Tools.Style;
using Xamarin.Forms;

namespace SwitchApp.Page.Menu
{
    /// <summary>
    /// Menu principal : la page maître du MainPage
    /// </summary>
    public partial class MenuPage : ContentPage
    {
        public ListView LvMasterPageItems
        {
            get { return lvMasterPageItems; }
        }

        public MenuPage()
        {
            // This must run first, since lvMasterPageItems is only created by the XAML load and
            // UpdateMenu writes to it.
            InitializeComponent();
            Styler.GetInstance().MakeupMenu(this);
            UpdateMenu();
        }

        /// <summary>
        /// Reconstruit les entrées du menu : celles qui modifient le réseau sont réservées aux administrateurs
        /// </summary>
        public void UpdateMenu()
        {
            List<MasterPageItem> items = new List<MasterPageItem>();
            items.Add(new MasterPageItem { Title = LocalizedStrings.MenuPage_MenuItemIlluminations, TargetType = typeof(ListIlluminationsPage) });
            // Admins get six entries; others get only the illuminations and initialisation
            // entries.
            if (SessionService.GetInstance().IsAdmin)
            {
                items.Add(new MasterPageItem { Title = LocalizedStrings.MenuPage_MenuItemGroupes, TargetType = typeof(ListGroupsPage) });
                items.Add(new MasterPageItem { Title = LocalizedStrings.MenuPage_MenuItemAssociation, TargetType = typeof(AssociationPage) });
                items.Add(new MasterPageItem { Title = LocalizedStrings.MenuPage_MenuItemScan, TargetType = typeof(InitialisationPage) });
                // Unlike the other entries, this one's TargetType is LogicService rather than a
                // page.
                items.Add(new MasterPageItem { Title = LocalizedStrings.MenuPage_MenuItemDetachDevices, TargetType = typeof(LogicService) });
            }
            items.Add(new MasterPageItem { Title = LocalizedStrings.MenuPage_MenuItemInitialisation, TargetType = typeof(ScanQrCodePage) });
            // A new list replaces the source each time. List raises no change events, so
            // reassigning the source is what refreshes the view.
            LvMasterPageItems.ItemsSource = items;
        }
    }
}
