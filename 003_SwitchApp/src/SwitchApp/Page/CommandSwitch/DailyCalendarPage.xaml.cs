/*
 * Lets the user set up to two daily on/off intervals for a device group and send them over
 * Bluetooth together with the group's stored special-day intervals. Each interval is shown two
 * ways: a range slider running from -8 to 16 in half-hour steps (negative values are hours of the
 * previous day, so -8 is 16:00), and start and end buttons that open time pickers. Slider drags
 * update the button texts and the view model. Picker confirmations set the slider and the
 * last-seen positions, with the slider handler detached meanwhile. Validation subscribes to the
 * Bluetooth service's events, starts the send, and polls a shared counter and flag under a mutex
 * until the device answers or the wait runs out.
 */
using Acr.UserDialogs;
using PCLStorage;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfRangeSlider.XForms;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Class;
using SwitchApp.Constant;
using SwitchApp.Control;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Service;
using SwitchApp.Tools;
using SwitchApp.Tools.Style;
using SwitchApp.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Messier16.Forms.Controls;
using XFShapeView;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.Page.CommandSwitch
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailyCalendarPage : ContentPage
    {
        /// <summary>
        /// The group whose schedule is edited; its Name is also the key looked up in groups.xml for
        /// the page title.
        /// </summary>
        GroupDevice m_currentGroup;
        /// <summary>
        /// Slider tick labels shared by both sliders: one item per whole hour from -8 to 16,
        /// labelled only at the two ends and at 0.
        /// </summary>
        ObservableCollection<Items> m_customCollection;
        /// <summary>
        /// Schedule passed in by the caller; the first week timing group seeds the sliders and the
        /// special-day groups are re-sent unchanged on validation.
        /// </summary>
        ScheduleInfo m_scheduleInfo;


        /// <summary>
        /// Last known thumb positions of each slider. The RangeChanging handlers compare against
        /// them to tell which thumb moved, so only that button's text and picker are rewritten.
        /// </summary>
        float m_lastRangeSlider1Start;
        float m_lastRangeSlider1End;
        float m_lastRangeSlider2Start;
        float m_lastRangeSlider2End;

        /// <summary>
        /// Set by the Bluetooth OK event and read by Timeout to end its wait and choose between the
        /// success and error messages.
        /// </summary>
        bool m_isCommandReturn;
        /// <summary>
        /// Number of 100 ms polling ticks since the send started or since the device last reported
        /// progress; Timeout gives up when it reaches Constants.MaxSendNumber.
        /// </summary>
        int m_timeCount;

        /// <summary>
        /// Guards the check of the flag and counter in Timeout against the counter reset done by
        /// the progress event handler.
        /// </summary>
        private Mutex m_mutex = new Mutex();
        /// <summary>
        /// The schedule is stored before InitializeComponent, and the controls are configured only
        /// after it, because SetControlsProperties uses the XAML-created pickers and sliders.
        /// </summary>
        public DailyCalendarPage(GroupDevice group, ScheduleInfo scheduleInfo)
        {
            m_scheduleInfo = scheduleInfo;
            InitializeComponent();

            Styler.GetInstance().MakeupButton(btnValidate, Styler.ButtonStyle.Blue);
            Styler.GetInstance().MakeupButton(btnClear, Styler.ButtonStyle.Red);
            try
            {
                m_currentGroup = group;
                Title = m_currentGroup.Name;
                // The title defaults to the group name and is replaced by a display name from
                // groups.xml, a list of xmlItem elements mapping a name attribute to a value
                // attribute. Any failure, including a duplicate name making ToDictionary throw, is
                // swallowed by the outer catch and leaves the default title.
                IFolder rootFolder = FileSystem.Current.LocalStorage;
                ExistenceCheckResult isExist = rootFolder.CheckExistsAsync("groups.xml").Result;

                string groupsString = "";
                if (isExist == ExistenceCheckResult.FileExists)
                {
                    IFile file = rootFolder.GetFileAsync("groups.xml").Result;
                    groupsString = file.ReadAllTextAsync().Result;
                    System.Xml.Linq.XElement xelement = null;

                    // If the file does not parse, it is deleted and an empty root is used instead,
                    // so the lookup finds nothing and the title stays the group name.
                    try
                    {
                        xelement = System.Xml.Linq.XElement.Parse(groupsString);
                    }
                    catch (Exception e)
                    {
                        file.DeleteAsync();
                        xelement = new System.Xml.Linq.XElement("xmlItems");
                    }
                    var elements = xelement.Descendants("xmlItem");
                    var xmlDict = elements.ToDictionary(
                        x => (string)x.Attribute("name"),
                        x => (string)x.Attribute("value"));

                    if (xmlDict.ContainsKey(group.Name))
                    {
                        Title = xmlDict[group.Name];
                    }
                }
            }
            catch (Exception e)
            {

            }

            SetControlsProperties();
            // The two extra layouts are hidden by default and shown only on iOS.
            if (Device.OS == TargetPlatform.iOS)
            {
                stackLayoutIOS1.IsVisible = true;
                stackLayoutIOS2.IsVisible = true;
            }
        }

        /// <summary>
        /// Restores the sliders from the schedule before attaching the RangeChanging handlers, so
        /// the initial positioning does not rewrite the button texts or the view model.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);

            SetRangeSliders();
            rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;
        }

        /// <summary>
        /// Detaches the handlers attached in OnAppearing; without this, each return to the page
        /// would attach them again and every drag would be handled twice.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
        }


        /// <summary>
        /// Builds an OK/Cancel panel for each of the four time pickers: start and end of interval 1
        /// (pcSt01, pcEn01) and of interval 2 (pcSt02, pcEn02). It then configures both sliders
        /// identically and sets the last-seen positions to the full range, which is the "no
        /// interval" state.
        /// </summary>
        private void SetControlsProperties()
        {
            var btnStOk = new Button { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            btnStOk.Clicked += BtnSt01Ok_Clicked;
            Styler.GetInstance().MakeupButton(btnStOk, Styler.ButtonStyle.Blue);
            var btnStCancel = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            btnStCancel.Clicked += BtnSt01Cancel_Clicked;
            Styler.GetInstance().MakeupButton(btnStCancel, Styler.ButtonStyle.Black);
            Grid panel = Utils.GetNewGrid(btnStOk, btnStCancel);
            Utils.SetTimePicker(pcSt01, panel);

            var btnEnOk = new Button { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            btnEnOk.Clicked += BtnEn01Ok_Clicked;
            Styler.GetInstance().MakeupButton(btnEnOk, Styler.ButtonStyle.Blue);
            var btnEnCancel = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            btnEnCancel.Clicked += BtnEn01Cancel_Clicked;
            Styler.GetInstance().MakeupButton(btnEnCancel, Styler.ButtonStyle.Black);
            Grid panel2 = Utils.GetNewGrid(btnEnOk, btnEnCancel);
            Utils.SetTimePicker(pcEn01, panel2);

            var btnStOk2 = new Button { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            btnStOk2.Clicked += BtnSt02Ok_Clicked;
            Styler.GetInstance().MakeupButton(btnStOk2, Styler.ButtonStyle.Blue);
            var btnStCancel2 = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            btnStCancel2.Clicked += BtnSt02Cancel_Clicked;
            Styler.GetInstance().MakeupButton(btnStCancel2, Styler.ButtonStyle.Black);
            Grid panel3 = Utils.GetNewGrid(btnStOk2, btnStCancel2);
            Utils.SetTimePicker(pcSt02, panel3);

            var btnEn2 = new Button { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            btnEn2.Clicked += BtnEn02Ok_Clicked;
            Styler.GetInstance().MakeupButton(btnEn2, Styler.ButtonStyle.Blue);
            var btnEnCancel2 = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            btnEnCancel2.Clicked += BtnEn02Cancel_Clicked;
            Styler.GetInstance().MakeupButton(btnEnCancel2, Styler.ButtonStyle.Black);
            Grid panel4 = Utils.GetNewGrid(btnEn2, btnEnCancel2);
            Utils.SetTimePicker(pcEn02, panel4);

            // Twenty-five labels, one for each whole value from -8 to 16. With TickFrequency 1
            // they align with the ticks, so the left end reads 16h, the middle reads midnight, and
            // the right end reads 16h again.
            m_customCollection = new ObservableCollection<Items>();
            m_customCollection.Add(new Items() { Label = "16h", Value = -8 });
            m_customCollection.Add(new Items() { Label = "", Value = -7 });
            m_customCollection.Add(new Items() { Label = "", Value = -6 });
            m_customCollection.Add(new Items() { Label = "", Value = -5 });
            m_customCollection.Add(new Items() { Label = "", Value = -4 });
            m_customCollection.Add(new Items() { Label = "", Value = -3 });
            m_customCollection.Add(new Items() { Label = "", Value = -2 });
            m_customCollection.Add(new Items() { Label = "", Value = -1 });
            m_customCollection.Add(new Items() { Label = LocalizedStrings.General_Midnight, Value = 0 });
            m_customCollection.Add(new Items() { Label = "", Value = 1 });
            m_customCollection.Add(new Items() { Label = "", Value = 2 });
            m_customCollection.Add(new Items() { Label = "", Value = 3 });
            m_customCollection.Add(new Items() { Label = "", Value = 4 });
            m_customCollection.Add(new Items() { Label = "", Value = 5 });
            m_customCollection.Add(new Items() { Label = "", Value = 6 });
            m_customCollection.Add(new Items() { Label = "", Value = 7 });
            m_customCollection.Add(new Items() { Label = "", Value = 8 });
            m_customCollection.Add(new Items() { Label = "", Value = 9 });
            m_customCollection.Add(new Items() { Label = "", Value = 10 });
            m_customCollection.Add(new Items() { Label = "", Value = 11 });
            m_customCollection.Add(new Items() { Label = "", Value = 12 });
            m_customCollection.Add(new Items() { Label = "", Value = 13 });
            m_customCollection.Add(new Items() { Label = "", Value = 14 });
            m_customCollection.Add(new Items() { Label = "", Value = 15 });
            m_customCollection.Add(new Items() { Label = "16h", Value = 16 });
            rangeSlider1.CustomLabels = m_customCollection;
            rangeSlider2.CustomLabels = m_customCollection;

            // StepFrequency 0.5 with SnapsTo.StepValues limits positions to half hours.
            // IntervalDefinitionTimeSpan relies on this, because it only distinguishes whole
            // values (minute 00) from fractional ones (minute 30).
            rangeSlider1.Minimum = -8;
            rangeSlider1.Maximum = 16;
            rangeSlider1.SnapsTo = SnapsTo.StepValues;
            rangeSlider1.StepFrequency = 0.5;
            rangeSlider1.ShowValueLabel = false;
            rangeSlider1.ToolTipPlacement = ToolTipPlacement.BottomRight;
            rangeSlider1.TickPlacement = TickPlacement.BottomRight;
            rangeSlider1.ToolTipTextColor = Color.Red;
            rangeSlider1.ShowRange = true;
            // The full range from -8 to 16 is used throughout the page as the empty value; the
            // clear and delete handlers reset to it.
            rangeSlider1.RangeStart = -8;
            rangeSlider1.RangeEnd = 16;

            rangeSlider2.Minimum = -8;
            rangeSlider2.Maximum = 16;
            rangeSlider2.SnapsTo = SnapsTo.StepValues;
            rangeSlider2.StepFrequency = 0.5;
            rangeSlider2.ShowValueLabel = false;
            rangeSlider2.ToolTipPlacement = ToolTipPlacement.BottomRight;
            rangeSlider2.TickPlacement = TickPlacement.BottomRight;
            rangeSlider2.ToolTipTextColor = Color.Red;
            rangeSlider2.ShowRange = true;
            rangeSlider2.RangeStart = -8;
            rangeSlider2.RangeEnd = 16;
            rangeSlider2.TickFrequency = 1;
            rangeSlider1.TickFrequency = 1;
            rangeSlider2.ShowCustomLabel = true;
            rangeSlider1.ShowCustomLabel = true;
            rangeSlider2.IsEnabled = true;
            rangeSlider1.IsEnabled = true;
            rangeSlider2.Opacity = 1;
            rangeSlider1.Opacity = 1;

            m_lastRangeSlider1Start = -8;
            m_lastRangeSlider1End = 16;
            m_lastRangeSlider2Start = -8;
            m_lastRangeSlider2End = 16;
        }

        private void BtnEn02Cancel_Clicked(object sender, EventArgs e)
        {
            pcEn02.IsOpen = false;
        }

        private void BtnEn01Cancel_Clicked(object sender, EventArgs e)
        {
            pcEn01.IsOpen = false;
        }

        private void BtnSt02Cancel_Clicked(object sender, EventArgs e)
        {
            pcSt02.IsOpen = false;
        }

        private void BtnSt01Cancel_Clicked(object sender, EventArgs e)
        {
            pcSt01.IsOpen = false;
        }

        /// <summary>
        /// Applies the picked start time to slider 1. The handler is detached while RangeStart is
        /// set, so any RangeChanging raised here does not overwrite the button text with a
        /// half-hour rounded value. The last-seen start is updated so a later drag of the other
        /// thumb is not read as a start change. The slider position is the sum of the two values
        /// Utils returns for the picker selection.
        /// </summary>
        private void BtnSt01Ok_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;

                btSt01.Text = Utils.GetPickerValues((Collection<object>)pcSt01.SelectedItem);
                Tuple<double, double> startHourMinutes = Utils.GetPickerValuesDouble((Collection<object>)pcSt01.SelectedItem);

                rangeSlider1.RangeStart = startHourMinutes.Item1 + startHourMinutes.Item2;
                m_lastRangeSlider1Start = Convert.ToSingle(startHourMinutes.Item1 + startHourMinutes.Item2);

                rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            });
            pcSt01.IsOpen = false;
        }

        /// <summary>
        /// Same as BtnSt01Ok_Clicked, for the start of interval 2 on slider 2.
        /// </summary>
        private void BtnSt02Ok_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;

                btSt02.Text = Utils.GetPickerValues((Collection<object>)pcSt02.SelectedItem);
                Tuple<double, double> startHourMinutes = Utils.GetPickerValuesDouble((Collection<object>)pcSt02.SelectedItem);

                rangeSlider2.RangeStart = startHourMinutes.Item1 + startHourMinutes.Item2;
                m_lastRangeSlider2Start = Convert.ToSingle(startHourMinutes.Item1 + startHourMinutes.Item2);

                rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;
            });
            pcSt02.IsOpen = false;
        }

        /// <summary>
        /// Same as BtnSt01Ok_Clicked, for the end of interval 1, setting RangeEnd and the last-seen
        /// end of slider 1.
        /// </summary>
        private void BtnEn01Ok_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;

                btEn01.Text = Utils.GetPickerValues((Collection<object>)pcEn01.SelectedItem);
                Tuple<double, double> endHourMinutes = Utils.GetPickerValuesDouble((Collection<object>)pcEn01.SelectedItem);

                rangeSlider1.RangeEnd = endHourMinutes.Item1 + endHourMinutes.Item2;
                m_lastRangeSlider1End = Convert.ToSingle(endHourMinutes.Item1 + endHourMinutes.Item2);

                rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            });
            pcEn01.IsOpen = false;
        }

        /// <summary>
        /// Same as BtnEn01Ok_Clicked, for the end of interval 2 on slider 2.
        /// </summary>
        private void BtnEn02Ok_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;

                btEn02.Text = Utils.GetPickerValues((Collection<object>)pcEn02.SelectedItem);
                Tuple<double, double> endHourMinutes = Utils.GetPickerValuesDouble((Collection<object>)pcEn02.SelectedItem);

                rangeSlider2.RangeEnd = endHourMinutes.Item1 + endHourMinutes.Item2;
                m_lastRangeSlider2End = Convert.ToSingle(endHourMinutes.Item1 + endHourMinutes.Item2);

                rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;
            });
            pcEn02.IsOpen = false;
        }

        /// <summary>
        /// Converts both thumbs to clock times, but rewrites only the side whose value differs from
        /// the last seen one. It then stores the new value and passes the same hour and minute to
        /// the view model with slot 1 (start) or 2 (end). For example, e.Start -7.5 becomes 16:30,
        /// and e.End 3 becomes 03:00.
        /// </summary>
        private void RangeSlider1_RangeChanging(object sender, RangeEventArgs e)
        {
            Tuple<int, int, int, int> changes = IntervalDefinitionTimeSpan(e.Start, e.End);
            if (e.Start != m_lastRangeSlider1Start)
            {
                btSt01.Text = String.Format("{0}:{1}", changes.Item1.ToString("00"), changes.Item2.ToString("00"));
                m_lastRangeSlider1Start = e.Start;
                (BindingContext as DateTimeViewModel).SetTimePicker(changes.Item1.ToString("00"), changes.Item2.ToString("00"), 1);
            }

            if (e.End != m_lastRangeSlider1End)
            {
                btEn01.Text = String.Format("{0}:{1}", changes.Item3.ToString("00"), changes.Item4.ToString("00"));
                m_lastRangeSlider1End = e.End;
                (BindingContext as DateTimeViewModel).SetTimePicker(changes.Item3.ToString("00"), changes.Item4.ToString("00"), 2);
            }
        }

        /// <summary>
        /// Same as RangeSlider1_RangeChanging for slider 2, using view-model slots 3 (start) and 4
        /// (end).
        /// </summary>
        private void RangeSlider2_RangeChanging(object sender, RangeEventArgs e)
        {
            Tuple<int, int, int, int> changes = IntervalDefinitionTimeSpan(e.Start, e.End);
            if (e.Start != m_lastRangeSlider2Start)
            {
                btSt02.Text = String.Format("{0}:{1}", changes.Item1.ToString("00"), changes.Item2.ToString("00"));
                m_lastRangeSlider2Start = e.Start;
                (BindingContext as DateTimeViewModel).SetTimePicker(changes.Item1.ToString("00"), changes.Item2.ToString("00"), 3);
            }

            if (e.End != m_lastRangeSlider2End)
            {
                btEn02.Text = String.Format("{0}:{1}", changes.Item3.ToString("00"), changes.Item4.ToString("00"));
                m_lastRangeSlider2End = e.End;
                (BindingContext as DateTimeViewModel).SetTimePicker(changes.Item3.ToString("00"), changes.Item4.ToString("00"), 4);
            }
        }

        /// <summary>
        /// Clears all four time texts, then fills them only when the first week timing group is a
        /// Daily entry. Any exception while reading it is swallowed, leaving the texts empty and
        /// the sliders where they were.
        /// </summary>
        private void SetRangeSliders()
        {
            btSt01.Text = "";
            btEn01.Text = "";
            btSt02.Text = "";
            btEn02.Text = "";
            if (m_scheduleInfo.WeekDateTimingGroups != null && m_scheduleInfo.WeekDateTimingGroups.Count > 0)
            {
                try
                {
                    if (m_scheduleInfo.WeekDateTimingGroups[0].getDate_calendar_date() == (int)Constants.DateValue.Daily)
                    {
                        Tuple<double, double, double, double> sliderValues = Utils.GetSliderValueFromDateTiming(m_scheduleInfo.WeekDateTimingGroups[0]);
                        TimeSpan[] timeSpan = Utils.GetTimeSpan(m_scheduleInfo.WeekDateTimingGroups[0]);
                        DisplayTimeSpan(timeSpan, sliderValues);
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Shows each interval only if its start or end is not 00:00. An interval with both at
        /// midnight counts as unset, so its buttons stay empty and its slider keeps the full range.
        /// The slider positions come from the separate tuple, not from the time spans.
        /// </summary>
        private void DisplayTimeSpan(TimeSpan[] timeSpan, Tuple<double, double, double, double> rangeSliderValues)
        {
            string hourStart1 = timeSpan[0].Hours.ToString("00") + ":" + timeSpan[0].Minutes.ToString("00");
            string hourEnd1 = timeSpan[1].Hours.ToString("00") + ":" + timeSpan[1].Minutes.ToString("00");
            string hourStart2 = timeSpan[2].Hours.ToString("00") + ":" + timeSpan[2].Minutes.ToString("00");
            string hourEnd2 = timeSpan[3].Hours.ToString("00") + ":" + timeSpan[3].Minutes.ToString("00");

            if (hourStart1 != "00:00" || hourEnd1 != "00:00")
            {
                btSt01.Text = hourStart1;
                btEn01.Text = hourEnd1;
                rangeSlider1.RangeStart = rangeSliderValues.Item1;
                rangeSlider1.RangeEnd = rangeSliderValues.Item2;
            }

            if (hourStart2 != "00:00" || hourEnd2 != "00:00")
            {
                btSt02.Text = hourStart2;
                btEn02.Text = hourEnd2;
                rangeSlider2.RangeStart = rangeSliderValues.Item3;
                rangeSlider2.RangeEnd = rangeSliderValues.Item4;
            }
        }

        /// <summary>
        /// In a demo session nothing is sent; success is shown and the page closes at once.
        /// </summary>
        async void btnValidate_Clicked(object sender, EventArgs e)
        {
            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                NavigationService.GetInstance().NavigateBack();
                return;
            }
            SessionService.GetInstance().IsLoadingNeeded = true;

            // dico1 holds the daily entry under the Daily key and stays empty if
            // Utils.IntervalDefinition returns null for the four button texts. dico2 re-sends each
            // stored special day keyed by its next calendar date. When two groups map to the same
            // date, only the first is kept, because Dictionary.Add would throw on a duplicate key.
            Dictionary<int, TimeSpan[]> dico1 = new Dictionary<int, TimeSpan[]>();
            Dictionary<DateTime, TimeSpan[]> dico2 = new Dictionary<DateTime, TimeSpan[]>();
            TimeSpan[] timeSpan = Utils.IntervalDefinition(btSt01.Text, btEn01.Text, btSt02.Text, btEn02.Text);
            if (timeSpan != null)
            {
                dico1.Add((int)Constants.DateValue.Daily, timeSpan);
            }
            foreach (DateTimingGroup dtg in m_scheduleInfo.SpecialDaysDateTimingGroups)
            {
                TimeSpan[] timeSpanSpecialDays = Utils.GetTimeSpan(dtg);
                DateTime special = Utils.GetNextDate(dtg.getDate_calendar_month(), dtg.getDate_calendar_date());
                if (!dico2.ContainsKey(special.Date))
                {
                    dico2.Add(special.Date, timeSpanSpecialDays);
                }
            }

            UserDialogs.Instance.ShowLoading(LocalizedStrings.CalendarPage_SettingSchedule);
            // Both handlers are detached again by the OK handler and by Timeout. Timeout runs on a
            // pool thread and polls until the OK event or a timeout ends it.
            BluetoothService.GetInstance().SetDeviceWorkTimeOk += DailyCalendarPage_SetDeviceWorkTimeOk;
            BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate += DailyCalendarPageSetDeviceWorkTimeContinueDelegate;
            BluetoothService.GetInstance().SetDeviceWorkTimeAllModes(m_currentGroup, dico2, dico1);
            m_isCommandReturn = false;
            m_timeCount = 0;
            Task.Run(async () =>
            {
                await Timeout();
            });
        }

        

        /// <summary>
        /// Raised by the Bluetooth service while the send progresses; resetting the counter
        /// restarts the timeout window, so long transfers keep waiting as long as progress keeps
        /// arriving.
        /// </summary>
        private void DailyCalendarPageSetDeviceWorkTimeContinueDelegate(object sender, SetDeviceWorkTimeContinueEventArgs e)
        {
            try
            {
                m_mutex.WaitOne();
                m_timeCount = 0;
                m_mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Marks the command as answered; Timeout sees the flag on its next tick and shows success.
        /// </summary>
        private void DailyCalendarPage_SetDeviceWorkTimeOk(object sender, SetDeviceWorkTimeFinishedEventArgs e)
        {
            BluetoothService.GetInstance().SetDeviceWorkTimeOk -= DailyCalendarPage_SetDeviceWorkTimeOk;
            BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate -= DailyCalendarPageSetDeviceWorkTimeContinueDelegate;
            m_isCommandReturn = true;
        }

        /// <summary>
        /// Waits in 100 ms ticks until the OK flag is set or the counter reaches
        /// Constants.MaxSendNumber, which gives a timeout of about MaxSendNumber × 100 ms after the
        /// last progress event. Afterwards it detaches both Bluetooth handlers and, on the UI
        /// thread, hides the loading dialog and shows either an error or a success message. After
        /// success it waits 2 s before navigating back.
        /// </summary>
        private async Task Timeout()
        {
            try
            {
                while (true)
                {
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
                BluetoothService.GetInstance().SetDeviceWorkTimeOk -= DailyCalendarPage_SetDeviceWorkTimeOk;
                BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate -= DailyCalendarPageSetDeviceWorkTimeContinueDelegate;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    UserDialogs.Instance.HideLoading();
                    if (!m_isCommandReturn)
                    {
                        UserDialogs.Instance.ShowError(LocalizedStrings.LightningPage_ErrorLoading, 2000);
                    }
                    else
                    {
                        UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                        await Task.Delay(2000);
                        NavigationService.GetInstance().NavigateBack();
                    }
                });
            }
            catch (Exception e)
            {
                m_mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Maps slider values to clock times. A negative value counts back from 24, so floor(-7.5)
        /// = -8 gives hour 16. Any fractional part gives minute 30, because the step is 0.5.
        /// Examples: -0.5 gives 23:30, 0 gives 00:00, and 16 gives 16:00. The result is (start
        /// hour, start minute, end hour, end minute).
        /// </summary>
        private Tuple<int, int, int, int> IntervalDefinitionTimeSpan(double startValue, double endValue)
        {
            int hourStart = 0; int minuteStart = 0; int hourEnd = 0; int minuteEnd = 0;

            if (startValue < 0)
            {
                hourStart = 24 - System.Math.Abs(Convert.ToInt32(System.Math.Floor(startValue)));
            }
            else
            {
                hourStart = Convert.ToInt32(System.Math.Floor(startValue));
            }

            if (startValue % 1 != 0)
                minuteStart = 30;

            if (endValue < 0)
            {
                hourEnd = 24 - System.Math.Abs(Convert.ToInt32(System.Math.Floor(endValue)));
            }
            else
            {
                hourEnd = Convert.ToInt32(System.Math.Floor(endValue));
            }

            if (endValue % 1 != 0)
                minuteEnd = 30;

            return new Tuple<int, int, int, int>(hourStart, minuteStart, hourEnd, minuteEnd);
        }

        /// <summary>
        /// Opens a time prompt starting at the current time in 5-minute steps and writes the chosen
        /// time as hh:mm into the label inside the tapped ShapeView; cancelling leaves the label
        /// unchanged.
        /// </summary>
        void onItemTapped(Object sender, EventArgs e)
        {
            var lbl = (sender as ShapeView).Content as Label;

            TimePromptConfig conf = new TimePromptConfig();
            conf.IsCancellable = false;
            conf.MinuteInterval = 5;
            conf.Title = LocalizedStrings.CalendarPage_MessageStartDate;
            conf.SelectedTime = DateTime.Now.TimeOfDay;
            if (App.AndroidTimePickerStyleId.HasValue)
            {
                conf.AndroidStyleId = App.AndroidTimePickerStyleId.Value;
            }
            conf.OnAction = x =>
            {
                if (x.Ok)
                {
                    lbl.Text = x.Value.ToString("hh\\:mm");
                }
            };

            UserDialogs.Instance.TimePrompt(conf);
        }

        /// <summary>
        /// The four time buttons toggle their pickers open or closed.
        /// </summary>
        void btSt01_Clicked(Object sender, EventArgs e)
        {
            pcSt01.IsOpen = !pcSt01.IsOpen;
        }
        void btSt02_Clicked(Object sender, EventArgs e)
        {
            pcSt02.IsOpen = !pcSt02.IsOpen;
        }
        void btEn01_Clicked(Object sender, EventArgs e)
        {
            pcEn01.IsOpen = !pcEn01.IsOpen;
        }
        void btEn02_Clicked(Object sender, EventArgs e)
        {
            pcEn02.IsOpen = !pcEn02.IsOpen;
        }

        /// <summary>
        /// Resets interval 2 to the full-range empty state and clears its texts, so on validation
        /// it is passed to IntervalDefinition as empty strings.
        /// </summary>
        void onDel2Tapped(Object sender, EventArgs e)
        {
            rangeSlider2.RangeStart = -8;
            rangeSlider2.RangeEnd = 16;
            btSt02.Text = "";
            btEn02.Text = "";
        }

        /// <summary>
        /// Same as onDel2Tapped, for interval 1.
        /// </summary>
        void onDel1Tapped(Object sender, EventArgs e)
        {
            rangeSlider1.RangeStart = -8;
            rangeSlider1.RangeEnd = 16;
            btSt01.Text = "";
            btEn01.Text = "";
        }


        /// <summary>
        /// Resets both intervals to the empty state at once, as onDel1Tapped and onDel2Tapped do
        /// separately.
        /// </summary>
        void onBtnClearClicked(Object sender, EventArgs e)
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
    }
}
