/*
 * Bindable state for a seven-day selection screen: a colour, font, and checked flag for each day,
 * plus which of the two tabs has focus, shown through two background colours. Every day-switch
 * setter passes the day and its new value to a callback given at construction, then raises
 * PropertyChanged. RefreshCheckboxesLabel turns DAYINTVALUE flags into checked, highlighted days,
 * and GetWeekResult folds the checked days back into flags. RefreshCheckboxesLabel only turns days
 * on, so call ClearCheckboxes before it when the screen must match a schedule exactly.
 */
using System;

using System.ComponentModel;
using Xamarin.Forms;

using SwitchApp.Bluetooth;
using SwitchApp.Devices;
using SwitchApp.Tools.Style;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.ViewModel
{
    public class CalendarViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The two calendar modes: a repeating weekly schedule and special days.
        /// </summary>
        public enum eCalendarState
        {
            WeeklyCalendar,
            SpecialDaysCalendar
        }


        // The raw ViewModel needs a copy of Group in order
        //  to properly map user selections
        private GroupDevice underlyingDevice;


        // Bound/tracked variables 
        // ---------------------------------
        // COLORS
        Color mondayColor;  public Color MondayColor    { get { return mondayColor;     } set { mondayColor = value;    OnPropertyChanged("MondayColor"); } }
        /// <summary>
        /// Like MondayColor, each day colour setter stores the value and raises PropertyChanged
        /// under its own name. Days start grey and turn blue when programmed.
        /// </summary>
        Color tuesdayColor; public Color TuesdayColor   { get { return tuesdayColor;    } set { tuesdayColor = value;   OnPropertyChanged("TuesdayColor"); } }
        Color wednesdayColor; public Color WednesdayColor { get { return wednesdayColor; } set { wednesdayColor = value; OnPropertyChanged("WednesdayColor"); } }
        Color thursdayColor; public Color ThursdayColor { get { return thursdayColor; } set { thursdayColor = value; OnPropertyChanged("ThursdayColor"); } }
        Color fridayColor;  public Color FridayColor    { get { return fridayColor;     } set { fridayColor = value;    OnPropertyChanged("FridayColor"); } }
        Color saturdayColor; public Color SaturdayColor { get { return saturdayColor; } set { saturdayColor = value; OnPropertyChanged("SaturdayColor"); } }
        Color sundayColor;  public Color SundayColor    { get { return sundayColor;     } set { sundayColor = value;    OnPropertyChanged("SundayColor"); } }


        // CHECKBOXES
        bool mondaySwitched; 
        /// <summary>
        /// The setter calls onCheckChanged before it notifies the view. It does this on every
        /// assignment, including repeats of the same value and assignments made by the constructor,
        /// ClearCheckboxes and RefreshCheckboxesLabel, so the callback sees changes made by code as
        /// well as by the user.
        /// </summary>
        public bool MondaySwitched
        {
            set
            {
                mondaySwitched = value;
                onCheckChanged?.Invoke(DayOfWeek.Monday, value);
                OnPropertyChanged(nameof(MondaySwitched));
            }
            get
            {
                return mondaySwitched;
            }
        }

        bool tuesdaySwitched;
        /// <summary>
        /// The other six day switches follow the MondaySwitched pattern, each with its own
        /// DayOfWeek.
        /// </summary>
        public bool TuesdaySwitched
        {
            set
            {
                tuesdaySwitched = value;
                onCheckChanged?.Invoke(DayOfWeek.Tuesday, value);
                OnPropertyChanged(nameof(TuesdaySwitched));
            }
            get
            {
                return tuesdaySwitched;
            }
        }

        bool wednesdaySwitched;
        public bool WednesdaySwitched
        {
            set
            {
                wednesdaySwitched = value;
                onCheckChanged?.Invoke(DayOfWeek.Wednesday, value);
                OnPropertyChanged(nameof(WednesdaySwitched));
            }
            get
            {
                return wednesdaySwitched;
            }
        }

        bool thursdaySwitched;
        public bool ThursdaySwitched
        {
            set
            {
                thursdaySwitched = value;
                onCheckChanged?.Invoke(DayOfWeek.Thursday, value);
                OnPropertyChanged(nameof(ThursdaySwitched));
            }
            get
            {
                return thursdaySwitched;
            }
        }

        bool fridaySwitched;
        public bool FridaySwitched
        {
            set
            {
                fridaySwitched = value;
                onCheckChanged?.Invoke(DayOfWeek.Friday, value);
                OnPropertyChanged(nameof(FridaySwitched));
            }
            get
            {
                return fridaySwitched;
            }
        }

        bool saturdaySwitched;
        public bool SaturdaySwitched
        {
            set
            {
                saturdaySwitched = value;
                onCheckChanged?.Invoke(DayOfWeek.Saturday, value);
                OnPropertyChanged(nameof(SaturdaySwitched));
            }
            get
            {
                return saturdaySwitched;
            }
        }

        bool sundaySwitched;
        public bool SundaySwitched
        {
            set
            {
                sundaySwitched = value;
                onCheckChanged?.Invoke(DayOfWeek.Sunday, value);
                OnPropertyChanged(nameof(SundaySwitched));
            }
            get
            {
                return sundaySwitched;
            }
        }

        
        string fontMonday;
        /// <summary>
        /// Pass a bare family name. iOS stores it unchanged. Android stores the file#family form,
        /// so "OpenSans-Light" becomes "OpenSans-Light.ttf#OpenSans-Light". The getter returns that
        /// stored form, so on Android its value cannot go back into the setter. On any other
        /// platform neither action runs: the field keeps its old value, but PropertyChanged is
        /// still raised.
        /// </summary>
        public string FontMonday
        {
            set
            {
                Device.OnPlatform
                (
                    iOS:() => fontMonday = value,
                    Android: () => fontMonday = value + ".ttf#" + value
                );

                OnPropertyChanged(nameof(FontMonday));
            }
            get
            {
                return fontMonday;
            }
        }

        /// <summary>
        /// The remaining six font setters apply the same platform rewrite as FontMonday.
        /// </summary>
        string fontTuesday;
        public string FontTuesday
        {
            set
            {
                Device.OnPlatform
                (
                    iOS: () => fontTuesday = value,
                    Android: () => fontTuesday = value + ".ttf#" + value
                );

                OnPropertyChanged(nameof(FontTuesday));
            }
            get
            {
                return fontTuesday;
            }
        }

        string fontWednesday;
        public string FontWednesday
        {
            set
            {
                Device.OnPlatform
                (
                    iOS: () => fontWednesday = value,
                    Android: () => fontWednesday = value + ".ttf#" + value
                );

                OnPropertyChanged(nameof(FontWednesday));
            }
            get
            {
                return fontWednesday;
            }
        }

        string fontThursday;
        public string FontThursday
        {
            set
            {
                Device.OnPlatform
                (
                    iOS: () => fontThursday = value,
                    Android: () => fontThursday = value + ".ttf#" + value
                );

                OnPropertyChanged(nameof(FontThursday));
            }
            get
            {
                return fontThursday;
            }
        }

        string fontFriday;
        public string FontFriday
        {
            set
            {
                Device.OnPlatform
                (
                    iOS: () => fontFriday = value,
                    Android: () => fontFriday = value + ".ttf#" + value
                );

                OnPropertyChanged(nameof(FontFriday));
            }
            get
            {
                return fontFriday;
            }
        }

        string fontSaturday;
        public string FontSaturday
        {
            set
            {
                Device.OnPlatform
                (
                    iOS: () => fontSaturday = value,
                    Android: () => fontSaturday = value + ".ttf#" + value
                );

                OnPropertyChanged(nameof(FontSaturday));
            }
            get
            {
                return fontSaturday;
            }
        }

        string fontSunday;
        public string FontSunday
        {
            set
            {
                Device.OnPlatform
                (
                    iOS: () => fontSunday = value,
                    Android: () => fontSunday = value + ".ttf#" + value
                );

                OnPropertyChanged(nameof(FontSunday));
            }
            get
            {
                return fontSunday;
            }
        }


        // FOCUS ON MODE (WEEKLY/SPECIAL DAYS)
        bool focusWeekly;
        /// <summary>
        /// Only the two background colours raise notifications here; FocusWeekly itself raises
        /// none. True makes the weekly tab white and the special-days tab gray, and false does the
        /// reverse.
        /// </summary>
        public bool FocusWeekly
        {
            set
            {
                focusWeekly = value;
                if(focusWeekly == true)
                {
                    BackgroundSpecialDaysColor = SwitchColor.BackgroundGray;
                    BackgroundWeeklyColor = SwitchColor.BackgroundWhite;
                }
                else
                {
                    BackgroundSpecialDaysColor = SwitchColor.BackgroundWhite;
                    BackgroundWeeklyColor = SwitchColor.BackgroundGray;
                }
            }
            get
            {
                return focusWeekly;
            }
        }
   
        /// <summary>
        /// These two colours are written only through FocusWeekly in this class, and the view binds
        /// to them to show which mode is active.
        /// </summary>
        Color backgroundWeeklyColor; public Color BackgroundWeeklyColor { get { return backgroundWeeklyColor; } set { backgroundWeeklyColor = value; OnPropertyChanged("BackgroundWeeklyColor"); } }
        Color backgroundSpecialDaysColor; public Color BackgroundSpecialDaysColor { get { return backgroundSpecialDaysColor; } set { backgroundSpecialDaysColor = value; OnPropertyChanged("BackgroundSpecialDaysColor"); } }


        public event PropertyChangedEventHandler PropertyChanged;




        // Private members:
        private Action<DayOfWeek, bool> onCheckChanged;



        /// <summary>
        /// The callback is stored before the defaults are applied. Setting the seven switches to
        /// false therefore calls it seven times with false during construction.
        /// </summary>
        public CalendarViewModel(GroupDevice group, Action<DayOfWeek, bool> onCheckChanged)
        {
            underlyingDevice = group;
            this.onCheckChanged = onCheckChanged;

            // A chained assignment runs its setters right to left, so SundayColor is set first.
            // Each setter raises its own notification.
            MondayColor         = TuesdayColor      = WednesdayColor    = ThursdayColor = FridayColor = SaturdayColor = SundayColor = SwitchColor.TextGray;

            // Each switch setter calls the callback: Sunday with false first, and Monday with
            // false last.
            MondaySwitched      = TuesdaySwitched   = WednesdaySwitched = ThursdaySwitched  = FridaySwitched= SaturdaySwitched = SundaySwitched = false;

            FontMonday          = FontTuesday       = FontWednesday     = FontThursday  = FontFriday    = FontSaturday      = FontSunday = "OpenSans-Light";

            // By default:
            FocusWeekly = true;
        }


        /// <summary>
        /// Restores the constructor defaults. The callback gets a false for every day, even days
        /// that were already unchecked.
        /// </summary>
        public void ClearCheckboxes()
        {
            MondaySwitched = false;
            TuesdaySwitched = false;
            WednesdaySwitched = false;
            ThursdaySwitched = false;
            FridaySwitched = false;
            SaturdaySwitched = false;
            SundaySwitched = false;
            MondayColor = TuesdayColor = WednesdayColor = ThursdayColor = FridayColor = SaturdayColor = SundayColor = SwitchColor.TextGray;
            FontMonday = FontTuesday = FontWednesday = FontThursday = FontFriday = FontSaturday = FontSunday = "OpenSans-Light";
            FocusWeekly = true;
        }

        /// <summary>
        /// Only days whose flag is set are changed; the others keep their current state. Example:
        /// MONDAY|FRIDAY makes Monday and Friday blue, regular weight and checked, and calls the
        /// callback with (Monday, true) and then (Friday, true). Within each day the colour and
        /// font are set before the switch, so the visuals are updated before the callback runs.
        /// </summary>
        public void RefreshCheckboxesLabel(DAYINTVALUE daysProgrammed)
        {
            if (daysProgrammed.HasFlag(DAYINTVALUE.MONDAY))
            {
                MondayColor = SwitchColor.TextBlue;
                FontMonday = "OpenSans-Regular";
                MondaySwitched = true;
            }

            if (daysProgrammed.HasFlag(DAYINTVALUE.TUESDAY))
            { 
                TuesdayColor = SwitchColor.TextBlue;
                FontTuesday = "OpenSans-Regular";
                TuesdaySwitched = true;
            }

            if (daysProgrammed.HasFlag(DAYINTVALUE.WEDNESDAY))
            {
                WednesdayColor = SwitchColor.TextBlue;
                FontWednesday = "OpenSans-Regular";
                WednesdaySwitched = true;
            }

            if (daysProgrammed.HasFlag(DAYINTVALUE.THURSDAY))
            {
                ThursdayColor = SwitchColor.TextBlue;
                FontThursday = "OpenSans-Regular";
                ThursdaySwitched = true;
            }

            if (daysProgrammed.HasFlag(DAYINTVALUE.FRIDAY))
            {
                FridayColor = SwitchColor.TextBlue;
                FontFriday = "OpenSans-Regular";
                FridaySwitched = true;
            }

            if (daysProgrammed.HasFlag(DAYINTVALUE.SATURDAY))
            {
                SaturdayColor = SwitchColor.TextBlue;
                FontSaturday = "OpenSans-Regular";
                SaturdaySwitched = true;
            }

            if (daysProgrammed.HasFlag(DAYINTVALUE.SUNDAY))
            {
                SundayColor = SwitchColor.TextBlue;
                FontSunday = "OpenSans-Regular";
                SundaySwitched = true;
            }

        }

        /// <summary>
        /// Public so that callers can raise a notification by string name. The null check skips the
        /// event when no view has subscribed.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }



        /// <summary>
        /// Inverse of RefreshCheckboxesLabel. It reads only the switch flags, not the colours or
        /// fonts. Example: Tuesday and Sunday checked gives TUESDAY|SUNDAY, and nothing checked
        /// gives NONE.
        /// </summary>
        public DAYINTVALUE GetWeekResult()
        {
            DAYINTVALUE result = DAYINTVALUE.NONE;

            if (MondaySwitched == true)
                result |= DAYINTVALUE.MONDAY;

            if (TuesdaySwitched == true)
                result |= DAYINTVALUE.TUESDAY;

            if (WednesdaySwitched == true)
                result |= DAYINTVALUE.WEDNESDAY;

            if (ThursdaySwitched == true)
                result |= DAYINTVALUE.THURSDAY;

            if (FridaySwitched == true)
                result |= DAYINTVALUE.FRIDAY;

            if (SaturdaySwitched == true)
                result |= DAYINTVALUE.SATURDAY;

            if (SundaySwitched == true)
                result |= DAYINTVALUE.SUNDAY;

            return result;
        }
    }
}
