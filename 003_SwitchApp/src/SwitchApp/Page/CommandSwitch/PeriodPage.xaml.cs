/*
 * A Xamarin.Forms page that reads and sets one yearly start/end period (day and month) for a
 * device group over Bluetooth. When the page appears, it subscribes to BluetoothService events and
 * requests the current period. A background loop then polls until a reply flag is set or a counter
 * hits its limit, and then hides the loading dialog. A received period is shown in the two date
 * pickers, and picker selections copy day and month into one DatePeriodGroup, which Validate
 * sends. A Mutex guards the tap flags and the counter, which the UI handlers and the polling task
 * share.
 */
using System;
using Acr.UserDialogs;
using PCLStorage;
using Rg.Plugins.Popup.Extensions;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Constant;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Page.General;
using SwitchApp.Service;
using Syncfusion.SfPicker.XForms;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SwitchApp.Tools.Style;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.Page.CommandSwitch
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeriodPage : ContentPage
    {
        private GroupDevice currentGroup;
        /// <summary>
        /// Set on the first tap so that later taps do nothing; OnAppearing clears both flags.
        /// </summary>
        private bool m_isValidateTapped;
        private bool m_isCancelTapped;
        /// <summary>
        /// Set by either Bluetooth handler; the polling loop in OnAppearing stops as soon as it is
        /// true.
        /// </summary>
        private bool isCommandReturn;
        /// <summary>
        /// The polling loop adds one about every 100 ms, so the wait lasts roughly _maxSendNumber ×
        /// 100 ms unless a period arrives, which resets it to 0.
        /// </summary>
        private int timeCount;
        private bool loading;

        /// <summary>
        /// A field that is still 0 here means no DateSelected event has filled it, and
        /// btnValidate_Clicked then takes that value from the picker.
        /// </summary>
        private DatePeriodGroup dataPeriod1 = new DatePeriodGroup();

        private List<DatePeriodGroup> dataPeriods = new List<DatePeriodGroup>();

        private Mutex m_mutex = new Mutex();
        private int _maxSendNumber = Constants.MaxSendNumber;
        
        public PeriodPage(GroupDevice group)
        {
            InitializeComponent();

            try
            {
                currentGroup = group;

                // The title defaults to the group name and is replaced only when groups.xml maps
                // that name to another value.
                Title = currentGroup.Name;

                Device.OnPlatform(() =>
                {
                    StartDatePicker1.BackgroundColor = SwitchColor.ButtonBlue;
                    EndDatePicker1.BackgroundColor = SwitchColor.ButtonBlue;                   
                });

                IFolder rootFolder = FileSystem.Current.LocalStorage;
                // .Result blocks the constructor until the storage call finishes.
                ExistenceCheckResult folderExist = rootFolder.CheckExistsAsync("groups.xml").Result;
                string fileContent = "";
                if (folderExist == ExistenceCheckResult.FileExists)
                {
                    IFile file = rootFolder.GetFileAsync("groups.xml").Result;
                    fileContent = file.ReadAllTextAsync().Result;
                    XElement root = null;
                    
                    try
                    {
                        root = XElement.Parse(fileContent);
                    }
                    catch (Exception ex)
                    {
                        // An unparsable file is deleted, and an empty root stands in for it so the
                        // lookup below finds nothing.
                        file.DeleteAsync();
                        root = new XElement("xmlItems");
                    }

                    // Two items with the same name attribute make ToDictionary throw; the outer
                    // catch then leaves the title as the group name.
                    Dictionary<string, string> dict = root.Descendants("xmlItem").ToDictionary(x => (string)x.Attribute("name"), x => (string)x.Attribute("value"));
                    if (dict.ContainsKey(group.Name))
                        Title = dict[group.Name];
                }
            }
            catch (Exception ex)
            {
            }


            // Styling sits outside the try, so it is applied even when reading the file fails.
            Styler.GetInstance().MakeupButton(btnValidate, Styler.ButtonStyle.Blue);
            Styler.GetInstance().MakeupButton(btnCancel, Styler.ButtonStyle.Black);
            Styler.GetInstance().MakeupButton(btnReset, Styler.ButtonStyle.Red);

            btnValidate.FontSize = 15;
            btnCancel.FontSize = 15;
            btnReset.FontSize = 15;
        }

        private async void btnValidate_Clicked(object sender, EventArgs e)
        {
            m_mutex.WaitOne();

            if (!m_isValidateTapped)
            {
                m_isValidateTapped = true;
                
                // Demo sessions report success and go back without any Bluetooth traffic.
                if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
                {
                    UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                    NavigationService.GetInstance().NavigateBack();
                    // Releasing before the early return keeps the mutex from staying held.
                    m_mutex.ReleaseMutex();
                    return;
                }

                // Each part falls back to the picker separately, so a start picked by hand can be
                // paired with an end that was only set in code.
                if (dataPeriod1.StartDay == 0)
                    dataPeriod1.StartDay = StartDatePicker1.Date.Day;
                if (dataPeriod1.StartMonth == 0)
                    dataPeriod1.StartMonth = StartDatePicker1.Date.Month;
                if (dataPeriod1.EndDay == 0)
                    dataPeriod1.EndDay = EndDatePicker1.Date.Day;
                if (dataPeriod1.EndMonth == 0)
                    dataPeriod1.EndMonth = EndDatePicker1.Date.Month;


                dataPeriods.Clear();
                // The list always holds exactly this one period.
                dataPeriods.Add(dataPeriod1);

                if (BluetoothService.GetInstance().SetDeviceWorkPeriod(currentGroup, dataPeriods))
                    UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                else
                    UserDialogs.Instance.ShowError(LocalizedStrings.WeekPage_Error, 2000);
                 
                
                // The wait keeps the 2-second toast visible before navigation replaces the page.
                await Task.Delay(2000);
                NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.Lightning, currentGroup);
            }

            m_mutex.ReleaseMutex();
        }

        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            m_mutex.WaitOne();

            // The flag ignores repeated taps until OnAppearing runs again.
            if (!m_isCancelTapped)
            {
                m_isCancelTapped = true;
                UserDialogs.Instance.HideLoading();
                NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.Lightning, currentGroup);
            }

            m_mutex.ReleaseMutex();
        }

        private void StartDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            dataPeriod1.StartDay = e.NewDate.Day;
            dataPeriod1.StartMonth = e.NewDate.Month;
        }

        private void EndDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            dataPeriod1.EndDay = e.NewDate.Day;
            dataPeriod1.EndMonth = e.NewDate.Month;
         }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            m_isCancelTapped = false;
            m_isValidateTapped = false;
            
            // The pickers show today until a period from the device overwrites them.
            StartDatePicker1.Date = DateTime.Now;
            EndDatePicker1.Date = DateTime.Now;
            
            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);

            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                UserDialogs.Instance.ShowLoading(LocalizedStrings.PeriodPage_MessageRetrievingData);
                // These subscriptions are removed in OnDisappearing, so handlers do not pile up
                // when the page appears again.
                BluetoothService.GetInstance().DatePeriodGroupFoundEvent += onScheduleReceived;
                BluetoothService.GetInstance().GetDeviceWorkPeriodOk += onGetPeriodFinished;
                await Task.Delay(3000);
                isCommandReturn = false;
                timeCount = 0;
                // The flag and counter are reset just before the request, so a reply to an earlier
                // request cannot end this wait.
                BluetoothService.GetInstance().GetWorkPeriod(currentGroup);

                // This task is not awaited; each pass checks the flag and the limit under the
                // mutex, then sleeps 100 ms and counts.
                Task.Run(async () =>
                {
                    try
                    {
                        while (true)
                        {
                            m_mutex.WaitOne();
                            if (isCommandReturn || timeCount >= _maxSendNumber)
                            {
                                m_mutex.ReleaseMutex();
                                break;
                            }

                            m_mutex.ReleaseMutex();
                            await Task.Delay(100);
                            Interlocked.Increment(ref timeCount);
                        }

                        // Dialogs must be shown on the UI thread; the error is shown only if no
                        // reply set the flag.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.HideLoading();
                            if (!isCommandReturn)
                                UserDialogs.Instance.ShowError(LocalizedStrings.PeriodPage_LoadingFailed, 2000);
                        });
                    }
                    catch (Exception ex)
                    {
                        m_mutex.ReleaseMutex();
                    }
                });
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BluetoothService.GetInstance().DatePeriodGroupFoundEvent -= onScheduleReceived;
            BluetoothService.GetInstance().GetDeviceWorkPeriodOk -= onGetPeriodFinished;
        }

        
        private void onScheduleReceived(object sender, DatePeriodGroupEventArgs e)
        {
            var period = e.DatePeriod;

            
            var now = DateTime.Now;
            // The day is clamped to the month length, so day 31 of month 2 becomes 28 Feb in a
            // non-leap year.
            var start = new DateTime(DateTime.Now.Year, period.StartMonth, Math.Min(period.StartDay, DateTime.DaysInMonth(DateTime.Now.Year, period.StartMonth)));
            var end = new DateTime(DateTime.Now.Year, period.EndMonth, Math.Min(period.EndDay, DateTime.DaysInMonth(DateTime.Now.Year, period.EndMonth)));
            // These branches pick the current or next yearly occurrence. For example, on 10 Jan a
            // period of 1 Nov–28 Feb moves its start back to last November, and on 15 Mar the same
            // period moves its end to next February.
            if (now < start && now < end && start > end)
                start = new DateTime(DateTime.Now.Year - 1, period.StartMonth, Math.Min(period.StartDay, DateTime.DaysInMonth(DateTime.Now.Year - 1, period.StartMonth)));
            else if (now < start && now > end)
                end = end.AddYears(1);
            else if (now > start && now > end && start > end)
                end = end.AddYears(1);
            else if (now > start && now > end && start < end)
            {
                // Both dates are already past and in order, e.g. 1–31 Jan seen on 15 Mar, so the
                // whole period moves to next year.
                start = start.AddYears(1);
                end = end.AddYears(1);
            }


            StartDatePicker1.Date = start;
            EndDatePicker1.Date = end;
            
            // The counter is reset under the mutex because the polling task reads it there.
            m_mutex.WaitOne();
            timeCount = 0;
            m_mutex.ReleaseMutex();
            isCommandReturn = true;
        }

        private void onGetPeriodFinished(object sender, GetDeviceWorkPeriodFinishedEventArgs args)
        {
            // The finished event also ends the wait even when no period was received.
            isCommandReturn = true;
        }

        private async void BtnReset_OnClicked(object sender, EventArgs e)
        {
            var validate = await ConfirmPopup.Show(LocalizedStrings.PeriodPage_ConfirmPopup, LocalizedStrings.PeriodPage_Validate,
                LocalizedStrings.PeriodPage_Cancel);

            if (validate)
            {
                // A null list is sent to reset the period, but only after the user confirms.
                if (BluetoothService.GetInstance().SetDeviceWorkPeriod(currentGroup, null))
                    UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                else
                    UserDialogs.Instance.ShowError(LocalizedStrings.WeekPage_Error, 2000);
                // Navigation happens whether the send succeeded or failed.
                NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.Lightning, currentGroup);
            }                
        }
    }
}
