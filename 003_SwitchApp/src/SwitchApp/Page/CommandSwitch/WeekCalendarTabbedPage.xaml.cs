/*
 * Edits a device group's weekly schedule on a two-tab page. Four range sliders hold two time
 * ranges for Monday to Friday (sliders 1 and 2) and two for Saturday and Sunday (sliders 3 and 4),
 * and each slider is mirrored in a pair of HH:MM labels. On construction the sliders and labels
 * are filled from the schedule's week timing groups, and dragging a slider rewrites its labels and
 * passes the hours and minutes to the view model. Validating the second tab parses the label texts
 * back into time spans, adds the schedule's special days and sends everything to the group over
 * Bluetooth. A background poll then waits for a completion event and shows success or a timeout
 * error.
 */
using Acr.UserDialogs;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Class;
using SwitchApp.Constant;
using SwitchApp.Control;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Service;
using SwitchApp.Tools;
using SwitchApp.ViewModel;
using Syncfusion.SfRangeSlider.XForms;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.Page.CommandSwitch
{
    /// <summary>
    /// Define when a day is selected
    /// </summary>
    public partial class WeekCalendarTabbedPage : ContentPage
    {
        /// <summary>
        /// Device group that receives the schedule when the second tab is validated.
        /// </summary>
        private GroupDevice currentGroup;
        /// <summary>
        /// Source of the week timing groups shown at start-up and of the special days sent along
        /// with the week ranges.
        /// </summary>
        private ScheduleInfo m_scheduleInfo;
        /// <summary>
        /// Guards m_isCommandReturn and m_timeCount, which the polling task in Timeout and the
        /// Bluetooth progress handler both read and write.
        /// </summary>
        private Mutex m_mutex = new Mutex();
        /// <summary>
        /// Set by the completion handler; Timeout stops polling and reports success once it is
        /// true.
        /// </summary>
        private bool m_isCommandReturn;
        /// <summary>
        /// Number of 100 ms polls since the send or since the last progress event; Timeout gives up
        /// when it reaches Constants.MaxSendNumber.
        /// </summary>
        private int m_timeCount;
        /// <summary>
        /// Last start and end seen by each slider's RangeChanging handler, used to tell which thumb
        /// moved. They start at 0, not at the slider's real values, so the first event can refresh
        /// both labels: with the start at -8, a first drag of the end thumb also rewrites the start
        /// label because -8 differs from 0.
        /// </summary>
        private float m_lastRangeSlider1Start, m_lastRangeSlider1End, m_lastRangeSlider2Start, m_lastRangeSlider2End;
        private float m_lastRangeSlider3Start, m_lastRangeSlider3End, m_lastRangeSlider4Start, m_lastRangeSlider4End;
        private System.Collections.ObjectModel.ObservableCollection<Items> customCollection;

        /// <summary>
        /// Takes the group to program and its current schedule, and fills the page from that
        /// schedule.
        /// </summary>
        public WeekCalendarTabbedPage(GroupDevice group, ScheduleInfo scheduleInfo)
        {
            // Must run first, because every later step uses the sliders and labels that the XAML
            // creates.
            InitializeComponent();
            currentGroup = group;
            m_scheduleInfo = scheduleInfo;
            SetControlsProperties();
            // Fills the sliders and labels from the schedule before the RangeChanging handlers are
            // attached below.
            SetRangeSliders();
            rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;
            rangeSlider3.RangeChanging += RangeSlider3_RangeChanging;
            rangeSlider4.RangeChanging += RangeSlider4_RangeChanging;
        }

        /// <summary>
        /// Clears all eight labels, then copies each week timing group onto the weekday pair or the
        /// weekend pair of sliders. Groups with any other date value are ignored.
        /// </summary>
        private void SetRangeSliders()
        {
            // A slot whose labels stay empty is read as unset when the page is validated.
            btSt01.Text = "";
            btEn01.Text = "";
            btSt02.Text = "";
            btEn02.Text = "";

            btSt03.Text = "";
            btEn03.Text = "";
            btSt04.Text = "";
            btEn04.Text = "";

            // With no week groups, every slot stays empty and the sliders keep their XAML
            // positions.
            if(m_scheduleInfo.WeekDateTimingGroups != null && m_scheduleInfo.WeekDateTimingGroups.Count > 0)
            {
                // An exception from any group ends the loop silently and keeps whatever was
                // already displayed.
                try
                {
                    foreach (DateTimingGroup elements in m_scheduleInfo.WeekDateTimingGroups)
                    {
                        // on calcul les valeurs a utiliser pour les sliders
                        Tuple<double, double, double, double> rangeSliderValues = Utils.GetSliderValueFromDateTiming(elements);

                        // Holds the group's four times in this order: start 1, end 1, start 2, end
                        // 2. DisplayTimeSpan indexes the array up to 3.
                        TimeSpan[] timeSpan = Utils.GetTimeSpan(elements);
                        // On commence par les jours non speciaux
                        if (elements.getDate_calendar_date() == (int)Constants.DateValue.From_Monday_To_Friday)
                        {
                            DisplayTimeSpan(timeSpan, btSt01, btEn01, btSt02, btEn02, rangeSliderValues, rangeSlider1, rangeSlider2);
                        }
                        // On s'occupe du weekend
                        else if (elements.getDate_calendar_date() == (int)Constants.DateValue.Saturday_Sunday)
                        {
                            DisplayTimeSpan(timeSpan, btSt03, btEn03, btSt04, btEn04, rangeSliderValues,rangeSlider3, rangeSlider4);
                        }
                    }
                }
                catch(Exception)
                {

                }
                
            }
        }

        /// <summary>
        /// Formats the four times as HH:MM and applies each range to its labels and slider. Tuple
        /// items 1 and 2 go to the first slider and items 3 and 4 to the second.
        /// </summary>
        private void DisplayTimeSpan(TimeSpan[] timeSpan , Label lblSt1,  Label lblEnd1, Label lblSt2, Label lblEnd2, Tuple<double, double, double, double> rangeSliderValues, SfRangeSlider range1, SfRangeSlider range2)
        {
            //Affichage Plage 1
            string stTime1 = timeSpan[0].Hours.ToString("00") + ":" + timeSpan[0].Minutes.ToString("00");
            string endTime1 = timeSpan[1].Hours.ToString("00") + ":" + timeSpan[1].Minutes.ToString("00");
            //Affichage Plage 2
            string stTime2 = timeSpan[2].Hours.ToString("00") + ":" + timeSpan[2].Minutes.ToString("00");
            string endTime2 = timeSpan[3].Hours.ToString("00") + ":" + timeSpan[3].Minutes.ToString("00");

            // A range whose start and end both format as 00:00 counts as unset, so its labels stay
            // blank and its slider is left where it was.
            if (stTime1 != "00:00" || endTime1 != "00:00")
            {
                lblSt1.Text = stTime1;
                lblEnd1.Text = endTime1;
                range1.RangeStart = rangeSliderValues.Item1;
                range1.RangeEnd = rangeSliderValues.Item2;
            }
            if (stTime2 != "00:00" || endTime2 != "00:00")
            {
                lblSt2.Text = stTime2;
                lblEnd2.Text = endTime2;
                range2.RangeStart = rangeSliderValues.Item3;
                range2.RangeEnd = rangeSliderValues.Item4;
            }
        }
        /// <summary>
        /// Handles slider 1, the first weekday range. Only the thumb that moved has its label
        /// rewritten and is passed to the view model, as slot 1 for the start or slot 2 for the
        /// end.
        /// </summary>
        private void RangeSlider1_RangeChanging(object sender, RangeEventArgs e)
        {
            var tuple = IntervalDefinitionTimeSpan(e.Start, e.End);
            if (e.Start != m_lastRangeSlider1Start)
            {
                btSt01.Text = string.Format("{0}:{1}", tuple.Item1.ToString("00"), tuple.Item2.ToString("00"));
                m_lastRangeSlider1Start = e.Start;    
                (this.BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item1.ToString("00"), tuple.Item2.ToString("00"), 1);
            }
            if (e.End != m_lastRangeSlider1End)
            {
                btEn01.Text = string.Format("{0}:{1}", tuple.Item3.ToString("00"), tuple.Item4.ToString("00"));
                m_lastRangeSlider1End = e.End;
                (this.BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item3.ToString("00"), tuple.Item4.ToString("00"), 2);
            }
        }
        /// <summary>
        /// Same as the slider 1 handler for the second weekday range, using view model slots 3 and
        /// 4.
        /// </summary>
        private void RangeSlider2_RangeChanging(object sender, RangeEventArgs e)
        {
            var tuple = IntervalDefinitionTimeSpan(e.Start, e.End);
            if (e.Start != m_lastRangeSlider2Start)
            {
                btSt02.Text = string.Format("{0}:{1}", tuple.Item1.ToString("00"), tuple.Item2.ToString("00"));
                m_lastRangeSlider2Start = e.Start;
                (this.BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item1.ToString("00"), tuple.Item2.ToString("00"), 3);
            }
            if (e.End != m_lastRangeSlider2End)
            {
                btEn02.Text = string.Format("{0}:{1}", tuple.Item3.ToString("00"), tuple.Item4.ToString("00"));
                m_lastRangeSlider2End = e.End;
                (this.BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item3.ToString("00"), tuple.Item4.ToString("00"), 4);
            }
        }
        /// <summary>
        /// Same as the slider 1 handler for the first weekend range, using view model slots 5 and
        /// 6.
        /// </summary>
        private void RangeSlider3_RangeChanging(object sender, RangeEventArgs e)
        {
            var tuple = IntervalDefinitionTimeSpan(e.Start, e.End);
            if (e.Start != m_lastRangeSlider3Start)
            {
                btSt03.Text = string.Format("{0}:{1}", tuple.Item1.ToString("00"), tuple.Item2.ToString("00"));
                m_lastRangeSlider3Start = e.Start;
                (this.BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item1.ToString("00"), tuple.Item2.ToString("00"), 5);
            }
            if (e.End != m_lastRangeSlider3End)
            {
                btEn03.Text = string.Format("{0}:{1}", tuple.Item3.ToString("00"), tuple.Item4.ToString("00"));
                m_lastRangeSlider3End = e.End;
                (this.BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item3.ToString("00"), tuple.Item4.ToString("00"), 6);
            }
        }
        /// <summary>
        /// Same as the slider 1 handler for the second weekend range, using view model slots 7 and
        /// 8.
        /// </summary>
        private void RangeSlider4_RangeChanging(object sender, RangeEventArgs e)
        {
            var tuple = IntervalDefinitionTimeSpan(e.Start, e.End);
            if (e.Start != m_lastRangeSlider4Start)
            {
                btSt04.Text = string.Format("{0}:{1}", tuple.Item1.ToString("00"), tuple.Item2.ToString("00"));
                m_lastRangeSlider4Start = e.Start;
                (this.BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item1.ToString("00"), tuple.Item2.ToString("00"), 7);
            }
            if (e.End != m_lastRangeSlider4End)
            {
                btEn04.Text = string.Format("{0}:{1}", tuple.Item3.ToString("00"), tuple.Item4.ToString("00"));
                m_lastRangeSlider4End = e.End;
                (this.BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item3.ToString("00"), tuple.Item4.ToString("00"), 8);
            }
        }

        /// <summary>
        /// Turns slider positions, given in hours, into clock hours and minutes, returned as start
        /// hour, start minute, end hour, end minute. A negative value counts back from midnight:
        /// -2.5 floors to -3, which gives 24 - 3 = 21, and the fraction gives 30, so the result is
        /// 21:30. A positive 7.5 gives 7:30.
        /// </summary>
        private Tuple<int, int, int, int> IntervalDefinitionTimeSpan(double startValue, double endValue)
        {
            int startH = 0, startM = 0, endH = 0, endM = 0;
            if (startValue < 0)
            {
                startH = 24 - Math.Abs(Convert.ToInt32(Math.Floor(startValue)));
            }
            else
            {
                startH = Convert.ToInt32(Math.Floor(startValue));
            }
            // Any nonzero fraction gives 30 minutes, so 7.25 shows as 7:30. A whole value gives 0
            // minutes.
            if (startValue % 1 != 0)
            {
                startM = 30;
            }

            if (endValue < 0)
            {
                endH = 24 - Math.Abs(Convert.ToInt32(Math.Floor(endValue)));
            }
            else
            {
                endH = Convert.ToInt32(Math.Floor(endValue));
            }
            if (endValue % 1 != 0)
            {
                endM = 30;
            }
            
            return new Tuple<int, int, int, int>(startH, startM, endH, endM);
        }


        #region Button Event
        /// <summary>
        /// Resets slider 4 to its full span and blanks its labels, so validation treats the second
        /// weekend range as unset. By IntervalDefinitionTimeSpan, both -8 and 16 read as 16:00.
        /// </summary>
        private void onDel4Tapped(object sender, EventArgs e)
        {
            rangeSlider4.RangeStart = -8;
            rangeSlider4.RangeEnd = 16;
            btSt04.Text = "";
            btEn04.Text = "";
        }

        /// <summary>
        /// Same reset for slider 3, the first weekend range.
        /// </summary>
        private void onDel3Tapped(object sender, EventArgs e)
        {
            rangeSlider3.RangeStart = -8;
            rangeSlider3.RangeEnd = 16;

            btSt03.Text = "";
            btEn03.Text = "";
        }

        /// <summary>
        /// Same reset for slider 2, the second weekday range.
        /// </summary>
        private void onDel2Tapped(object sender, EventArgs e)
        {
            rangeSlider2.RangeStart = -8;
            rangeSlider2.RangeEnd = 16;
            btSt02.Text = "";
            btEn02.Text = "";
        }

        /// <summary>
        /// Same reset for slider 1, the first weekday range.
        /// </summary>
        private void onDel1Tapped(object sender, EventArgs e)
        {
            rangeSlider1.RangeStart = -8;
            rangeSlider1.RangeEnd = 16;
            btSt01.Text = "";
            btEn01.Text = "";
        }

        /// <summary>
        /// Clears both weekday ranges at once, the same way the per-range delete buttons do.
        /// </summary>
        private void onBtnClearClicked(object sender, EventArgs e)
        {
            rangeSlider1.RangeStart = -8;
            rangeSlider1.RangeEnd = 16;
            rangeSlider2.RangeStart = -8;
            rangeSlider2.RangeEnd = 16;

            btSt01.Text = "";
            btEn01.Text = "";
            btSt02.Text = "";
            btEn02.Text = "";
        }

        /// <summary>
        /// Validating the weekday tab only moves to the second tab. Nothing is sent until that tab
        /// is validated.
        /// </summary>
        private void onBtnValidate_Clicked(object sender, EventArgs e)
        {
            tabview.SelectedIndex = 1;
        }

        /// <summary>
        /// Clears both weekend ranges at once.
        /// </summary>
        private void onBtnClearClicked2(object sender, EventArgs e)
        {
            rangeSlider3.RangeStart = -8;
            rangeSlider3.RangeEnd = 16;
            rangeSlider4.RangeStart = -8;
            rangeSlider4.RangeEnd = 16;

            btSt03.Text = "";
            btEn03.Text = "";
            btSt04.Text = "";
            btEn04.Text = "";
        }

        /// <summary>
        /// Builds the schedule from the label texts and special days and starts the Bluetooth send.
        /// </summary>
        private async void onBtnValidate_Clicked2(object sender, EventArgs e)
        {
            // In a demo session nothing is sent: the page shows success and navigates back at
            // once.
            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                NavigationService.GetInstance().NavigateBack();
                return;
            }
            Dictionary<int, TimeSpan[]> deviceDay;
            Dictionary<DateTime, TimeSpan[]> specialsDays;
            DateTime dt = new DateTime();

            TimeSpan[] weekDays = Utils.IntervalDefinition(btSt01.Text, btEn01.Text, btSt02.Text, btEn02.Text);
            specialsDays = new Dictionary<DateTime, TimeSpan[]>();

            deviceDay = new Dictionary<int, TimeSpan[]>();
            // A null result leaves Monday to Friday out of the map sent to the device.
            if (weekDays != null)
            {
                deviceDay.Add((int)Constants.DateValue.From_Monday_To_Friday, weekDays);
            }
            TimeSpan[] weekEnd = Utils.IntervalDefinition(btSt03.Text, btEn03.Text, btSt04.Text, btEn04.Text);
            if (weekEnd != null)
            {
                deviceDay.Add((int)Constants.DateValue.Saturday_Sunday, weekEnd);
            }



            // Each special day is keyed by its next calendar date. If two groups fall on the same
            // date, only the first is kept.
            foreach (DateTimingGroup elements in m_scheduleInfo.SpecialDaysDateTimingGroups)
            {
                TimeSpan[] specialTimeSpans = Utils.GetTimeSpan(elements);
                dt = Utils.GetNextDate(elements.getDate_calendar_month(), elements.getDate_calendar_date());
                if (!specialsDays.ContainsKey(dt.Date))
                {
                    specialsDays.Add(dt.Date, specialTimeSpans);
                }
            }
            
            UserDialogs.Instance.ShowLoading(LocalizedStrings.WeekPage_SettingData);
            SessionService.GetInstance().IsLoadingNeeded = true;
            // The handlers are attached before the send starts, so events raised by the send reach
            // this page.
            BluetoothService.GetInstance().SetDeviceWorkTimeOk += WeekCalendarTabbedPage_SetDeviceWorkTimeOk;
            BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate += WeekCalendarTabbedPageSetDeviceWorkTimeContinueDelegate;
            BluetoothService.GetInstance().SetDeviceWorkTimeAllModes(currentGroup, specialsDays, deviceDay);
            m_isCommandReturn = false;
            m_timeCount = 0;
            // Polling runs off the UI thread so the loading dialog stays responsive while the
            // device answers.
            Task.Run(async () =>
            {
                await Timeout();
                return;
            });
        }

        /// <summary>
        /// Polls every 100 ms until the completion flag is set or the counter reaches
        /// Constants.MaxSendNumber. Progress events reset the counter, so the wait is about
        /// MaxSendNumber × 100 ms after the last progress event. The result is then shown on the
        /// main thread.
        /// </summary>
        private async Task Timeout()
        {
            try
            {
                // Attente time out
                while (true)
                {
                    // The flag and counter are read together under the mutex, so a progress event
                    // cannot reset the counter halfway through this check.
                    m_mutex.WaitOne();
                    if (m_isCommandReturn || m_timeCount >= Constants.MaxSendNumber)
                    {
                        m_mutex.ReleaseMutex();
                        break;
                    }
                    m_mutex.ReleaseMutex();

                    await Task.Delay(100);
                    Interlocked.Increment(ref m_timeCount);
                }

                // Mise a jour du message
                Device.BeginInvokeOnMainThread(async () => {
                    UserDialogs.Instance.HideLoading();
                    // On timeout the handlers are detached here, because the completion handler,
                    // which normally detaches them, never ran.
                    if (!m_isCommandReturn)
                    {
                        BluetoothService.GetInstance().SetDeviceWorkTimeOk -= WeekCalendarTabbedPage_SetDeviceWorkTimeOk;
                        BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate -= WeekCalendarTabbedPageSetDeviceWorkTimeContinueDelegate;
                        UserDialogs.Instance.ShowError(LocalizedStrings.LightningPage_ErrorLoading, 2000);
                    }
                    else
                    {
                        UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                        // Keeps the success message visible for its full 2 seconds before leaving
                        // the page.
                        await Task.Delay(2000);
                        NavigationService.GetInstance().NavigateBack();
                    }
                });

            }
            catch(Exception ex)
            {
                m_mutex.ReleaseMutex();
            }
            
        }

        #endregion


        /// <summary>
        /// Permet la mise à jour du compteur de timeout
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeekCalendarTabbedPageSetDeviceWorkTimeContinueDelegate(object sender, SetDeviceWorkTimeContinueEventArgs e)
        {
            // Called as the device reports progress. Resetting the counter restarts the timeout
            // window in Timeout.
            try
            {
                m_mutex.WaitOne();
                m_timeCount = 0;
                m_mutex.ReleaseMutex();
            }
            catch(Exception ex)
            {

            }
        }


        /// <summary>
        /// Sur envoi de la configuration correcte du boitier
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeekCalendarTabbedPage_SetDeviceWorkTimeOk(object sender, SetDeviceWorkTimeFinishedEventArgs e)
        {
            // Detaches both handlers so a later send does not invoke this page again, then sets
            // the flag that Timeout checks on its next poll, within about 100 ms.
            BluetoothService.GetInstance().SetDeviceWorkTimeOk -= WeekCalendarTabbedPage_SetDeviceWorkTimeOk;
            BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate -= WeekCalendarTabbedPageSetDeviceWorkTimeContinueDelegate;
            m_isCommandReturn = true;
        }

        /// <summary>
        /// True only while the weekday tab, at index 0, is shown.
        /// </summary>
        public bool IsFirstTabSelected()
        {
            if (tabview.SelectedIndex == 0)
            {
                return true;
            }
            return false;
        }

    }
}
