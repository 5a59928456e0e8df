/*
 * Builds the three schedule-mode entries (daily, week/weekend and special days), each with a
 * localized label, a numeric id taken from ListViewMode and an icon file name.
 * SetCalendarModeConfigured then marks in light blue the modes that a ScheduleInfo has configured.
 * ParameterPage itself only loads its compiled XAML.
 */
using SwitchApp.Bluetooth;
using SwitchApp.Class;
using SwitchApp.Constant;
using SwitchApp.Localization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SwitchApp.Page.CommandSwitch {
    public class LightPageViewModel : INotifyPropertyChanged {
        public ObservableCollection<LightningType> UserChoice { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([CallerMemberName]string propertyName = null) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public LightPageViewModel() {
            // Insertion order fixes the indexes that SetCalendarModeConfigured uses (0 daily, 1
            // week/weekend, 2 special days), so reordering or inserting entries shifts which row
            // gets highlighted.
            UserChoice = new ObservableCollection<LightningType>();
            this.UserChoice.Add(new LightningType { Type = LocalizedStrings.LightningPage_Daily_Label, Id = (int)ListViewMode.Daily, ImageName = "switch_bt_horaires_black.png" });
            this.UserChoice.Add(new LightningType { Type = LocalizedStrings.LightningPage_Week_Label, Id = (int)ListViewMode.WeekWeekend, ImageName = "switch_bt_calendrier_black.png" });
            this.UserChoice.Add(new LightningType { Type = LocalizedStrings.LightningPage_Special_Label, Id = (int)ListViewMode.SpecialDays, ImageName = "switch_bt_calendrierspe_black.png" });

            this.RaisePropertyChanged("UserChoice");
        }

        /// <summary>
        /// Expects a non-null scheduleInfo and a UserChoice that still holds the three constructor
        /// entries; fewer entries would throw on the index accesses.
        /// </summary>
        public void SetCalendarModeConfigured(ScheduleInfo scheduleInfo) {

            if (scheduleInfo.WeekDateTimingGroups.Count > 0) {
                // Only the first week group decides the mode, and daily and week/weekend are
                // exclusive: a Daily calendar date lights index 0 and clears index 1, any other
                // value does the reverse.
                if (scheduleInfo.WeekDateTimingGroups[0].getDate_calendar_date() == (int)Constants.DateValue.Daily) {
                    UserChoice[0].MyColor = Color.LightBlue;
                    UserChoice[1].MyColor = Color.Transparent;
                }
                else {
                    UserChoice[1].MyColor = Color.LightBlue;
                    UserChoice[0].MyColor = Color.Transparent;
                }

            }
            else {
                UserChoice[0].MyColor = Color.Transparent;
                UserChoice[1].MyColor = Color.Transparent;
            }

            // The special-days entry is highlighted independently of the other two, whenever at
            // least one special-days group exists.
            if (scheduleInfo.SpecialDaysDateTimingGroups.Count > 0)
                UserChoice[2].MyColor = Color.LightBlue;
            else
                UserChoice[2].MyColor = Color.Transparent;
     
        }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterPage : ContentPage {
        public ParameterPage() {
            InitializeComponent();
        }
    }
}
