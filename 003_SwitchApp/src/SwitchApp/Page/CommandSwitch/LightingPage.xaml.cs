/*
 * Lets the user choose how a device group's lighting schedule is organised (daily, week/weekend or
 * special days) and opens the matching calendar editor. The constructor syncs the group's clock
 * over Bluetooth when possible and may replace the title with a name stored in groups.xml. When
 * the session asks for a reload, GetInformations subscribes to two Bluetooth events, requests the
 * work time and starts a background poll. That poll ends on completion or timeout. Received timing
 * groups accumulate in m_scheduleInfo, and completion selects the matching list item. A mutex
 * guards the completion flag and tick counter that the poll shares with the event handlers, and
 * isDisable blocks the validate button until loading ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PCLStorage;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Class;
using SwitchApp.Constant;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Page.General;
using SwitchApp.Service;
using SwitchApp.Tools;
using SwitchApp.Tools.Style;
using Syncfusion.ListView.XForms;
using System.Xml.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.Page.CommandSwitch
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightingPage : ContentPage
    {
        private GroupDevice currentGroup;
        /// <summary>
        /// While true, btnValidate_Clicked ignores clicks; it is cleared when loading completes or
        /// times out, or at once in demo sessions.
        /// </summary>
        private bool isDisable = true;
        private NotificationPage pageQuestion;
        /// <summary>
        /// Collects weekly and special-day timing groups plus the selected calendar mode, and is
        /// passed to whichever calendar page opens.
        /// </summary>
        private ScheduleInfo m_scheduleInfo = new ScheduleInfo();

        //Mutex cylic check
        private System.Threading.CancellationTokenSource cancelWait;
        private bool loading;
        private bool m_isCommandReturn = false;
        /// <summary>
        /// Counts 100 ms polling ticks; with m_maxSendNumber at N, the load gives up about N × 100
        /// ms after the last timing group arrived, because each arrival resets it.
        /// </summary>
        private int m_timeCount = 0;
        private int m_maxSendNumber = Constants.MaxSendNumber;
        /// <summary>
        /// Guards m_isCommandReturn and m_timeCount between the polling task and the Bluetooth
        /// event handlers.
        /// </summary>
        private System.Threading.Mutex m_mutex = new System.Threading.Mutex();
        private LightPageViewModel m_lightPageViewModel;

        public LightingPage(GroupDevice group)
        {
            InitializeComponent();
            m_lightPageViewModel = new LightPageViewModel();
            BindingContext = m_lightPageViewModel;

            // Demo sessions have no device, so time synchronisation is skipped.
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                // Synchronisation de l'heure du groupe avec le temps systeme
                if (BluetoothService.GetInstance().IsDateSysPossible)
                {
                    BluetoothService.GetInstance().SynchronizeGroupSystemTime(group);
                }
            }


            Styler.GetInstance().MakeupButton(btnValidate, Styler.ButtonStyle.Blue);

            currentGroup = group;
            Title = currentGroup.Name;

            ItemsListView.SelectionBackgroundColor = SwitchColor.ButtonBlue;

            // groups.xml maps original group names to user names, e.g. <xmlItem name="G1"
            // value="Kitchen"/> titles group G1 "Kitchen". The async file calls are blocked on
            // with Result. Any failure, including duplicate names making ToDictionary throw, is
            // swallowed and the title stays the group name.
            try
            {
                // Changement du titre si l'utilisateur a modifie le nom du groupe
                IFolder folder = FileSystem.Current.LocalStorage;
                ExistenceCheckResult existenceCheckResult = folder.CheckExistsAsync("groups.xml").Result;
                if (existenceCheckResult == ExistenceCheckResult.FileExists)
                {

                    IFile file = folder.GetFileAsync("groups.xml").Result;
                    string data = file.ReadAllTextAsync().Result;
                    XElement xelement = null;
                    try
                    {
                        xelement = XElement.Parse(data);
                    }
                    catch (Exception)
                    {
                        // An unparseable file is deleted without awaiting, and parsing continues
                        // on an empty root so no rename matches.
                        file.DeleteAsync();
                        xelement = new XElement("xmlItems");
                    }
                    var items = xelement.Descendants("xmlItem")
                        .ToDictionary(x => (string)x.Attribute("name"),
                            x => (string)x.Attribute("value"));
                    if (items.ContainsKey(group.Name))
                        Title = items[group.Name];
                }
            }
            catch (Exception e)
            {
                //Pas de fichier de configuration trouve
            }

            // Stays None until a loaded schedule or the Utils call sets a mode.
            m_scheduleInfo.CalendarModeSelected = CalendarMode.None;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Re-applies the current schedule first, so returning from a calendar page shows the
            // known mode even when no reload follows.
            m_lightPageViewModel.SetCalendarModeConfigured(m_scheduleInfo);
            SetSelectedCalendarMode();
                        
            if (SessionService.GetInstance().IsLoadingNeeded)
            {
                // A fresh schedule keeps timing groups from an earlier load out of the new one,
                // since duplicate checks only look within this object.
                m_scheduleInfo = new ScheduleInfo();
                m_scheduleInfo.CalendarModeSelected = CalendarMode.None;
                await GetInformations();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without unsubscribing, the handlers would keep altering m_scheduleInfo after
            // leaving; GetInformations subscribes them again.
            BluetoothService.GetInstance().GetDeviceWorkTimeOk -= onScheduleFinished;
            BluetoothService.GetInstance().DateTimingGroupFoundEvent -= LightingPage_DateTimingGroupFoundEvent;
        }

        private async void PageQuestion_onHiding(object sender, EventArgs e)
        {
            // Close interogation popup
            await Navigation.RemovePopupPageAsync(pageQuestion);
        }

        private async Task GetInformations()
        {
            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                UserDialogs.Instance.ShowLoading(LocalizedStrings.LightningPage_MessageRetrievingData);

                // Handlers are attached before GetWorkTime is sent so no early reply is missed.
                BluetoothService.GetInstance().GetDeviceWorkTimeOk += onScheduleFinished;
                BluetoothService.GetInstance().DateTimingGroupFoundEvent += LightingPage_DateTimingGroupFoundEvent;

                // Not awaited: this watchdog polls every 100 ms until onScheduleFinished sets
                // m_isCommandReturn or m_timeCount reaches m_maxSendNumber.
                Task.Run(async () =>
                {
                    try
                    {
                        m_isCommandReturn = false;
                        m_timeCount = 0;
                        while (true)
                        {
                            m_mutex.WaitOne();
                            if (m_isCommandReturn || m_timeCount >= m_maxSendNumber)
                            {
                                m_mutex.ReleaseMutex();
                                break;
                            }
                            m_mutex.ReleaseMutex();
                            await Task.Delay(100);
                            System.Threading.Interlocked.Increment(ref m_timeCount);
                        }

                        // UI calls must run on the main thread; the error toast appears only when
                        // the loop ended by timeout.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.HideLoading();
                            if (!m_isCommandReturn)
                            {
                                UserDialogs.Instance.ShowError(LocalizedStrings.LightningPage_ErrorLoading, 2000);
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        m_mutex.ReleaseMutex();
                    }
                    // Reached after completion or timeout alike, so validation is enabled even if
                    // no schedule arrived.
                    isDisable = false;
                });
                // The request is sent 1 s after the watchdog starts, and the method returns 3 s
                // later.
                await Task.Delay(1000);
                BluetoothService.GetInstance().GetWorkTime(currentGroup);
                await Task.Delay(3000);
            }
            else
                isDisable = false;
        }

        private void onScheduleFinished(object sender, GetDeviceWorkTimeFinishedEventArgs e)
        {
            // Detaching itself means a single completion per load; the timing-group handler stays
            // attached until the page disappears.
            BluetoothService.GetInstance().GetDeviceWorkTimeOk -= onScheduleFinished;
            m_isCommandReturn = true;
            isDisable = false;
            m_lightPageViewModel.SetCalendarModeConfigured(m_scheduleInfo);

            // The calendar mode is worked out into m_scheduleInfo here, before
            // SetSelectedCalendarMode reads it.
            Utils.GetCalendarMode(m_scheduleInfo);
            SetSelectedCalendarMode();
            UserDialogs.Instance.HideLoading();

            // Clearing the flag stops the next OnAppearing from reloading.
            SessionService.GetInstance().IsLoadingNeeded = false;
        }

        private void SetSelectedCalendarMode()
        {
            // Maps the mode to the list item whose Id matches the same ListViewMode. Its own
            // colour is cleared so the list's blue selection background shows. None leaves the
            // selection untouched.
            switch (m_scheduleInfo.CalendarModeSelected)
            {
                case CalendarMode.Daily:
                    var itemDaily = (ItemsListView.ItemsSource as IList<LightningType>).Where(i => i.Id == (int)ListViewMode.Daily).FirstOrDefault();
                    itemDaily.MyColor = Color.Transparent;
                    ItemsListView.SelectedItem = itemDaily;
                    break;
                case CalendarMode.WeekWeekend:
                    var itemWeekWeekend = (ItemsListView.ItemsSource as IList<LightningType>).Where(i => i.Id == (int)ListViewMode.WeekWeekend).FirstOrDefault();
                    itemWeekWeekend.MyColor = Color.Transparent;
                    ItemsListView.SelectedItem = itemWeekWeekend;
                    break;
                case CalendarMode.SpecialDays:
                    var itemSpecialDays = (ItemsListView.ItemsSource as IList<LightningType>).Where(i => i.Id == (int)ListViewMode.SpecialDays).FirstOrDefault();
                    itemSpecialDays.MyColor = Color.Transparent;
                    ItemsListView.SelectedItem = itemSpecialDays;
                    break;
                case CalendarMode.None:
                    break;
            }
        }

        void LightingPage_DateTimingGroupFoundEvent(object sender, DateTimingGroupEventArgs e)
        {
            // Each received group resets the tick counter, extending the watchdog's timeout.
            m_mutex.WaitOne();
            m_timeCount = 0;
            m_mutex.ReleaseMutex();
            // A date of 0 marks an empty entry and is ignored.
            if (e.DateTiming.getDate_calendar_date() == 0)
                return;
            // Month 0 marks a weekly entry keyed by date only. For example, date 3 with month 0
            // goes to WeekDateTimingGroups and a later date 3 is dropped, while date 25 with month
            // 12 goes to special days keyed by date and month.
            if (e.DateTiming.getDate_calendar_month() == 0)
            {
                if (m_scheduleInfo.WeekDateTimingGroups.Find(d => d.getDate_calendar_date() == e.DateTiming.getDate_calendar_date()) == null)
                {
                    m_scheduleInfo.WeekDateTimingGroups.Add(e.DateTiming);
                }
            }
            else
            {
                if (m_scheduleInfo.SpecialDaysDateTimingGroups.Find(d => (d.getDate_calendar_date() == e.DateTiming.getDate_calendar_date()) &&
                (d.getDate_calendar_month() == e.DateTiming.getDate_calendar_month())) == null)
                {
                    m_scheduleInfo.SpecialDaysDateTimingGroups.Add(e.DateTiming);
                }
            }
        }

        #region Events

        private async void btnValidate_Clicked(object sender, EventArgs e)
        {
            // Clicks during loading are ignored, as is a click with no item selected.
            if (!isDisable)
            {
                if (ItemsListView.SelectedItem != null)

            {
                switch ((ItemsListView.SelectedItem as LightningType).Id)
                {
                    case (int)ListViewMode.Daily: // 1 Day
                        // Opens the daily editor directly when the schedule is already daily or
                        // unset. Otherwise a NotificationPage popup asks before the mode changes.
                        if (m_scheduleInfo.CalendarModeSelected == CalendarMode.Daily || m_scheduleInfo.CalendarModeSelected == CalendarMode.None)
                        {
                            NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.DailyCal, currentGroup, m_scheduleInfo);
                        }
                        else
                        {
                            pageQuestion = new NotificationPage(currentGroup, m_scheduleInfo, NavigationService.NavigablePage.DailyCal);
                            await Navigation.PushPopupAsync(pageQuestion);
                            // The handler removes the popup from the navigation stack when it
                            // hides.
                            pageQuestion.onHiding += PageQuestion_onHiding;
                        }
                        break;
                    case (int)ListViewMode.WeekWeekend: // Week/Weekend
                        if (m_scheduleInfo.CalendarModeSelected == CalendarMode.WeekWeekend || m_scheduleInfo.CalendarModeSelected == CalendarMode.None)
                        {
                            NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.WeekCal, currentGroup, m_scheduleInfo);
                        }
                        else
                        {
                            pageQuestion = new NotificationPage(currentGroup, m_scheduleInfo, NavigationService.NavigablePage.WeekCal);
                            await Navigation.PushPopupAsync(pageQuestion);
                            pageQuestion.onHiding += PageQuestion_onHiding;
                        }
                        break;
                    case (int)ListViewMode.SpecialDays: //Special Days
                        // Special days open directly, without the confirmation the other two modes
                        // need.
                        NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.SpecialCal, currentGroup, m_scheduleInfo);
                        break;
                }
            }
          }
        }

        private void ItemsListView_OnItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Tapping refreshes the view model from the schedule and clears the tapped item's
            // colour so the selection highlight shows.
            m_lightPageViewModel.SetCalendarModeConfigured(m_scheduleInfo);

            (e.ItemData as LightningType).MyColor = Color.Transparent;
        }
        #endregion

    }
}
