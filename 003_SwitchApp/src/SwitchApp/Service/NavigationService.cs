/*
 * Owns the app's navigation: one MainPage with a menu as Master and a NavigationPage as Detail,
 * created once and reached through GetInstance. NavigateTo swaps Application.Current.MainPage for
 * whole-screen pages, while NavigateWithinMainPage and menu choices push onto the Detail stack.
 * The toolbar holds a Bluetooth item at index 0 and an information item at index 1. setBehaviour
 * removes the information item for the pages listed in noInformationButton, and onNavigateBack and
 * resetMainNavigation add it back. NavigateTo(Main) must run before any call that uses
 * mainNavigationPage.
 */
using SwitchApp.Class;
using SwitchApp.Devices;
using SwitchApp.Page.CommandSwitch;
using SwitchApp.Page.General;
using SwitchApp.Page.ManageGroup;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;

namespace SwitchApp.Service
{
    public class NavigationService
    {
        /// <summary>
        /// NavigateTo handles only QrCode, Selection, Splash, SuperAdmin, Initialisation and Main;
        /// other values reach its default branch, which breaks into an attached debugger.
        /// </summary>
        public enum NavigablePage { Splash, Main, OnOff, Selection, QrCode, Calendar, Week, ListGroups, ViewGroupDetail, EditGroup, Information, Initialisation, SuperAdmin, Period, Lightning, Parameter, Summary, WeekCal, SpecialCal, DailyCal, Warning, Cal, Test }

        private static NavigationService navigationService;

        //it's the menu page with it's menu items
        private MainPage mainPage;
        /// <summary>
        /// The Detail of mainPage; it stays null until the first NavigateTo(Main) and is then kept
        /// and reused.
        /// </summary>
        private NavigationPage mainNavigationPage;

        public NavigationService()
        {
            mainPage = new MainPage();
            Page.Menu.MenuPage menuPage = new Page.Menu.MenuPage();
            // Only the constructor subscribes, so the single MenuPage instance stays wired for the
            // service's lifetime.
            menuPage.LvMasterPageItems.ItemSelected += menuItemSelected;
            mainPage.Master = menuPage;

            // The Bluetooth item goes in first, at index 0, so the information item lands at index
            // 1; the toolbar count checks below depend on this order.
            mainPage.ToolbarItems.Add(Tools.ToolbarItemFactory.GetBluetoothItem());
            mainPage.ToolbarItems.Add(Tools.ToolbarItemFactory.GetInformationItem());
        }

        /// <summary>
        /// Pages of these types show no information button.
        /// </summary>
        readonly List<Type> noInformationButton = new List<Type> { typeof(InformationPage), typeof(SplashPage) };
        private void onNavigateBack(object sender, ElementEventArgs e)
        {
            // Runs when a page leaves the Detail stack; popping an InformationPage while only one
            // toolbar item remains puts the information item back.
            if (noInformationButton.Contains(e.Element.GetType()) && mainPage.ToolbarItems.Count <= 1)
                mainPage.ToolbarItems.Add(Tools.ToolbarItemFactory.GetInformationItem());
        }

        private void setBehaviour(NavigablePage pageType, Xamarin.Forms.Page page)
        {
            // Decides by the page's runtime type and removes index 1, the information item, only
            // when it is present.
            if (noInformationButton.Contains(page.GetType()) && mainPage.ToolbarItems != null && mainPage.ToolbarItems.Count >= 2)
                mainPage.ToolbarItems.RemoveAt(1);
        }

        private async void resetMainNavigation(Type pageType)
        {
            // Clears the Detail stack before pushing, so a menu choice always lands one level
            // above the OnOffPage root.
            await mainNavigationPage.PopToRootAsync();

            if (!noInformationButton.Contains(pageType) && mainPage.ToolbarItems.Count <= 1)
                mainPage.ToolbarItems.Add(Tools.ToolbarItemFactory.GetInformationItem());

            // The menu target type must derive from Xamarin.Forms.Page and have a public
            // parameterless constructor; otherwise Activator or the cast throws.
            await mainNavigationPage.Navigation.PushAsync((Xamarin.Forms.Page)Activator.CreateInstance(pageType));
        }

        /// <summary>
        /// Created on the first call, which also builds the MainPage and the menu.
        /// </summary>
        public static NavigationService GetInstance()
        {
            if (navigationService == null)
            {
                navigationService = new NavigationService();
            }
            return navigationService;
        }

        public void StartNavigation()
        {
            Application.Current.MainPage = new SplashPage();
        }

        public void NavigateBack()
        {
            // The pop is not awaited, so this returns before it finishes.
            mainNavigationPage.PopAsync();
        }

        public void NavigateTo(NavigablePage pageType, params object[] arguments)
        {
            Xamarin.Forms.Page page = null;

            switch (pageType)
            {
                case NavigablePage.QrCode:
                    page = new ScanQrCodePage(); break;
                case NavigablePage.Selection:
                    page = new SelectionPage(); break;
                case NavigablePage.Splash:
                    page = new SplashPage(); break;
                case NavigablePage.SuperAdmin:
                    page = new SuperAdminPage(); break;
                case NavigablePage.Initialisation:
                    page = new InitialisationPage(); break;
                case NavigablePage.Main:                    
                    // The same mainPage object is returned on every call, which keeps the menu and
                    // the Detail stack.
                    page = mainPage;
                    if (mainPage.Detail == null)
                    {
                        // OnOffPage becomes the root of the Detail stack, and ChildRemoved is
                        // hooked only here, once.
                        mainNavigationPage = new NavigationPage(new OnOffPage());
                        mainNavigationPage.ChildRemoved += onNavigateBack;
                        mainPage.Detail = mainNavigationPage;
                    }
                    else
                    {
                        // The pop is not awaited, so Detail is reassigned while it may still be
                        // running.
                        mainNavigationPage.PopToRootAsync();
                        mainPage.Detail = mainNavigationPage;
                    }
                    break;
                default:
                    if (Debugger.IsAttached)
                    {
                        Debugger.Break();
                    }
                    break;
            }

            setBehaviour(pageType, page);
            // Replaces the whole visible page, menu included, for every target except Main.
            Application.Current.MainPage = page;
        }

        public async void NavigateWithinMainPage(NavigablePage pageType, params object[] arguments)
        {
            Xamarin.Forms.Page page = null;

            switch (pageType)
            {
                case NavigablePage.QrCode:
                    page = new ScanQrCodePage(); break;
                case NavigablePage.Selection:
                    page = new SelectionPage(); break;
                case NavigablePage.Main:
                    page = new MainPage(); break;
                case NavigablePage.OnOff:
                    page = new OnOffPage(); break;
                case NavigablePage.Calendar:
                    // Cases that read arguments expect them in order: a GroupDevice at index 0,
                    // then a ScheduleInfo or a string at index 1. A missing entry throws
                    // IndexOutOfRangeException and a wrong type throws InvalidCastException.
                    page = new PeriodPage((GroupDevice)arguments[0]); break;
                case NavigablePage.Lightning:
                    // Set before the page is built, so LightingPage sees the flag while it is
                    // constructed.
                    SessionService.GetInstance().IsLoadingNeeded = true;
                    page = new LightingPage((GroupDevice)arguments[0]); break;
                case NavigablePage.Week:
                case NavigablePage.Cal:
                    page = new CalendarPage((GroupDevice)arguments[0]); break;
                case NavigablePage.Parameter:
                    page = new ParameterPage(); break;
                case NavigablePage.DailyCal:
                    page = new DailyCalendarPage((GroupDevice)arguments[0], (ScheduleInfo)arguments[1]); break;
                case NavigablePage.WeekCal:
                    page = new WeekCalendarTabbedPage((GroupDevice)arguments[0], (ScheduleInfo)arguments[1]); break;
                case NavigablePage.SpecialCal:
                    page = new SpecialCalendarPage((GroupDevice)arguments[0], (ScheduleInfo)arguments[1]); break;
                case NavigablePage.Warning:
                    page = new WarningPage(); break;
                case NavigablePage.ListGroups:
                    page = new ListGroupsPage(); break;
                case NavigablePage.ViewGroupDetail:
                    page = new ViewGroupDetailPage((GroupDevice)arguments[0], (string)arguments[1]); break;
                case NavigablePage.EditGroup:
                    page = new EditGroupPage((GroupDevice)arguments[0], (string)arguments[1]); break;
                case NavigablePage.Information:
                    // NavigationStack.Last() is the page now shown, so the information page
                    // receives the type and the instance of the page it was opened from.
                    page = new InformationPage(mainNavigationPage.Navigation.NavigationStack.Last().GetType(), mainNavigationPage.Navigation.NavigationStack.Last()); break;
                case NavigablePage.Test:
                    break;
                default:
                    if (Debugger.IsAttached)
                    {
                        Debugger.Break();
                    }
                    break;
            }

            setBehaviour(pageType, page);
            // Pushed onto the Detail stack, so the menu stays reachable.
            await mainNavigationPage.PushAsync(page);
        }

        private async void menuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The cast with as and the null check matter because clearing SelectedItem below
            // raises ItemSelected again with a null item.
            MasterPageItem item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                // The detach entry uses LogicService's type as a marker, not as a page type; it
                // runs the detach flow instead of navigating.
                if (item.TargetType == typeof(Service.LogicService))
                {
                    await Service.LogicService.DetachAllDevices();
                    ((Page.Menu.MenuPage)mainPage.Master).LvMasterPageItems.SelectedItem = null;
                    mainPage.IsPresented = false;
                    return;
                }
                // Initialisation turns ScanInitMode off and leaves the main page entirely through
                // NavigateTo; every other entry rebuilds the Detail stack.
                if (item.TargetType == typeof(InitialisationPage)) SessionService.GetInstance().ScanInitMode = false;
                if (item.TargetType == typeof(InitialisationPage)) NavigateTo(NavigablePage.Initialisation);
                else
                resetMainNavigation(item.TargetType);

                ((Page.Menu.MenuPage)mainPage.Master).LvMasterPageItems.SelectedItem = null;
                // Closes the menu drawer after a choice.
                mainPage.IsPresented = false;
            }
        }

        public void UpdateMenu()
        {
            // Marshalled to the main thread, so callers on other threads can use it.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Page.Menu.MenuPage menuPage = (Page.Menu.MenuPage)mainPage.Master;
                menuPage.UpdateMenu();
                // Master is reassigned to the same instance after its items change.
                mainPage.Master = menuPage;
            });
        }

        public void SetMenuBackGroundColor(Color color)
        {
            // Only Android gets the bar colour, and only once the Detail page exists; otherwise
            // the call does nothing.
            if (mainNavigationPage != null && Xamarin.Forms.Device.OS == TargetPlatform.Android)
            {
                mainNavigationPage.BarBackgroundColor = color;
            }
            
        }
    }
}
