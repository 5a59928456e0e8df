/*
 * Shows a month calendar of a group device's special days and shows each day's two time ranges as
 * labels and on two range sliders. Ranges come from the ScheduleInfo's special-day groups
 * (programmedSchedules) or from newSchedules, which are keyed by date but matched by month and day
 * only. A tap on a day resets the sliders and loads that day's ranges, with the RangeChanging
 * handlers detached while the code sets slider values. It then reattaches the handlers and
 * restyles the cells. The page title is the group's name unless groups.xml in local storage maps
 * that name to another value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using PCLStorage;
using SwitchApp.Bluetooth;
using SwitchApp.Class;
using SwitchApp.Localization;
using SwitchApp.Service;
using SwitchApp.Tools;
using SwitchApp.Tools.Style;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFShapeView;
using SwitchApp.Control;

namespace SwitchApp.Page.CommandSwitch
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpecialCalendarPage : ContentPage
    {
        /// <summary>
        /// Month cells keyed by date; styleCalendarCells and UpdateDaysInformations cast each
        /// cell's View to a StackLayout whose first child is a ShapeView.
        /// </summary>
        private Dictionary<DateTime, MonthCell> cells = new Dictionary<DateTime, MonthCell>();
        private Mutex m_mutex = new Mutex();
        /// <summary>
        /// Each date maps to four TimeSpans: start and end of the first range, then start and end
        /// of the second; a pair that is 00:00–00:00 is shown as unset.
        /// </summary>
        private Dictionary<DateTime, TimeSpan[]> programmedSchedules = new Dictionary<DateTime, TimeSpan[]>();
        /// <summary>
        /// Same layout as programmedSchedules, but checked after it, so a day present in both is
        /// shown and coloured as programmed.
        /// </summary>
        private Dictionary<DateTime, TimeSpan[]> newSchedules = new Dictionary<DateTime, TimeSpan[]>();

        private ObservableCollection<Items> customCollection;
        private SwitchApp.Devices.GroupDevice currentGroup;
        private DateTime currentMonth;
        private ScheduleInfo m_scheduleInfo;
        private bool isUpdateNeeded = false;
        /// <summary>
        /// Day last tapped; styleCalendarCells draws a blue outline on it when it has no schedule.
        /// </summary>
        private DateTime? currentProgrammedDateSelected;

        /// <summary>
        /// Last known values of the first slider; ResetTimespan sets them to -8 and 16, the
        /// slider's full span.
        /// </summary>
        private float m_lastRangeSlider1Start = 0;
        private float m_lastRangeSlider1End = 0;

        private float m_lastRangeSlider2Start = 0;
        private float m_lastRangeSlider2End = 0;
        private bool isCommandReturn = false;
        private int timeCount = 0;

        private bool loading = false;

        private CommandType m_commandSend = CommandType.NONE;
        
        public SpecialCalendarPage(SwitchApp.Devices.GroupDevice group, ScheduleInfo scheduleInfo)
        {
            InitializeComponent();
            m_scheduleInfo = scheduleInfo;
            
            // calendar load
            calendar.ViewMode = ViewMode.MonthView;
            currentMonth = DateTime.Today;
            calendar.ShowNavigationButtons = true;
            calendar.BackgroundColor = SwitchColor.BackgroundWhite;
            calendar.ShowInlineEvents = false;
            calendar.NavigateToMonthOnInActiveDatesSelection = true;
            // Last selectable day is 31 December of next year: if today is in year Y, MaxDate is
            // 31 December of Y+1.
            this.calendar.MaxDate = new DateTime(DateTime.Today.Year + 1, 12, 31).Date;
            calendar.NavigationArrowThickness = 1f;
            calendar.ShowHeader = true;
            // Attached here and again in OnAppearing, which removes them first so each handler is
            // attached once.
            calendar.OnMonthCellLoaded += onMonthCellLoaded;
            calendar.MonthChanged += onMonthChanged;
            calendar.OnViewModeChanged += onViewModeChanged;
            calendar.OnCalendarTapped += CalendarOnOnCalendarTapped;
            calendar.MonthViewSettings = new MonthViewSettings() { DateSelectionColor = SwitchColor.BackgroundWhite, DayHeaderTextColor = Color.Transparent, HeaderBackgroundColor = SwitchColor.BackgroundWhite };
            calendar.SelectionMode = SelectionMode.SingleSelection;

            try
            {
                currentGroup = group;
                Title = currentGroup.Name;
                var folder = FileSystem.Current.LocalStorage;
                // .Result blocks the constructor until each storage call completes.
                var result = folder.CheckExistsAsync("groups.xml").Result;
                if (result == ExistenceCheckResult.FileExists)
                {
                    var file = folder.GetFileAsync("groups.xml").Result;
                    string text = file.ReadAllTextAsync().Result;

                    XElement xmlItems = null;

                    try
                    {
                        // If the text does not parse, the file deletion is started without
                        // awaiting it, and an empty root is used so the lookup finds nothing and
                        // Title stays the group name.
                        xmlItems = XElement.Parse(text);
                    }
                    catch (Exception e)
                    {
                        file.DeleteAsync();
                        xmlItems = new XElement("xmlItems");
                    }

                    // Maps each xmlItem's name attribute to its value attribute; a duplicate name
                    // makes ToDictionary throw, and the outer catch absorbs that, leaving Title as
                    // the group name.
                    Dictionary<string, string> dico = xmlItems.Descendants("xmlItem")
                        .ToDictionary(x => (string)x.Attribute("name"), x => (string)x.Attribute("value"));

                    if (dico.ContainsKey(group.Name))
                    {
                        Title = dico[group.Name];
                    }
                }
            }
            catch (Exception e)
            {

            }

            SetControlsProperties();

            // These two layouts are shown only on iOS.
            if (Device.OS == TargetPlatform.iOS)
            {
                stackLayoutIOS1.IsVisible = true;
                stackLayoutIOS2.IsVisible = true;
            }

            Styler.GetInstance().MakeupButton(btnValidate, Styler.ButtonStyle.Blue);
            Styler.GetInstance().MakeupButton(btnDelete, Styler.ButtonStyle.Red);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Removing before adding keeps one subscription per event even though the constructor
            // already attached them and the page can appear more than once.
            calendar.OnMonthCellLoaded -= onMonthCellLoaded;
            calendar.MonthChanged -= onMonthChanged;
            calendar.OnViewModeChanged -= onViewModeChanged;
            calendar.OnCalendarTapped -= CalendarOnOnCalendarTapped;
            calendar.OnMonthCellLoaded += onMonthCellLoaded;
            calendar.MonthChanged += onMonthChanged;
            calendar.OnViewModeChanged += onViewModeChanged;
            calendar.OnCalendarTapped += CalendarOnOnCalendarTapped;

            // Time labels stay empty until a day with a schedule is tapped.
            btSt01.Text = "";
            btEn01.Text = "";
            btSt02.Text = "";
            btEn02.Text = "";
            
            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);
            // getTimeSchedule
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                // Demo sessions load no programmed days, so no cell is coloured as programmed.
                GetTimeSchedules();
            }

            styleCalendarCells();
            isUpdateNeeded = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The slider handlers are removed here as well because ResetTimespan and
            // UpdateDaysInformations attach them.
            calendar.OnMonthCellLoaded -= onMonthCellLoaded;
            calendar.MonthChanged -= onMonthChanged;
            calendar.OnViewModeChanged -= onViewModeChanged;
            calendar.OnCalendarTapped -= CalendarOnOnCalendarTapped;
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
        }

        private void GetTimeSchedules()
        {
            // Each time string must be hours and minutes separated by a colon; for example "07:30"
            // becomes a TimeSpan of 7 h 30 min.
            foreach (DateTimingGroup dtg in m_scheduleInfo.SpecialDaysDateTimingGroups)
            {
                string start1 = dtg.getDate_timing_one_start();
                string end1 = dtg.getDate_timing_one_end();
                string start2 = dtg.getDate_timing_two_start();
                string end2 = dtg.getDate_timing_two_end();

                // The key is the date Utils.GetNextDate returns for the group's month and day.
                DateTime dt = Utils.GetNextDate(dtg.getDate_calendar_month(), dtg.getDate_calendar_date());

                // Only the first group for a given date is kept; later ones for the same date are
                // ignored.
                if (!programmedSchedules.ContainsKey(dt.Date))
                {
                    programmedSchedules.Add(dt.Date, new[]
                    {
                        new TimeSpan(Convert.ToInt32(start1.Split(':')[0]), Convert.ToInt32(start1.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(end1.Split(':')[0]), Convert.ToInt32(end1.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(start2.Split(':')[0]), Convert.ToInt32(start2.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(end2.Split(':')[0]), Convert.ToInt32(end2.Split(':')[1]), 0),
                    });
                }
            }
        }

        private void styleCalendarCells()
        {
            // Runs on the main thread because it changes cell views; it waits 100 ms before
            // restyling.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                refreshCalendarTextColors();
                foreach (MonthCell cell in cells.Values)
                {
                    // Only the month is compared, not the year, so the cells that get styled are
                    // those sharing currentMonth's month number.
                    if (cell.Date.Month == currentMonth.Month)
                    {
                        // FirstOrDefault on a dictionary returns a default pair with a null Value
                        // when nothing matches, which is why the tests below check Value.
                        var programmedSchedule = programmedSchedules.FirstOrDefault(v => v.Key.Month == cell.Date.Month && v.Key.Day == cell.Date.Day);
                        var newSchedule = newSchedules.FirstOrDefault(v => v.Key.Month == cell.Date.Month && v.Key.Day == cell.Date.Day);

                        // Programmed days get a solid blue fill and new days a solid green one;
                        // programmed wins when both exist.
                        if (programmedSchedule.Value != null)
                        {
                            (((StackLayout)cell.View).Children.First() as ShapeView).Color = SwitchColor.BackgroundBlue;
                            (((StackLayout)cell.View).Children.First() as ShapeView).BorderColor = SwitchColor.BackgroundBlue;
                        }
                        else if (newSchedule.Value != null)
                        {
                            (((StackLayout)cell.View).Children.First() as ShapeView).Color = SwitchColor.BackgroundGreen;
                            (((StackLayout)cell.View).Children.First() as ShapeView).BorderColor = SwitchColor.BackgroundGreen;
                        }
                        else
                        {
                            // The tapped day with no schedule gets a transparent fill and a blue
                            // border; continue skips the clearing below so that border is kept.
                            if (currentProgrammedDateSelected.HasValue)
                            {
                                if (cell.Date.Month == currentProgrammedDateSelected.Value.Month)
                                {
                                    if (cell.Date.Day == currentProgrammedDateSelected.Value.Day)
                                    {
                                        var shape = ((StackLayout)cell.View).Children.First() as ShapeView;
                                        if (shape != null)
                                        {
                                            shape.Color = Color.Transparent;
                                            shape.BorderColor = SwitchColor.BackgroundBlue;
                                        }

                                        continue;
                                    }
                                }
                            }

                            (((StackLayout)cell.View).Children.First() as ShapeView).Color = Color.Transparent;
                            (((StackLayout)cell.View).Children.First() as ShapeView).BorderColor = Color.Transparent;
                        }
                    }
                }
            });
        }

        #region Calendar

        /// <summary>
        /// A tap saves the day, returns the sliders to their full span, then loads that day's
        /// ranges if any.
        /// </summary>
        private void CalendarOnOnCalendarTapped(object sender, CalendarTappedEventArgs args)
        {
            currentProgrammedDateSelected = args.datetime.Date;

            ResetTimespan();

            UpdateDaysInformations(args);
        }

        private void ResetTimespan()
        {
            // Detached so that setting the ranges and labels below does not call the change
            // handlers.
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;

            btSt01.Text = "";
            btEn01.Text = "";
            btSt02.Text = "";
            btEn02.Text = "";

            // In SetRangeSlider's mapping, -8 stands for 16:00 of the previous evening and 16 for
            // 16:00, so this is the widest possible range.
            rangeSlider1.RangeStart = -8;
            rangeSlider1.RangeEnd = 16;

            rangeSlider2.RangeStart = -8;
            rangeSlider2.RangeEnd = 16;

            m_lastRangeSlider1Start = -8;
            m_lastRangeSlider1End = 16;

            m_lastRangeSlider2Start = -8;
            m_lastRangeSlider2End = 16;

            // Removing again before adding leaves exactly one subscription per slider.
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;

            rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;
        }

        private void UpdateDaysInformations(CalendarTappedEventArgs args)
        {
            // Days are found by month and day; a programmed schedule is used before a new one.
            var programmedSchedule = programmedSchedules.FirstOrDefault(v => v.Key.Month == args.datetime.Date.Month && v.Key.Day == args.datetime.Date.Day);
            var newSchedule = newSchedules.FirstOrDefault(v => v.Key.Month == args.datetime.Date.Month && v.Key.Day == args.datetime.Date.Day);

            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;

            if(programmedSchedule.Value != null)
            {
                DisplayTimeSpan(programmedSchedule.Value, args);
            }
            else if(newSchedule.Value != null)
            {
                DisplayTimeSpan(newSchedule.Value, args);
            } else
            {
                (((StackLayout)cells[args.datetime.Date].View).Children.First() as ShapeView).BorderColor = SwitchColor.BackgroundBlue;
                ResetTimespan();
            }
            
            // DisplayTimeSpan sets slider values with the handlers detached; they are attached
            // once more here, after those values are set.
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;

            rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;

            // Restyling applies the selection outline and colours after the tap.
            styleCalendarCells();
        }

        private void DisplayTimeSpan(TimeSpan[] timeSpan, CalendarTappedEventArgs args)
        {
            // Each time is written as two-digit hours and minutes, so 7 h 5 min becomes "07:05".
            string sStart1 = timeSpan[0].Hours.ToString("00") + ":" + timeSpan[0].Minutes.ToString("00");
            string sEnd1 = timeSpan[1].Hours.ToString("00") + ":" + timeSpan[1].Minutes.ToString("00");
            string sStart2 = timeSpan[2].Hours.ToString("00") + ":" + timeSpan[2].Minutes.ToString("00");
            string sEnd2 = timeSpan[3].Hours.ToString("00") + ":" + timeSpan[3].Minutes.ToString("00");

            // A range whose start and end are both "00:00" counts as empty: its labels stay blank
            // and its slider keeps the reset span.
            if (sStart1 != "00:00" || sEnd1 != "00:00")
            {
                btSt01.Text = sStart1;
                btEn01.Text = sEnd1;
                SetRangeSlider(timeSpan[0], timeSpan[1], rangeSlider1);
            }

            if (sStart2 != "00:00" || sEnd2 != "00:00")
            {
                btSt02.Text = sStart2;
                btEn02.Text = sEnd2;
                SetRangeSlider(timeSpan[2], timeSpan[3], rangeSlider2);
            }
        }

        private void SetRangeSlider(TimeSpan timeSpanStart, TimeSpan timeSpanEnd, RangeSliderCustomRender rangeSlider)
        {
            double hourStart = timeSpanStart.Hours;
            double minStart = timeSpanStart.Minutes;
            double hourEnd = timeSpanEnd.Hours;
            double minEnd = timeSpanEnd.Minutes;

            double start = 0;
            double end = 0;

            // Hours after 16 map to negative values counted back from midnight: 18:30 gives 24 −
            // 18 − 0.5 = 5.5, then −5.5; 16:00 stays 16.
            if (hourStart > 16)
            {
                // Only a minute value of exactly 30 adds half an hour; any other minute value is
                // dropped, so 07:15 maps to 7.
                start = 24 - hourStart - ((minStart == 30) ? 0.5 : 0);
                start *= -1;
            }
            else
            {
                // Hours up to 16 map directly: 06:30 gives 6.5 and 00:00 gives 0.
                start = hourStart + ((minStart == 30) ? 0.5 : 0);
            }

            // End times use the same mapping, so 22:00 gives −2 and 08:30 gives 8.5.
            if (hourEnd > 16)
            {
                end = 24 - hourEnd - ((minEnd == 30) ? 0.5 : 0);
                end *= -1;
            }
            else
            {
                end = hourEnd + ((minEnd == 30) ? 0.5 : 0);
            }

            rangeSlider.RangeStart = start;
            rangeSlider.RangeEnd= end;
        }
        #endregion
    }
}
