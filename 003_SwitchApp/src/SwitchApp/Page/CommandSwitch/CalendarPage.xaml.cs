/*
 * Lets the user view and edit the on/off time slots of a device group, both for single calendar
 * dates and for sets of weekdays, and sends them over Bluetooth. Each schedule is a four-element
 * TimeSpan array holding start 1, end 1, start 2 and end 2, where 00:00 marks an empty pair and
 * the two ScheduleItem rows show it as "--:--". On appearing, the page asks the group for its
 * stored timings, and onScheduleReceived fills the programmed dictionaries. User edits go into the
 * new dictionaries through addDateSchedule and addWeekSchedule, or overwrite programmed entries
 * and set isUpdateNeeded. btnValidate_Clicked merges the new dictionaries into the programmed ones
 * and sends them. styleCalendarCells repaints the cells kept in the cells dictionary: programmed
 * dates blue, new dates green, and weekdays with new week schedules in dark green text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using PCLStorage;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Class;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Service;
using SwitchApp.Tools;
using SwitchApp.Tools.Style;
using SwitchApp.ViewModel;
using Syncfusion.SfCalendar.XForms;
using XFShapeView;
using Xamarin.Forms;
using static SwitchApp.Service.SessionService;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.Page.CommandSwitch
{
    public partial class CalendarPage
    {
        /// <summary>
        /// Group whose schedules are read and written; every Bluetooth call on this page targets
        /// it.
        /// </summary>
        private GroupDevice currentGroup;
        /// <summary>
        /// Always holds two rows once initSchedules has run: index 0 is the first on/off pair and
        /// index 1 the second. The code reads Schedules[0] and Schedules[1] directly, so the rows
        /// must exist before any handler fires.
        /// </summary>
        public ObservableCollection<ScheduleItem> Schedules = new ObservableCollection<ScheduleItem>();
        /// <summary>
        /// Every MonthCell the calendar has rendered, keyed by date and replaced when the cell is
        /// loaded again. Entries from months shown earlier stay here, so the styling code filters
        /// them by currentMonth.
        /// </summary>
        private Dictionary<DateTime, MonthCell> cells = new Dictionary<DateTime, MonthCell>();
        /// <summary>
        /// Date schedules already stored on the devices, or confirmed on validation. Lookups
        /// elsewhere match on month and day only, so the year in the key does not affect a match.
        /// </summary>
        private Dictionary<DateTime, TimeSpan[]> programmedSchedules = new Dictionary<DateTime, TimeSpan[]>();
        /// <summary>
        /// Date schedules added in this session and not yet sent. addDateSchedule adds a key here
        /// only when programmedSchedules lacks it.
        /// </summary>
        private Dictionary<DateTime, TimeSpan[]> newSchedules = new Dictionary<DateTime, TimeSpan[]>();
        /// <summary>
        /// Week schedules already on the devices. The key is a combination of DAYINTVALUE flags,
        /// tested with HasFlag, so one entry can cover several weekdays that share the same times.
        /// </summary>
        private Dictionary<int, TimeSpan[]> programmedWeekSchedules = new Dictionary<int, TimeSpan[]>();
        /// <summary>
        /// Week schedules added in this session and not yet sent, using the same flag-combination
        /// keys as programmedWeekSchedules.
        /// </summary>
        private Dictionary<int, TimeSpan[]> newWeekSchedules = new Dictionary<int, TimeSpan[]>();

        /// <summary>
        /// Month the calendar currently shows. Most checks compare only its Month property.
        /// </summary>
        private DateTime currentMonth;
        /// <summary>
        /// Date the user tapped, or null while a weekday is being edited. When set,
        /// btnDelete_Tapped and onItemTapped write to the date dictionaries.
        /// </summary>
        private DateTime? currentProgrammedDateSelected;
        /// <summary>
        /// Key of the week schedule being edited, or 0 when there is none. Checking boxes adds each
        /// day's flag value to it, and selecting a weekday label sets it to the key of the existing
        /// schedule that contains that day.
        /// </summary>
        private int currentWeekSelected;
        /// <summary>
        /// Single weekday whose label was last tapped, or NONE. btnDelete_Tapped uses it to find a
        /// week schedule when currentWeekSelected does not match a key exactly.
        /// </summary>
        private DAYINTVALUE currentSelectedDay;
        /// <summary>
        /// Set when an existing programmed entry is changed or removed. This lets validation send
        /// data even when both new dictionaries are empty.
        /// </summary>
        private bool isUpdateNeeded;
        /// <summary>
        /// Set true by every received schedule and reset by the wait loop in OnAppearing. While it
        /// is true, onCheckboxChecked ignores check changes so they do not alter the dictionaries
        /// being filled.
        /// </summary>
        private bool loading;
        /// <summary>
        /// Exists only on iOS, between OnAppearing and OnDisappearing.
        /// </summary>
        private System.Threading.Timer m_refreshTimer;

        /// <summary>
        /// The group's name is shown upper-cased unless the local groups.xml file maps that name to
        /// another label. The constructor then configures the calendar for single-date month view,
        /// wires its events, and binds a CalendarViewModel that reports checkbox changes to
        /// onCheckboxChecked.
        /// </summary>
        public CalendarPage(GroupDevice group)
        {
            InitializeComponent();

            // The system time is pushed to the group only on a real session and only when the
            // Bluetooth service reports that this is possible.
            if (SessionService.GetInstance().Type != SessionType.Demo && BluetoothService.GetInstance().IsDateSysPossible)
            {
                BluetoothService.GetInstance().SynchronizeGroupSystemTime(group);
            }

            lblName.Text = group.Name.ToUpper();

            try
            {
                // Reads groups.xml from app local storage synchronously through .Result. Any
                // failure in this block, including ToDictionary throwing on a duplicate or missing
                // name attribute, is swallowed by the outer catch, and the upper-case name stays.
                IFolder rootFolder = FileSystem.Current.LocalStorage;
                ExistenceCheckResult folderexist = rootFolder.CheckExistsAsync("groups.xml").Result;
                string devicesXML = "";

                if (folderexist == ExistenceCheckResult.FileExists)
                {
                    IFile fileLanguages = rootFolder.GetFileAsync("groups.xml").Result;
                    devicesXML = fileLanguages.ReadAllTextAsync().Result;

                    XElement doc = null;

                    try
                    {
                        // If the file does not parse, it is deleted and an empty root is used. The
                        // lookup below then finds nothing, and the default name stays.
                        doc = XElement.Parse(devicesXML);
                    }
                    catch (Exception)
                    {
                        fileLanguages.DeleteAsync();
                        doc = new XElement("xmlItems");
                    }

                    // Each xmlItem maps its name attribute, the group name, to its value
                    // attribute, which is the label shown instead.
                    var groups = doc.Descendants("xmlItem")
                        .ToDictionary(x => (string)x.Attribute("name"), x => (string)x.Attribute("value"));

                    if (groups.ContainsKey(group.Name))
                    {
                        lblName.Text = groups[group.Name];
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            Styler.GetInstance().MakeupButton(btnValidate, Styler.ButtonStyle.Blue);
            Styler.GetInstance().MakeupButton(btnCancel, Styler.ButtonStyle.Black);
            currentGroup = group;

            // Must run before anything indexes Schedules, because every edit path reads rows 0 and
            // 1.
            initSchedules();

            lvSchedules.FooterSize = 0;

            calendar.ViewMode = ViewMode.MonthView;
            // The calendar opens on the current month, and cells outside this month are hidden or
            // grayed based on this value.
            currentMonth = DateTime.Today;

            calendar.ShowNavigationButtons = true;
            calendar.BackgroundColor = SwitchColor.BackgroundWhite;
            calendar.ShowInlineEvents = false;
            calendar.NavigateToMonthOnInActiveDatesSelection = true;
            // Limits navigation to the end of the following year: if today falls in year Y, the
            // last selectable day is 31 December of Y+1.
            calendar.MaxDate = new DateTime(DateTime.Today.Year + 1, 12, 31).Date;
            calendar.NavigationArrowThickness = 1;

            calendar.ShowHeader = true;
            MonthViewSettings monthSetting = new MonthViewSettings();
            monthSetting.DateSelectionColor = SwitchColor.BackgroundWhite;
            monthSetting.DayHeaderTextColor = Color.Transparent;
            monthSetting.HeaderBackgroundColor = SwitchColor.BackgroundWhite;
            calendar.MonthViewSettings = monthSetting;

            calendar.SelectionMode = SelectionMode.SingleSelection;

            // Cell loading builds the custom cell views, month changes restyle them, view-mode
            // changes are reverted to month view, and taps select a date.
            calendar.OnMonthCellLoaded += onMonthCellLoaded;
            calendar.MonthChanged += onMonthChanged;
            calendar.OnViewModeChanged += onViewModeChanged;
            calendar.OnCalendarTapped += CalendarOnOnCalendarTapped;

            // The view model gets onCheckboxChecked as its callback, so weekday checkbox changes
            // reach this page's dictionaries.
            BindingContext = new CalendarViewModel(group, onCheckboxChecked);
        }

        /// <summary>
        /// Starts the iOS repaint timer, then on a real session requests the group's schedules and
        /// keeps a loading dialog up until replies stop. A demo session only styles the cells.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);

            if (Device.OS == TargetPlatform.iOS)
            {
                // set a timer to refresh GUI regularly
                m_refreshTimer = new System.Threading.Timer(StartRefreshTimer, null, 0, 3000);
            }

            if (SessionService.GetInstance().Type != SessionType.Demo)
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading(LocalizedStrings.CalendarPage_MessageRetrievingData);
                // The handler is attached before the request is sent, so no reply is missed. It is
                // detached in OnDisappearing.
                BluetoothService.GetInstance().DateTimingGroupFoundEvent += onScheduleReceived;

                // Waits 3 seconds before asking the group for its work times.
                await Task.Delay(3000);

                BluetoothService.GetInstance().GetWorkTime(currentGroup);

                // Waits until a full 4-second window passes with no reply. For example, with
                // replies 1 s and 5 s after the request, the first window ends at 4 s with loading
                // true, the second at 8 s with loading true, and the third at 12 s with loading
                // false, so the loop exits.
                do
                {
                    // Reset loading variable
                    loading = false;
                    await Task.Delay(4000);
                } while (loading);

                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            else
            {
                // A demo session has no device data; only the current styling is applied.
                styleCalendarCells();
            }
        }

        /// <summary>
        /// Detaches the schedule handler so replies no longer reach a page that is off screen, and
        /// stops the iOS timer.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (SessionService.GetInstance().Type != SessionType.Demo)
            {
                BluetoothService.GetInstance().DateTimingGroupFoundEvent -= onScheduleReceived;
            }

            if (m_refreshTimer != null)
            {
                m_refreshTimer.Dispose();
                m_refreshTimer = null;
            }
        }

        // This method is called by the timer delegate.
        public void StartRefreshTimer(object state)
        {
            // set the colours of calendar items again here
            styleCalendarCells();
            // Reapplies the outline of the selected date, which styleCalendarCells skips when that
            // date has a programmed or new schedule.
            RefreshBorder();
        }

        /// <summary>
        /// Stores one timing received from the group. A calendar month of 0 means a week schedule
        /// whose date field holds the weekday flag combination; otherwise the month and date give a
        /// calendar date. Keys already present are ignored, so the first reply for a key wins.
        /// </summary>
        private void onScheduleReceived(object sender, DateTimingGroupEventArgs e)
        {
            // A Schedule is received, do not reload
            loading = true;

            // Returns after loading is already set, so even an empty reply keeps the wait loop in
            // OnAppearing running.
            if (e.DateTiming.getDate_calendar_date() == 0)
            {
                // Empty schedule ignored
                return;
            }

            // Times arrive as "H:M"-style strings. Each one is split on ':' into hours and minutes
            // below, and seconds are always 0.
            var begin1 = e.DateTiming.getDate_timing_one_start();
            var end1 = e.DateTiming.getDate_timing_one_end();
            var begin2 = e.DateTiming.getDate_timing_two_start();
            var end2 = e.DateTiming.getDate_timing_two_end();

            // A month of 0 means the entry is a week schedule, not a date schedule.
            if (e.DateTiming.getDate_calendar_month() == 0)
            {
                if (!programmedWeekSchedules.ContainsKey(e.DateTiming.getDate_calendar_date()))
                {
                    // Refresh day week label
                    (BindingContext as CalendarViewModel).RefreshCheckboxesLabel((DAYINTVALUE) e.DateTiming.getDate_calendar_date());

                    // Week entries do not trigger a restyle here. Their weekday labels are
                    // refreshed through the view model call above.
                    programmedWeekSchedules.Add(e.DateTiming.getDate_calendar_date(), new TimeSpan[]
                    {
                        new TimeSpan(Convert.ToInt32(begin1.Split(':')[0]), Convert.ToInt32(begin1.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(end1.Split(':')[0]), Convert.ToInt32(end1.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(begin2.Split(':')[0]), Convert.ToInt32(begin2.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(end2.Split(':')[0]), Convert.ToInt32(end2.Split(':')[1]), 0)
                    });
                }
            }
            else
            {
                // Set to next year if necessary
                DateTime date = Utils.GetNextDate(e.DateTiming.getDate_calendar_month(), e.DateTiming.getDate_calendar_date());

                if (!programmedSchedules.ContainsKey(date.Date))
                {
                    // Only date entries restyle the calendar, so each newly received date turns
                    // blue as it arrives.
                    programmedSchedules.Add(date.Date, new TimeSpan[]
                    {
                        new TimeSpan(Convert.ToInt32(begin1.Split(':')[0]), Convert.ToInt32(begin1.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(end1.Split(':')[0]), Convert.ToInt32(end1.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(begin2.Split(':')[0]), Convert.ToInt32(begin2.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(end2.Split(':')[0]), Convert.ToInt32(end2.Split(':')[1]), 0)
                    });

                    styleCalendarCells();
                }
            }
        }

        /// <summary>
        /// Called by the view model when a weekday checkbox changes. Checking a day adds its flag
        /// to currentWeekSelected and blanks the rows, so the next time entry creates a schedule
        /// for the checked set. Unchecking removes the day from the first week schedule that
        /// contains it, looking in programmed first and then in new, and keeps the remaining days
        /// with the same times.
        /// </summary>
        private void onCheckboxChecked(DayOfWeek day, bool value)
        {
            bool dayScheduleExist = false;

            // Changes that arrive while received schedules are still being loaded are ignored.
            if (loading)
            {
                return;
            }

            ClearShapes();
            styleCalendarCells();

            var dayofweek = DAYINTVALUE.NONE;
            ShapeView shape = null;

            // Maps the platform DayOfWeek to the DAYINTVALUE flag and to the outline shape of that
            // weekday.
            switch (day)
            {
                case DayOfWeek.Monday:
                    dayofweek = DAYINTVALUE.MONDAY;
                    shape = svMonday;
                    break;
                case DayOfWeek.Tuesday:
                    dayofweek = DAYINTVALUE.TUESDAY;
                    shape = svTuesday;
                    break;
                case DayOfWeek.Wednesday:
                    dayofweek = DAYINTVALUE.WEDNESDAY;
                    shape = svWednesday;
                    break;
                case DayOfWeek.Thursday:
                    dayofweek = DAYINTVALUE.THURSDAY;
                    shape = svThursday;
                    break;
                case DayOfWeek.Friday:
                    dayofweek = DAYINTVALUE.FRIDAY;
                    shape = svFriday;
                    break;
                case DayOfWeek.Saturday:
                    dayofweek = DAYINTVALUE.SATURDAY;
                    shape = svSaturday;
                    break;
                case DayOfWeek.Sunday:
                    dayofweek = DAYINTVALUE.SUNDAY;
                    shape = svSunday;
                    break;
            }

            if (value)
            {
                shape.BorderColor = SwitchColor.BackgroundBlue;
                // Example: checking Monday and then Tuesday leaves currentWeekSelected at the sum
                // of their two flag values, which onItemTapped later uses as the new week key.
                currentWeekSelected += (int) dayofweek;

                Schedules[0].Begin = "--:--";
                Schedules[0].End = "--:--";
                Schedules[1].Begin = "--:--";
                Schedules[1].End = "--:--";
            }
            else
            {
                shape.BorderColor = Color.Transparent;

                TimeSpan[] timeSpan = null;

                int keyToRemove = 0;

                // Finds the first programmed week schedule whose flag combination contains the
                // unchecked day.
                foreach (var keyValuePair in programmedWeekSchedules)
                {
                    if (((DAYINTVALUE) keyValuePair.Key).HasFlag(dayofweek))
                    {
                        keyToRemove = keyValuePair.Key;
                        timeSpan = keyValuePair.Value;
                        break;
                    }
                }

                if (keyToRemove != 0)
                {
                    programmedWeekSchedules.Remove(keyToRemove);
                    // Removing a programmed entry counts as a change, so validation will send
                    // data.
                    isUpdateNeeded = true;

                    // Clear day text color
                    setDayTextColor(dayofweek, SwitchColor.TextBlack);

                    // Do not remove excluded days
                    keyToRemove = keyToRemove - (int) dayofweek;

                    if (keyToRemove != 0 && !programmedWeekSchedules.ContainsKey(keyToRemove))
                    {
                        programmedWeekSchedules.Add(keyToRemove, timeSpan);
                    }
                }
                else
                {
                    // The day was not in any programmed schedule, so the same split is tried on
                    // the unsent week schedules. Unlike the programmed case, isUpdateNeeded is not
                    // set here.
                    foreach (var keyValuePair in newWeekSchedules)
                    {
                        if (((DAYINTVALUE) keyValuePair.Key).HasFlag(dayofweek))
                        {
                            keyToRemove = keyValuePair.Key;
                            timeSpan = keyValuePair.Value;
                            break;
                        }
                    }

                    if (keyToRemove != 0)
                    {
                        newWeekSchedules.Remove(keyToRemove);

                        // Clear day text color
                        setDayTextColor(dayofweek, SwitchColor.TextBlack);

                        // Do not remove excluded days
                        keyToRemove = keyToRemove - (int) dayofweek;

                        if (keyToRemove != 0 && !newWeekSchedules.ContainsKey(keyToRemove))
                        {
                            newWeekSchedules.Add(keyToRemove, timeSpan);
                        }
                    }
                    else
                    {
                        // Set when neither dictionary holds a schedule for the day. Only then is
                        // the day's flag taken back out of currentWeekSelected.
                        dayScheduleExist = true;
                    }
                }

                if (dayScheduleExist && currentWeekSelected > 0)
                {
                    currentWeekSelected -= (int) dayofweek;
                }
                else
                {
                    currentWeekSelected = currentWeekSelected;
                }

                // Unchecking leaves both date and single-day selection modes.
                currentSelectedDay = DAYINTVALUE.NONE;
                currentProgrammedDateSelected = null;

                styleCalendarCells();
            }
        }

        /// <summary>
        /// Removes the outline from all seven weekday shapes. Callers run it before outlining a new
        /// selection.
        /// </summary>
        public void ClearShapes()
        {
            svMonday.BorderColor = Color.Transparent;
            svTuesday.BorderColor = Color.Transparent;
            svWednesday.BorderColor = Color.Transparent;
            svThursday.BorderColor = Color.Transparent;
            svFriday.BorderColor = Color.Transparent;
            svSaturday.BorderColor = Color.Transparent;
            svSunday.BorderColor = Color.Transparent;
        }

        /// <summary>
        /// Binds the list to Schedules and creates the two rows, showing "1" and "2" in the
        /// localized label, with both pairs empty.
        /// </summary>
        private void initSchedules()
        {
            lvSchedules.ItemsSource = Schedules;
            Schedules.Add(new ScheduleItem(string.Format(LocalizedStrings.CalendarPage_lblSchedule, "1"), "--:--", "--:--"));
            Schedules.Add(new ScheduleItem(string.Format(LocalizedStrings.CalendarPage_lblSchedule, "2"), "--:--", "--:--"));
        }

        /// <summary>
        /// Demo sessions report success without sending anything. Otherwise, when there is
        /// something to send, the unsent entries are merged into the programmed dictionaries and
        /// the full set goes to the group in one blocking call. The page navigates back whether the
        /// call succeeds or fails.
        /// </summary>
        private void btnValidate_Clicked(object sender, EventArgs e)
        {
            if (SessionService.GetInstance().Type == SessionType.Demo)
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                NavigationService.GetInstance().NavigateBack();
                return;
            }

            // Nothing new and nothing changed: a warning toast is shown, and the user stays on the
            // page.
            if (!isUpdateNeeded && newSchedules.Count <= 0 && newWeekSchedules.Count <= 0)
            {
                Acr.UserDialogs.UserDialogs.Instance.Toast(LocalizedStrings.CalendarPage_SchedulesWarning);
                return;
            }

            Acr.UserDialogs.UserDialogs.Instance.ShowLoading();

            // Dictionary.Add throws if a key is already present. addDateSchedule and
            // addWeekSchedule place a key in a new dictionary only when the programmed one lacks
            // it.
            foreach (var keyValuePair in newSchedules)
            {
                programmedSchedules.Add(keyValuePair.Key, keyValuePair.Value);
            }

            foreach (var keyValuePair in newWeekSchedules)
            {
                programmedWeekSchedules.Add(keyValuePair.Key, keyValuePair.Value);
            }
                
            bool success;

            // When any week schedule exists, both date and week schedules go through the all-modes
            // call; otherwise only the date schedules are sent.
            if (programmedWeekSchedules.Count > 0)
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                success = BluetoothService.GetInstance().SetDeviceWorkTimeAllModes(currentGroup, programmedSchedules, programmedWeekSchedules);
            }
            else
            {
                success = BluetoothService.GetInstance().SetDeviceWorkTimeSpecialDaysMode(currentGroup, programmedSchedules);
            }

            if (success)
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowError(LocalizedStrings.WeekPage_Error, 2000);
            }

            NavigationService.GetInstance().NavigateBack();
        }
        private void onDeviceWorkTimeSuccess(object sender, SetDeviceWorkTimeFinishedEventArgs e)
        {
            BluetoothService.GetInstance().SetDeviceWorkTimeOk -= onDeviceWorkTimeSuccess;

            if (e.IsOk)
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowError(LocalizedStrings.WeekPage_Error, 2000);
            }

            NavigationService.GetInstance().NavigateBack();
        }

        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            NavigationService.GetInstance().NavigateBack();
        }

        /// <summary>
        /// Clears the schedule row whose delete icon was tapped, then writes the remaining rows
        /// back. The image's tap recognizer carries the row as CommandParameter. Both rows empty
        /// removes the entry, only row 1 empty keeps row 2 with the first pair zeroed, and only row
        /// 2 empty keeps row 1 with the second pair zeroed. When both rows still hold times, the
        /// entry is left as it was.
        /// </summary>
        private void btnDelete_Tapped(object sender, EventArgs e)
        {
            var scheduleItem = ((sender as Image)?.GestureRecognizers.First() as TapGestureRecognizer)?.CommandParameter;
            (scheduleItem as ScheduleItem)?.clearDates();

            // Date mode: the selected date is matched by month and day in both the programmed and
            // the new dictionary.
            if (currentProgrammedDateSelected.HasValue)
            {
                var programmedSchedulesEntry =
                    programmedSchedules.FirstOrDefault(
                        v => v.Key.Month == currentProgrammedDateSelected.Value.Month &&
                             v.Key.Day == currentProgrammedDateSelected.Value.Day);

                var newSchedulesEntry =
                    newSchedules.FirstOrDefault(
                        v => v.Key.Month == currentProgrammedDateSelected.Value.Month &&
                             v.Key.Day == currentProgrammedDateSelected.Value.Day);

                // FirstOrDefault returns a default pair with a null Value when no entry matches,
                // so a null Value means the date has no schedule in that dictionary.
                if (programmedSchedulesEntry.Value != null)
                {
                    TimeSpan[] timeSpan = null;

                    if (Schedules[0].Begin == "--:--" && Schedules[1].Begin == "--:--")
                    {
                        programmedSchedules.Remove(programmedSchedulesEntry.Key);
                        currentProgrammedDateSelected = null;
                    }
                    else if (Schedules[0].Begin == "--:--")
                    {
                        // Example: with row 1 cleared and row 2 at 14:00–18:00, the stored array
                        // becomes [00:00, 00:00, 14:00, 18:00].
                        timeSpan = new[]
                        {
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].Begin.Split(':')[0]), Convert.ToInt32(Schedules[1].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].End.Split(':')[0]), Convert.ToInt32(Schedules[1].End.Split(':')[1]), 0)
                        };

                        programmedSchedules[programmedSchedulesEntry.Key] = timeSpan;
                    }
                    else if (Schedules[1].Begin == "--:--")
                    {
                        timeSpan = new[]
                        {
                            new TimeSpan(Convert.ToInt32(Schedules[0].Begin.Split(':')[0]), Convert.ToInt32(Schedules[0].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[0].End.Split(':')[0]), Convert.ToInt32(Schedules[0].End.Split(':')[1]), 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0)
                        };

                        programmedSchedules[programmedSchedulesEntry.Key] = timeSpan;
                    }

                    styleCalendarCells();
                    // Editing a date already on the devices marks the data for sending.
                    isUpdateNeeded = true;
                }
                
                if (newSchedulesEntry.Value != null)
                {
                    TimeSpan[] timeSpan = null;

                    if (Schedules[0].Begin == "--:--" && Schedules[1].Begin == "--:--")
                    {
                        newSchedules.Remove(newSchedulesEntry.Key);
                        currentProgrammedDateSelected = null;
                    }
                    else if (Schedules[0].Begin == "--:--")
                    {
                        timeSpan = new[]
                        {
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].Begin.Split(':')[0]), Convert.ToInt32(Schedules[1].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].End.Split(':')[0]), Convert.ToInt32(Schedules[1].End.Split(':')[1]), 0)
                        };

                        newSchedules[newSchedulesEntry.Key] = timeSpan;
                    }
                    else if (Schedules[1].Begin == "--:--")
                    {
                        timeSpan = new[]
                        {
                            new TimeSpan(Convert.ToInt32(Schedules[0].Begin.Split(':')[0]), Convert.ToInt32(Schedules[0].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[0].End.Split(':')[0]), Convert.ToInt32(Schedules[0].End.Split(':')[1]), 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0)
                        };

                        newSchedules[newSchedulesEntry.Key] = timeSpan;
                    }

                    styleCalendarCells();
                }
            }

            // Week mode needs both a week key and a selected weekday. An exact key match is edited
            // first; failing that, the first schedule whose flags contain the selected day is
            // edited. The same is then done on the unsent week schedules.
            if (currentWeekSelected > 0 && currentSelectedDay != DAYINTVALUE.NONE)
            {
                TimeSpan[] timeSpan = null;

                if (programmedWeekSchedules.ContainsKey(currentWeekSelected))
                {
                    // The key is known to exist from the check above, so First finds it.
                    var programmedSchedulesEntry = programmedWeekSchedules.First(v => v.Key == currentWeekSelected);

                    if (Schedules[0].Begin == "--:--" && Schedules[1].Begin == "--:--")
                    {
                        programmedWeekSchedules.Remove(currentWeekSelected);

                        // Clear day text color
                        setDayTextColor((DAYINTVALUE) currentWeekSelected, SwitchColor.TextBlack);
                    }
                    else if (Schedules[0].Begin == "--:--")
                    {
                        timeSpan = new[]
                        {
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].Begin.Split(':')[0]), Convert.ToInt32(Schedules[1].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].End.Split(':')[0]), Convert.ToInt32(Schedules[1].End.Split(':')[1]), 0)
                        };

                        programmedWeekSchedules[programmedSchedulesEntry.Key] = timeSpan;
                    }
                    else if (Schedules[1].Begin == "--:--")
                    {
                        timeSpan = new[]
                        {
                            new TimeSpan(Convert.ToInt32(Schedules[0].Begin.Split(':')[0]), Convert.ToInt32(Schedules[0].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[0].End.Split(':')[0]), Convert.ToInt32(Schedules[0].End.Split(':')[1]), 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0)
                        };

                        programmedWeekSchedules[programmedSchedulesEntry.Key] = timeSpan;
                    }

                    isUpdateNeeded = true;
                    styleCalendarCells();
                }
                else
                {

                    int keyToRemove = 0;

                    foreach (var keyValuePair in programmedWeekSchedules)
                    {
                        // Fallback when currentWeekSelected is not itself a key: the schedule is
                        // found through the single selected day's flag.
                        if (((DAYINTVALUE)keyValuePair.Key).HasFlag(currentSelectedDay))
                        {
                            keyToRemove = keyValuePair.Key;
                            timeSpan = keyValuePair.Value;
                            break;
                        }
                    }

                    if (keyToRemove != 0)
                    {
                        if (Schedules[0].Begin == "--:--" && Schedules[1].Begin == "--:--")
                        {
                            programmedWeekSchedules.Remove(keyToRemove);

                            // Clear day text color
                            setDayTextColor((DAYINTVALUE)currentWeekSelected, SwitchColor.TextBlack);
                        }
                        else if (Schedules[0].Begin == "--:--")
                        {
                            timeSpan = new[]
                            {
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].Begin.Split(':')[0]), Convert.ToInt32(Schedules[1].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].End.Split(':')[0]), Convert.ToInt32(Schedules[1].End.Split(':')[1]), 0)
                        };

                            programmedWeekSchedules[keyToRemove] = timeSpan;
                        }
                        else if (Schedules[1].Begin == "--:--")
                        {
                            timeSpan = new[]
                            {
                            new TimeSpan(Convert.ToInt32(Schedules[0].Begin.Split(':')[0]), Convert.ToInt32(Schedules[0].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[0].End.Split(':')[0]), Convert.ToInt32(Schedules[0].End.Split(':')[1]), 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0)
                        };

                            programmedWeekSchedules[keyToRemove] = timeSpan;
                        }

                        isUpdateNeeded = true;
                        styleCalendarCells();
                    }
                }

                // The unsent week schedules get the same treatment, after the programmed ones.
                if (newWeekSchedules.ContainsKey(currentWeekSelected))
                {
                    var newSchedulesEntry = newWeekSchedules.First(v => v.Key == currentWeekSelected);

                    if (Schedules[0].Begin == "--:--" && Schedules[1].Begin == "--:--")
                    {
                        newWeekSchedules.Remove(currentWeekSelected);

                        // Clear day text color
                        setDayTextColor((DAYINTVALUE) currentWeekSelected, SwitchColor.TextBlack);
                    }
                    else if (Schedules[0].Begin == "--:--")
                    {
                        timeSpan = new[]
                        {
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].Begin.Split(':')[0]), Convert.ToInt32(Schedules[1].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].End.Split(':')[0]), Convert.ToInt32(Schedules[1].End.Split(':')[1]), 0)
                        };

                        newWeekSchedules[newSchedulesEntry.Key] = timeSpan;
                    }
                    else if (Schedules[1].Begin == "--:--")
                    {
                        timeSpan = new[]
                        {
                            new TimeSpan(Convert.ToInt32(Schedules[0].Begin.Split(':')[0]), Convert.ToInt32(Schedules[0].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[0].End.Split(':')[0]), Convert.ToInt32(Schedules[0].End.Split(':')[1]), 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0)
                        };

                        newWeekSchedules[newSchedulesEntry.Key] = timeSpan;
                    }

                    isUpdateNeeded = true;
                    styleCalendarCells();
                }
                else
                {

                    int keyToRemove = 0;

                    foreach (var keyValuePair in newWeekSchedules)
                    {
                        if (((DAYINTVALUE)keyValuePair.Key).HasFlag(currentSelectedDay))
                        {
                            keyToRemove = keyValuePair.Key;
                            timeSpan = keyValuePair.Value;
                            break;
                        }
                    }

                    if (keyToRemove != 0)
                    {
                        if (Schedules[0].Begin == "--:--" && Schedules[1].Begin == "--:--")
                        {
                            newWeekSchedules.Remove(keyToRemove);

                            // Clear day text color
                            setDayTextColor((DAYINTVALUE)currentWeekSelected, SwitchColor.TextBlack);
                        }
                        else if (Schedules[0].Begin == "--:--")
                        {
                            timeSpan = new[]
                            {
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].Begin.Split(':')[0]), Convert.ToInt32(Schedules[1].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[1].End.Split(':')[0]), Convert.ToInt32(Schedules[1].End.Split(':')[1]), 0)
                        };

                            newWeekSchedules[keyToRemove] = timeSpan;
                        }
                        else if (Schedules[1].Begin == "--:--")
                        {
                            timeSpan = new[]
                            {
                            new TimeSpan(Convert.ToInt32(Schedules[0].Begin.Split(':')[0]), Convert.ToInt32(Schedules[0].Begin.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(Schedules[0].End.Split(':')[0]), Convert.ToInt32(Schedules[0].End.Split(':')[1]), 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(0, 0, 0)
                        };

                            newWeekSchedules[keyToRemove] = timeSpan;
                        }

                        isUpdateNeeded = true;
                        styleCalendarCells();
                    }
                }

                // Clears the week key so later edits do not write to the same schedule again.
                currentWeekSelected = 0;
                styleCalendarCells();
            }
        }

        private void btnAdded_Tapped(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.Toast("coming soon!");
        }


        /// <summary>
        /// Builds the view for each calendar cell: a StackLayout whose first child is a circular
        /// ShapeView with a Label showing the day number. styleCalendarCells, RefreshBorder and
        /// refreshCalendarTextColors all reach the circle and label through this exact structure.
        /// </summary>
        private void onMonthCellLoaded(object sender, MonthCell args)
        {
            args.BorderColor = SwitchColor.BackgroundWhite;

            var container = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var shape = new ShapeView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ShapeType = ShapeType.Circle,
                Color = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderWidth = 1,
                Margin = new Thickness(1, 1, 1, 1),
                Content = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = args.Date.Day.ToString(),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                }
            };

            container.Children.Add(shape);

            // Days from adjacent months shown in the grid get a transparent day number, so they
            // look blank.
            if (currentMonth.Month != args.Date.Month)
            {
                ((shape.Content as Label)).TextColor = Color.Transparent;
            }

            // Device.OnPlatform takes the iOS action as its first argument, so this outline of a
            // selected date is applied only on iOS.
            Device.OnPlatform(() =>
            {
                if (calendar.SelectedDates.Exists(item => item.Date == args.Date.Date && args.Date.Month == currentMonth.Month))
                {
                    shape.Color = Color.Transparent;
                    shape.BorderColor = SwitchColor.BackgroundBlue;
                }
            });

            // Text colors are refreshed after the cell is stored and given its view, because the
            // refresh runs later on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                refreshCalendarTextColors();
            });

            // Stores or replaces the cell for this date, so styling always uses the latest view.
            cells[args.Date.Date] = args;
            args.View = container;
        }

        /// <summary>
        /// Reacts only when the month number changes. It then records the new month and restyles,
        /// which also regrays days of earlier months.
        /// </summary>
        private void onMonthChanged(object sender, MonthChangedEventArgs args)
        {
            if (args.args.CurrentValue.Date.Month != currentMonth.Month)
            {
                currentMonth = args.args.CurrentValue.Date;
                styleCalendarCells();
            }
        }

        /// <summary>
        /// Repaints on the main thread, since it is also called from the timer thread. For cells
        /// whose month number matches currentMonth, a programmed date gets a blue fill, an unsent
        /// date a green fill, the selected date with no schedule a blue outline, and any other date
        /// is cleared. Then weekdays covered by unsent week schedules get dark green text.
        /// </summary>
        private void styleCalendarCells()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                refreshCalendarTextColors();

                foreach (var cell in cells.Values)
                {
                    if (cell.Date.Month == currentMonth.Month)
                    {
                        var programmedSchedulesEntry = programmedSchedules.FirstOrDefault(v => v.Key.Month == cell.Date.Month && v.Key.Day == cell.Date.Day);
                        var newSchedulesEntry = newSchedules.FirstOrDefault(v => v.Key.Month == cell.Date.Month && v.Key.Day == cell.Date.Day);

                        if (programmedSchedulesEntry.Value != null)
                        {
                            ((cell.View as StackLayout).Children.First() as ShapeView).Color = SwitchColor.BackgroundBlue;
                            ((cell.View as StackLayout).Children.First() as ShapeView).BorderColor = SwitchColor.BackgroundBlue;
                        }
                        else if (newSchedulesEntry.Value != null)
                        {
                            ((cell.View as StackLayout).Children.First() as ShapeView).Color = SwitchColor.BackgroundGreen;
                            ((cell.View as StackLayout).Children.First() as ShapeView).BorderColor = SwitchColor.BackgroundGreen;
                        }
                        else
                        {
                            // The selected date is outlined only when it has no schedule; dates
                            // with a schedule are already filled.
                            if (currentProgrammedDateSelected.HasValue)
                            {
                                if (cell.Date.Month == currentProgrammedDateSelected.Value.Month)
                                {
                                    if (cell.Date.Day == currentProgrammedDateSelected.Value.Day)
                                    {
                                        ((cell.View as StackLayout).Children.First() as ShapeView).BorderColor = Color.Transparent;
                                        ((cell.View as StackLayout).Children.First() as ShapeView).BorderColor = SwitchColor.BackgroundBlue;
                                        continue;
                                    }
                                }
                            }

                            ((cell.View as StackLayout).Children.First() as ShapeView).Color = Color.Transparent;
                            ((cell.View as StackLayout).Children.First() as ShapeView).BorderColor = Color.Transparent;
                        }
                    }
                }

                // Only unsent week schedules are colored here. Labels cleared elsewhere are reset
                // to black through setDayTextColor.
                foreach (var keyValuePair in newWeekSchedules)
                {
                    setDayTextColor((DAYINTVALUE) keyValuePair.Key, SwitchColor.TextDarkGreen);
                }
            });
        }

        /// <summary>
        /// Called from the iOS timer. It re-outlines the selected date on the main thread, looking
        /// up its cell by the date stored when the cell was tapped.
        /// </summary>
        private void RefreshBorder()
        {
            if (currentProgrammedDateSelected.HasValue)
            {
                DateTime selectedDate = currentProgrammedDateSelected.Value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((cells[selectedDate].View as StackLayout).Children.First() as ShapeView).BorderColor = SwitchColor.BackgroundBlue;
                });
            }
        }

        /// <summary>
        /// Colors the label of every single weekday contained in dayvalue. The loop recurses once
        /// for each day flag in a combination, and the switch then sets the color only when
        /// dayvalue is one day. Example: for Monday+Wednesday, the recursive calls set MondayColor
        /// and WednesdayColor, and the switch on the combined value matches no case.
        /// </summary>
        private void setDayTextColor(DAYINTVALUE dayvalue, Color color)
        {
            // A week schedule may cover several days: color each of them
            foreach (DAYINTVALUE day in Enum.GetValues(typeof(DAYINTVALUE)))
                if (day != dayvalue && day != DAYINTVALUE.NONE && dayvalue.HasFlag(day))
                    setDayTextColor(day, color);

            switch (dayvalue)
            {
                case DAYINTVALUE.MONDAY:
                    (BindingContext as CalendarViewModel).MondayColor = color;
                    break;
                case DAYINTVALUE.TUESDAY:
                    (BindingContext as CalendarViewModel).TuesdayColor = color;
                    break;
                case DAYINTVALUE.WEDNESDAY:
                    (BindingContext as CalendarViewModel).WednesdayColor = color;
                    break;
                case DAYINTVALUE.THURSDAY:
                    (BindingContext as CalendarViewModel).ThursdayColor = color;
                    break;
                case DAYINTVALUE.FRIDAY:
                    (BindingContext as CalendarViewModel).FridayColor = color;
                    break;
                case DAYINTVALUE.SATURDAY:
                    (BindingContext as CalendarViewModel).SaturdayColor = color;
                    break;
                case DAYINTVALUE.SUNDAY:
                    (BindingContext as CalendarViewModel).SundayColor = color;
                    break;
            }
        }

        /// <summary>
        /// Any switch away from month view is immediately reverted, so the page always shows month
        /// cells.
        /// </summary>
        private void onViewModeChanged(object sender, ViewModeChangedEventArgs args)
        {
            args.Calendar.ViewMode = ViewMode.MonthView;
        }

        /// <summary>
        /// Grays the day number of past days and of cells from months before the current one in the
        /// same or an earlier year; every other cell gets black text. Example: viewing March, a 28
        /// February cell of the same year is gray. Today's own cell stays black because Today is
        /// not later than itself.
        /// </summary>
        private void refreshCalendarTextColors()
        {
            foreach (var keyValuePair in cells)
            {
                if (currentMonth.Month > keyValuePair.Key.Month && currentMonth.Year >= keyValuePair.Key.Year)
                {
                    ((((keyValuePair.Value.View as StackLayout).Children.First() as ShapeView).Content as Label)).TextColor = SwitchColor.TextLightGray;
                }
                else
                {
                    if (DateTime.Today > keyValuePair.Value.Date)
                    {
                        ((((keyValuePair.Value.View as StackLayout).Children.First() as ShapeView).Content as Label)).TextColor = SwitchColor.TextLightGray;
                    }
                    else
                    {
                        ((((keyValuePair.Value.View as StackLayout).Children.First() as ShapeView).Content as Label)).TextColor = SwitchColor.TextBlack;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a start-time picker and then an end-time picker for the tapped row, and stores the
        /// resulting four-span schedule for the selected date, for the week key, or for both. The
        /// tapped ShapeView's tap recognizer carries the row as CommandParameter.
        /// </summary>
        private void onItemTapped(object sender, EventArgs e)
        {
            ScheduleItem itemTapped = (((sender as ShapeView)?.GestureRecognizers.First() as TapGestureRecognizer)?.CommandParameter) as ScheduleItem;

            var config = new Acr.UserDialogs.TimePromptConfig
            {
                IsCancellable = false,
                Title = LocalizedStrings.CalendarPage_MessageStartDate,
                SelectedTime = itemTapped?.Begin == "--:--"
                    ? DateTime.Now.TimeOfDay
                    : new TimeSpan(itemTapped.getBeginHour(), itemTapped.getBeginMinutes(), 0)
            };

            // A custom Android picker style is applied only when the app defines one.
            if (App.AndroidTimePickerStyleId.HasValue)
            {
                config.AndroidStyleId = App.AndroidTimePickerStyleId.Value;
            }

            config.OnAction = result =>
            {
                if (result.Ok)
                {
                    // Stored as two-digit "hh:mm", the format that the Split(':') parsing below
                    // expects.
                    itemTapped.Begin = result.Value.ToString(@"hh\:mm");

                    var config1 = new Acr.UserDialogs.TimePromptConfig
                    {
                        Title = LocalizedStrings.CalendarPage_MessageEndDate,
                        IsCancellable = false,
                        SelectedTime = itemTapped.End == "--:--" ? DateTime.Now.TimeOfDay.Add(new TimeSpan(1,0,0)) : new TimeSpan(itemTapped.getEndHour(), itemTapped.getEndMinutes(), 0)
                    };

                    if (App.AndroidTimePickerStyleId.HasValue)
                    {
                        config1.AndroidStyleId = App.AndroidTimePickerStyleId.Value;
                    }

                    config1.OnAction = resultEnd =>
                        {
                            if (resultEnd.Ok)
                            {
                                itemTapped.End = resultEnd.Value.ToString(@"hh\:mm");

                                TimeSpan[] timeSpan;

                                // Builds the array from both rows: if row 1 is empty, only row 2
                                // is used; if row 2 is complete, both are used; otherwise only row
                                // 1 is. Example: row 1 at 08:00–12:00 and row 2 empty gives
                                // [08:00, 12:00, 00:00, 00:00].
                                if (Schedules[0].Begin == "--:--")
                                {
                                    timeSpan = new[]
                                    {
                                        new TimeSpan(0, 0, 0),
                                        new TimeSpan(0, 0, 0),
                                        new TimeSpan(Convert.ToInt32(Schedules[1].Begin.Split(':')[0]), Convert.ToInt32(Schedules[1].Begin.Split(':')[1]), 0),
                                        new TimeSpan(Convert.ToInt32(Schedules[1].End.Split(':')[0]), Convert.ToInt32(Schedules[1].End.Split(':')[1]), 0)
                                    };
                                }
                                else if (Schedules[1].Begin != "--:--" && Schedules[1].End != "--:--")
                                {
                                    timeSpan = new[]
                                        {
                                            new TimeSpan(Convert.ToInt32(Schedules[0].Begin.Split(':')[0]),
                                                Convert.ToInt32(Schedules[0].Begin.Split(':')[1]), 0),
                                            new TimeSpan(Convert.ToInt32(Schedules[0].End.Split(':')[0]),
                                                Convert.ToInt32(Schedules[0].End.Split(':')[1]), 0),
                                            new TimeSpan(Convert.ToInt32(Schedules[1].Begin.Split(':')[0]),
                                                Convert.ToInt32(Schedules[1].Begin.Split(':')[1]), 0),
                                            new TimeSpan(Convert.ToInt32(Schedules[1].End.Split(':')[0]),
                                                Convert.ToInt32(Schedules[1].End.Split(':')[1]), 0)
                                        };
                                }
                                else
                                {
                                    timeSpan = new[]
                                    {
                                        new TimeSpan(Convert.ToInt32(Schedules[0].Begin.Split(':')[0]), Convert.ToInt32(Schedules[0].Begin.Split(':')[1]), 0),
                                        new TimeSpan(Convert.ToInt32(Schedules[0].End.Split(':')[0]), Convert.ToInt32(Schedules[0].End.Split(':')[1]), 0),
                                        new TimeSpan(0, 0, 0),
                                        new TimeSpan(0, 0, 0)
                                    };
                                }

                                // Calendar Schedule
                                if (currentProgrammedDateSelected.HasValue)
                                {
                                    // The date selection stays set afterwards, so later edits keep
                                    // going to the same date.
                                    addDateSchedule(currentProgrammedDateSelected.Value, timeSpan);
                                }

                                // Week schedule
                                if (currentWeekSelected != 0)
                                {
                                    // The week key is the flag combination from the checkboxes or
                                    // from the tapped weekday's existing schedule, so the times
                                    // apply to every day in it.
                                    addWeekSchedule(currentWeekSelected, timeSpan);
                                }

                                styleCalendarCells();
                                ClearShapes();
                                // The week selection is reset after saving, so the next weekday
                                // tap starts fresh.
                                currentSelectedDay = DAYINTVALUE.NONE;
                                currentWeekSelected = 0;
                            }
                        };

                    Acr.UserDialogs.UserDialogs.Instance.TimePrompt(config1);
                }
            };
            Acr.UserDialogs.UserDialogs.Instance.TimePrompt(config);
        }

        /// <summary>
        /// Keeps the programmed and new dictionaries disjoint. A date already on the devices is
        /// overwritten in place and marks the data for sending; otherwise the date is added to, or
        /// replaced in, the unsent dictionary.
        /// </summary>
        private void addDateSchedule(DateTime dateTime, TimeSpan[] timeSpan)
        {
            if (!programmedSchedules.ContainsKey(dateTime))
            {
                if (newSchedules.ContainsKey(dateTime))
                {
                    newSchedules[dateTime] = timeSpan;
                }
                else
                {
                    newSchedules.Add(dateTime, timeSpan);
                }
            }
            else
            {
                programmedSchedules[dateTime] = timeSpan;
                isUpdateNeeded = true;
            }
        }

        /// <summary>
        /// Selects the tapped date for editing, switches out of week mode, and loads the date's
        /// schedule into the two rows, checking programmed first and then new. A date with no
        /// schedule gets a blue outline and empty rows.
        /// </summary>
        private void CalendarOnOnCalendarTapped(object sender, CalendarTappedEventArgs args)
        {
            ClearShapes();

            // Date already programmed on the devices
            var programmedSchedulesEntry = programmedSchedules.FirstOrDefault(v => v.Key.Month == args.datetime.Date.Month && v.Key.Day == args.datetime.Date.Day);

            // Date not yet sent to the devices but already modified
            var newSchedulesEntry = newSchedules.FirstOrDefault(v => v.Key.Month == args.datetime.Date.Month && v.Key.Day == args.datetime.Date.Day);

            if (programmedSchedulesEntry.Value != null)
            {
                var beginString = programmedSchedules[programmedSchedulesEntry.Key][0].ToString(@"hh\:mm");
                var endString = programmedSchedules[programmedSchedulesEntry.Key][1].ToString(@"hh\:mm");

                // 00:00 in either position is the empty marker, so a pair with either time at
                // 00:00 is shown as "--:--".
                if (beginString != "00:00" && endString != "00:00")
                {
                    Schedules[0].Begin = beginString;
                    Schedules[0].End = endString;
                }
                else
                {
                    Schedules[0].Begin = "--:--";
                    Schedules[0].End = "--:--";
                }

                var begin2 = programmedSchedules[programmedSchedulesEntry.Key][2].ToString(@"hh\:mm");
                var end2 = programmedSchedules[programmedSchedulesEntry.Key][3].ToString(@"hh\:mm");

                if (begin2 != "00:00" && end2 != "00:00")
                {
                    Schedules[1].Begin = begin2;
                    Schedules[1].End = end2;
                }
                else
                {
                    Schedules[1].Begin = "--:--";
                    Schedules[1].End = "--:--";
                }
            }
            else if (newSchedulesEntry.Value != null)
            {
                var beginString = newSchedules[newSchedulesEntry.Key][0].ToString(@"hh\:mm");
                var endString = newSchedules[newSchedulesEntry.Key][1].ToString(@"hh\:mm");

                if (beginString != "00:00" && endString != "00:00")
                {
                    Schedules[0].Begin = beginString;
                    Schedules[0].End = endString;
                }
                else
                {
                    Schedules[0].Begin = "--:--";
                    Schedules[0].End = "--:--";
                }

                var begin2 = newSchedules[newSchedulesEntry.Key][2].ToString(@"hh\:mm");
                var end2 = newSchedules[newSchedulesEntry.Key][3].ToString(@"hh\:mm");

                if (begin2 != "00:00" && end2 != "00:00")
                {
                    Schedules[1].Begin = begin2;
                    Schedules[1].End = end2;
                }
                else
                {
                    Schedules[1].Begin = "--:--";
                    Schedules[1].End = "--:--";
                }
            }
            else
            {
                // The outline is drawn on the main thread, using the cell stored for the tapped
                // date.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((cells[args.datetime.Date].View as StackLayout).Children.First() as ShapeView).BorderColor = SwitchColor.BackgroundBlue;
                });

                Schedules[0].Begin = "--:--";
                Schedules[0].End = "--:--";
                Schedules[1].Begin = "--:--";
                Schedules[1].End = "--:--";
            }

            // Only such selection is available
            currentProgrammedDateSelected = args.datetime.Date;

            currentWeekSelected = 0;
            currentSelectedDay = DAYINTVALUE.NONE;

            styleCalendarCells();
        }

        /// <summary>
        /// Each weekday label tap first turns that day's switch on in the view model if it is off,
        /// then loads the day's week schedule through displayHourForWeekDays.
        /// </summary>
        private void onMondayLabelTapped(object sender, EventArgs e)
        {
            if (!(BindingContext as CalendarViewModel).MondaySwitched)
            {
                (BindingContext as CalendarViewModel).MondaySwitched = true;
            }

            displayHourForWeekDays(sender, DAYINTVALUE.MONDAY, svMonday);
        }

        private void onTuesdayLabelTapped(object sender, EventArgs e)
        {
            if (!(BindingContext as CalendarViewModel).TuesdaySwitched)
            {
                (BindingContext as CalendarViewModel).TuesdaySwitched = true;
            }

            displayHourForWeekDays(sender, DAYINTVALUE.TUESDAY, svTuesday);
        }

        private void onWednesdayLabelTapped(object sender, EventArgs e)
        {
            if (!(BindingContext as CalendarViewModel).WednesdaySwitched)
            {
                (BindingContext as CalendarViewModel).WednesdaySwitched = true;
            }

            displayHourForWeekDays(sender, DAYINTVALUE.WEDNESDAY, svWednesday);
        }
        private void onThursdayLabelTapped(object sender, EventArgs e)
        {
            if (!(BindingContext as CalendarViewModel).ThursdaySwitched)
            {
                (BindingContext as CalendarViewModel).ThursdaySwitched = true;
            }

            displayHourForWeekDays(sender, DAYINTVALUE.THURSDAY, svThursday);
        }

        private void onFridayLabelTapped(object sender, EventArgs e)
        {
            if (!(BindingContext as CalendarViewModel).FridaySwitched)
            {
                (BindingContext as CalendarViewModel).FridaySwitched = true;
            }

            displayHourForWeekDays(sender, DAYINTVALUE.FRIDAY, svFriday);
        }

        private void onSaturdayLabelTapped(object sender, EventArgs e)
        {
            if (!(BindingContext as CalendarViewModel).SaturdaySwitched)
            {
                (BindingContext as CalendarViewModel).SaturdaySwitched = true;
            }

            displayHourForWeekDays(sender, DAYINTVALUE.SATURDAY, svSaturday);
        }

        private void onSundayLabelTapped(object sender, EventArgs e)
        {
            if (!(BindingContext as CalendarViewModel).SundaySwitched)
            {
                (BindingContext as CalendarViewModel).SundaySwitched = true;
            }

            displayHourForWeekDays(sender, DAYINTVALUE.SUNDAY, svSunday);
        }

        /// <summary>
        /// Switches to single-weekday mode. Tapping the same day again deselects it and blanks the
        /// rows. Otherwise the first week schedule containing the day is found, programmed first
        /// and then new, its times are shown, and its key becomes currentWeekSelected, so edits
        /// apply to every day that shares it.
        /// </summary>
        private void displayHourForWeekDays(object sender, DAYINTVALUE dayValue, ShapeView shape)
        {
            // Leaving date mode ensures delete and time entry act on week schedules only.
            currentProgrammedDateSelected = null;
            this.ClearShapes();

            if (shape.BorderColor == SwitchColor.BackgroundBlue)
            {
                shape.BorderColor = Color.Transparent;
            }
            else
            {
                shape.BorderColor = SwitchColor.BackgroundBlue;
            }

            if (currentSelectedDay == dayValue)
            {
                currentSelectedDay = DAYINTVALUE.NONE;
                shape.BorderColor = Color.Transparent;

                Schedules[0].Begin = "--:--";
                Schedules[0].End = "--:--";
                Schedules[1].Begin = "--:--";
                Schedules[1].End = "--:--";

                return;
            }

            currentSelectedDay = dayValue;

            TimeSpan[] timeSpan = null;
            // Holds the key of the matching schedule. It is copied into currentWeekSelected when a
            // match is found.
            int keyToRemove = 0;

            foreach (var keyValuePair in programmedWeekSchedules)
            {
                if (((DAYINTVALUE)keyValuePair.Key).HasFlag(dayValue))
                {
                    keyToRemove = keyValuePair.Key;
                    timeSpan = keyValuePair.Value;
                    break;
                }
            }

            if (timeSpan == null)
            {
                foreach (var keyValuePair in newWeekSchedules)
                {
                    if (((DAYINTVALUE)keyValuePair.Key).HasFlag(dayValue))
                    {
                        keyToRemove = keyValuePair.Key;
                        timeSpan = keyValuePair.Value;
                        break;
                    }
                }
            }

            if (timeSpan != null)
            {
                Schedules[0].Begin = timeSpan[0].ToString(@"hh\:mm");
                Schedules[0].End = timeSpan[1].ToString(@"hh\:mm");

                var begin2 = timeSpan[2].ToString(@"hh\:mm");
                var end2 = timeSpan[3].ToString(@"hh\:mm");

                // The second pair is shown only when both of its times are non-zero, since 00:00
                // marks an empty slot.
                if (begin2 != "00:00" && end2 != "00:00")
                {
                    Schedules[1].Begin = begin2;
                    Schedules[1].End = end2;
                }
                else
                {
                    Schedules[1].Begin = "--:--";
                    Schedules[1].End = "--:--";
                }

                // When no schedule contains the day, currentWeekSelected keeps its previous value.
                currentWeekSelected = keyToRemove;
            }
            else
            {
                Schedules[0].Begin = "--:--";
                Schedules[0].End = "--:--";
                Schedules[1].Begin = "--:--";
                Schedules[1].End = "--:--";
            }

            styleCalendarCells();
        }

        /// <summary>
        /// Week counterpart of addDateSchedule. A key already on the devices is overwritten and
        /// marks the data for sending; otherwise the key is added to, or replaced in, the unsent
        /// week dictionary.
        /// </summary>
        private void addWeekSchedule(int days, TimeSpan[] timeSpan)
        {
            if (!programmedWeekSchedules.ContainsKey(days))
            {
                if (newWeekSchedules.ContainsKey(days))
                {
                    newWeekSchedules[days] = timeSpan;
                }
                else
                {
                    newWeekSchedules.Add(days, timeSpan);
                }
            }
            else
            {
                programmedWeekSchedules[days] = timeSpan;
                isUpdateNeeded = true;
            }
        }
    }
}
