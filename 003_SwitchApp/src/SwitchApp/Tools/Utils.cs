/*
 * Converts schedule times between three forms the app uses: range-slider doubles, "h:m" strings
 * from time pickers or stored groups, and four-slot TimeSpan arrays. On the slider scale, hours 16
 * to 23 are negative offsets before midnight, so a negative start with a positive end is an
 * interval that crosses midnight. GetSchedules and GetSpecialSchedules split such an interval into
 * per-day entries. TransformToSchedule reads received groups back, folds a Sunday,
 * Monday-to-Thursday, Friday run or a Friday, Saturday, Sunday run into one entry, and repacks
 * every entry into DateTimingGroup bytes. The other helpers fill and read Syncfusion picker values
 * and build the picker's header and footer.
 */
using System;
using System.Collections.Generic;
using SwitchApp.Bluetooth;
using System.Collections.ObjectModel;
using Syncfusion.SfPicker.XForms;
using System.Linq;
using Xamarin.Forms;
using SwitchApp.Class;
using SwitchApp.Control;
using static SwitchApp.Constant.Constants;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Tools.Style;
using SwitchApp.Localization;

namespace SwitchApp.Tools
{
    /// <summary>
    /// Holds no fields: every member is static and reads only its arguments, plus the current clock
    /// in GetNextDate and the picker fallback.
    /// </summary>
    public static class Utils
    {
        #region Compute

        /// <summary>
        /// Interval definition
        /// Translate a slider range value to string
        /// </summary>
        public static TimeSpan[] IntervalDefinition(double start, double end)
        {
            // The slider values become whole hours and 0 or 30 minutes. For example, start -2 and
            // end 6.5 give (22, 0, 6, 30).
            var interval = IntervalDefinitionTimeSpan(start, end);
            // A crossing interval puts the start in slot 0 and the end in slot 3.
            // TransformToSchedule's Daily case looks for this layout through Item4. For example,
            // -2 to 6 gives [22:00, 0, 0, 06:00].
            if (start < 0 && end > 0)
            {
                return new TimeSpan[] { new TimeSpan(interval.Item1, interval.Item2, 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0), new TimeSpan(interval.Item3, interval.Item4, 0) };
            }
            else
            {
                // A same-day interval fills slots 0 and 1. For example, 8 to 17.5 gives [08:00,
                // 17:30, 0, 0].
                return new TimeSpan[] { new TimeSpan(interval.Item1, interval.Item2, 0), new TimeSpan(interval.Item3, interval.Item4, 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
            }
        }

        /// <summary>
        /// Interval definition
        /// Translate a time string to timeSpan
        /// </summary>
        public static TimeSpan[] IntervalDefinition(double start, double end, string strStart, string strEnd)
        {
            // The doubles only choose the slot layout; the times come from the strings. Each
            // string is read as an integer hour before the first colon and an integer minute after
            // it, so a string with no colon or a non-number throws.
            if (start < 0 && end > 0)
            {
                return new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0), new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0) };
            }
            else
            {
                return new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
            }
        }

        /// <summary>
        /// Interval definition
        /// Translate a time string to timeSpan
        /// </summary>
        public static TimeSpan[] IntervalDefinition(string strStart1, string strEnd1, string strStart2, string strEnd2)
        {
            TimeSpan[] result = null;
            // When both pairs are present, all four slots are filled. A pair with either string
            // empty is left as zeros. If neither pair is complete the result stays null, so
            // callers must check it.
            if (strStart1 != "" && strEnd1 != "" && strStart2 != "" && strEnd2 != "")
            {
                result = new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart1.Split(':')[0]), Convert.ToInt32(strStart1.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strEnd1.Split(':')[0]), Convert.ToInt32(strEnd1.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strStart2.Split(':')[0]), Convert.ToInt32(strStart2.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strEnd2.Split(':')[0]), Convert.ToInt32(strEnd2.Split(':')[1]), 0) };
            }
            else if (strStart1 != "" && strEnd1 != "")
            {
                result = new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart1.Split(':')[0]), Convert.ToInt32(strStart1.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strEnd1.Split(':')[0]), Convert.ToInt32(strEnd1.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
            }
            else if (strStart2 != "" && strEnd2 != "")
            {
                result = new TimeSpan[] { new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0), new TimeSpan(Convert.ToInt32(strStart2.Split(':')[0]), Convert.ToInt32(strStart2.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strEnd2.Split(':')[0]), Convert.ToInt32(strEnd2.Split(':')[1]), 0) };
            }
            return result;
        }

        /// <summary>
        /// Splits one special-day interval into entries keyed by calendar date. scheduleDate must
        /// have a value, because .Value on an empty nullable throws InvalidOperationException. A
        /// start at or above zero with an end at or below zero matches no branch and returns an
        /// empty list.
        /// </summary>
        public static List<KeyValuePair<DateTime, TimeSpan[]>> GetSpecialSchedules(TypeProgrammation type, double start, double end, string strStart, string strEnd, DateTime? scheduleDate)
        {
            List<KeyValuePair<DateTime, TimeSpan[]>> result = new List<KeyValuePair<DateTime, TimeSpan[]>>();
            if (start < 0 && end > 0)
            {
                // A crossing interval stores the start in slot 0 on scheduleDate and the end in
                // slot 1 on the next day. For example, -2 to 6 gives [22:00, 0, 0, 0] for the day
                // and [0, 06:00, 0, 0] for the day after.
                TimeSpan[] dateTimingOne = new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
                TimeSpan[] dateTimingTwo = new TimeSpan[] { new TimeSpan(0, 0, 0), new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
                result.Add(new KeyValuePair<DateTime, TimeSpan[]>(scheduleDate.Value, dateTimingOne));
                result.Add(new KeyValuePair<DateTime, TimeSpan[]>(scheduleDate.Value.AddDays(1), dateTimingTwo));
            }
            else if (start >= 0 && end > 0)
            {
                TimeSpan[] dateTimingOne = new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
                result.Add(new KeyValuePair<DateTime, TimeSpan[]>(scheduleDate.Value, dateTimingOne));
            }
            else if (start < 0 && end <= 0)
            {
                // When both ends sit at or before midnight on the slider scale, the whole pair is
                // stored against the day after scheduleDate.
                TimeSpan[] dateTimingOne = new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
                result.Add(new KeyValuePair<DateTime, TimeSpan[]>(scheduleDate.Value.AddDays(1), dateTimingOne));
            }
            return result;
        }

        /// <summary>
        /// Splits one weekly interval into entries keyed by DateValue codes, for
        /// TypeProgrammation.Semaine or WeekEnd. Any other type returns an empty list. So does a
        /// start at or above zero with an end at or below zero.
        /// </summary>
        public static List<KeyValuePair<int, TimeSpan[]>> GetSchedules(TypeProgrammation type, double start, double end, string strStart, string strEnd)
        {
            List<KeyValuePair<int, TimeSpan[]>> result = new List<KeyValuePair<int, TimeSpan[]>>();
            if (start < 0 && end > 0)
            {
                // A crossing interval becomes a three-day chain. The first day only starts (slot
                // 0). The middle days end the previous night's period in slot 1 and start a new
                // one in slot 2. The last day only ends (slot 1).
                TimeSpan[] dateTimingOne = new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
                TimeSpan[] dateTimingTwo = new TimeSpan[] { new TimeSpan(0, 0, 0), new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0), new TimeSpan(0, 0, 0) };
                TimeSpan[] dateTimingThree = new TimeSpan[] { new TimeSpan(0, 0, 0), new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
                if (type == TypeProgrammation.Semaine)
                {
                    // Weekday nights run from Sunday evening to Friday morning. For example, -2 to
                    // 6 gives Sunday [22:00, 0, 0, 0], Monday to Thursday [0, 06:00, 22:00, 0] and
                    // Friday [0, 06:00, 0, 0].
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Sunday, dateTimingOne));
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.From_Monday_To_Thursday, dateTimingTwo));
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Friday, dateTimingThree));
                }
                else if (type == TypeProgrammation.WeekEnd)
                {
                    // Weekend nights run from Friday evening, through Saturday, to Sunday morning,
                    // in the same slot pattern.
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Friday, dateTimingOne));
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Saturday, dateTimingTwo));
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Sunday, dateTimingThree));
                }
            }
            else if (start >= 0 && end > 0)
            {
                // A same-day interval becomes one entry, with start and end in slots 0 and 1,
                // covering every day of the group.
                TimeSpan[] dateTimingOne = new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
                if (type == TypeProgrammation.Semaine)
                {
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.From_Monday_To_Friday, dateTimingOne));
                }
                else if (type == TypeProgrammation.WeekEnd)
                {
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Saturday_Sunday, dateTimingOne));
                }
            }
            else if (start < 0 && end <= 0)
            {
                // Intervals whose ends both sit at or before midnight use their own DateValue
                // codes, distinct from the same-day ones. Each still has a single [start, end, 0,
                // 0] entry, and TransformToSchedule reads it back the same way.
                TimeSpan[] dateTimingOne = new TimeSpan[] { new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0), new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
                if (type == TypeProgrammation.Semaine)
                {
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Monday_From_Tuesday_To_Friday, dateTimingOne));
                }
                else if (type == TypeProgrammation.WeekEnd)
                {
                    result.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.From_Saturday_To_Sunday, dateTimingOne));
                }
            }
            return result;
        }

        #endregion

        #region Transform Functions

        /// <summary>
        /// Compute date time strings to DoubleRange(slider) values
        /// </summary>
        public static Tuple<double, double, double, double> GetSliderValueFromDateTiming(DateTimingGroup dateTimingGroup)
        {
            // All four values stay 0 when the group's calendar date is 0.
            double start = 0;
            double end = 0;
            double startTwo = 0;
            double endTwo = 0;
            if (dateTimingGroup.getDate_calendar_date() != 0)
            {
                var start1 = Convert.ToInt32(dateTimingGroup.getDate_timing_one_start().Split(':')[0]);
                var end1 = Convert.ToInt32(dateTimingGroup.getDate_timing_one_end().Split(':')[0]);

                var start2 = Convert.ToInt32(dateTimingGroup.getDate_timing_two_start().Split(':')[0]);
                var end2 = Convert.ToInt32(dateTimingGroup.getDate_timing_two_end().Split(':')[0]);

                var start1Minute = Convert.ToInt32(dateTimingGroup.getDate_timing_one_start().Split(':')[1]);
                var end1Minute = Convert.ToInt32(dateTimingGroup.getDate_timing_one_end().Split(':')[1]);

                var start2Minute = Convert.ToInt32(dateTimingGroup.getDate_timing_two_start().Split(':')[1]);
                var end2Minute = Convert.ToInt32(dateTimingGroup.getDate_timing_two_end().Split(':')[1]);

                // Each time becomes its hour part plus its minute fraction. For example, "22:30"
                // gives -2 + 0.5 = -1.5 and "06:15" gives 6.25.
                Tuple<double, double> startComputed = ComputePickerValue(start1, start1Minute);
                Tuple<double, double> endComputed = ComputePickerValue(end1, end1Minute);

                Tuple<double, double> startTwoComputed = ComputePickerValue(start2, start2Minute);
                Tuple<double, double> endTwoComputed = ComputePickerValue(end2, end2Minute);

                start = startComputed.Item1 + startComputed.Item2;
                end = endComputed.Item1 + endComputed.Item2;
                startTwo = startTwoComputed.Item1 + startTwoComputed.Item2;
                endTwo = endTwoComputed.Item1 + endTwoComputed.Item2;
            }
            return new Tuple<double, double, double, double>(start, end, startTwo, endTwo);
        }

        /// <summary>
        /// onvert the slider range values to time span
        /// </summary>
        public static TimeSpan[] GetTimeSpan(DateTimingGroup dateTimingGroup)
        {
            // Both branches below return these four strings, parsed in group order into TimeSpans.
            // Each must be an integer hour, a colon and an integer minute, or the parse throws.
            var dateTimingOneStart = dateTimingGroup.getDate_timing_one_start();
            var dateTimingOneEnd = dateTimingGroup.getDate_timing_one_end();
            var dateTimingTwoStart = dateTimingGroup.getDate_timing_two_start();
            var dateTimingTwoEnd = dateTimingGroup.getDate_timing_two_end();

            // Month 0 marks a weekly group. Any other month, together with the date field, names a
            // special day.
            if (dateTimingGroup.getDate_calendar_month() == 0)
            {
                return new TimeSpan[] { new TimeSpan(Convert.ToInt32(dateTimingOneStart.Split(':')[0]), Convert.ToInt32(dateTimingOneStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(dateTimingOneEnd.Split(':')[0]), Convert.ToInt32(dateTimingOneEnd.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(dateTimingTwoStart.Split(':')[0]), Convert.ToInt32(dateTimingTwoStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(dateTimingTwoEnd.Split(':')[0]), Convert.ToInt32(dateTimingTwoEnd.Split(':')[1]), 0) };
            }
            else
            {
                DateTime dateTime = GetNextDate(dateTimingGroup.getDate_calendar_month(), dateTimingGroup.getDate_calendar_date());
                if (dateTime.DayOfYear < DateTime.Today.DayOfYear)
                {
                    dateTime.AddYears(1);
                }

                return new TimeSpan[] { new TimeSpan(Convert.ToInt32(dateTimingOneStart.Split(':')[0]), Convert.ToInt32(dateTimingOneStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(dateTimingOneEnd.Split(':')[0]), Convert.ToInt32(dateTimingOneEnd.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(dateTimingTwoStart.Split(':')[0]), Convert.ToInt32(dateTimingTwoStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(dateTimingTwoEnd.Split(':')[0]), Convert.ToInt32(dateTimingTwoEnd.Split(':')[1]), 0) };
            }
        }

        /// <summary>
        /// Next date (today or later) of a day kept without its year: February 29 waits for a leap year
        /// </summary>
        public static DateTime GetNextDate(int month, int day)
        {
            // Starts from the current year and steps forward until the date exists and is not
            // before today. Today itself counts as not past, because the comparison is strict.
            int year = DateTime.Today.Year;
            // The leap-year test comes first so that, for February 29 in a non-leap year,
            // short-circuiting skips new DateTime, which would throw. A month or day outside the
            // calendar still throws ArgumentOutOfRangeException.
            while ((month == 2 && day == 29 && !DateTime.IsLeapYear(year)) || new DateTime(year, month, day) < DateTime.Today)
            {
                year++;
            }
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Interval definition time span
        /// Convert the slide range value to time string
        /// </summary>
        public static Tuple<int, int, int, int> IntervalDefinitionTimeSpan(double startValue, double endValue)
        {
            // Reverses ComputePickerValue.
            var hourChoiceStart = 0;
            var hourChoiceEnd = 0;

            var minuteChoiceStart = 0;
            var minuteChoiceEnd = 0;

            // A negative value counts back from 24 after flooring. For example, -1.5 floors to -2
            // and gives hour 22, and -0.5 floors to -1 and gives hour 23.
            if (startValue < 0) // is negative
            { hourChoiceStart = 24 - Math.Abs(Convert.ToInt32(Math.Floor(startValue))); }
            else
            { hourChoiceStart = Convert.ToInt32(Math.Floor(startValue)); }

            // Any fractional part sets minute 30, including the negative remainder C# gives for
            // negative values. So -1.5 reads back as 22:30, but 6.25 reads back as 06:30: only
            // whole and half hours round-trip exactly.
            if (startValue % 1 != 0)
            { minuteChoiceStart = 30; }

            if (endValue < 0) // is negative
            { hourChoiceEnd = 24 - Math.Abs(Convert.ToInt32(Math.Floor(endValue))); }
            else
            { hourChoiceEnd = Convert.ToInt32(Math.Floor(endValue)); }

            if (endValue % 1 != 0)
            { minuteChoiceEnd = 30; }

            return new Tuple<int, int, int, int>(
                hourChoiceStart,
                minuteChoiceStart,
                hourChoiceEnd,
                minuteChoiceEnd);
        }

        /// <summary>
        /// Uses the same arithmetic as IntervalDefinitionTimeSpan but returns unpadded strings for
        /// the picker. For example, -1.5 and 6 give ("22", "30", "6", "0").
        /// </summary>
        public static Tuple<string, string, string, string> IntervalDefinitionTimeSpanToStr(double startValue, double endValue)
        {
            var hourChoiceStart = 0;
            var hourChoiceEnd = 0;

            var minuteChoiceStart = 0;
            var minuteChoiceEnd = 0;

            if (startValue < 0) // is negative
            { hourChoiceStart = 24 - Math.Abs(Convert.ToInt32(Math.Floor(startValue))); }
            else
            { hourChoiceStart = Convert.ToInt32(Math.Floor(startValue)); }

            if (startValue % 1 != 0)
            { minuteChoiceStart = 30; }

            if (endValue < 0) // is negative
            { hourChoiceEnd = 24 - Math.Abs(Convert.ToInt32(Math.Floor(endValue))); }
            else
            { hourChoiceEnd = Convert.ToInt32(Math.Floor(endValue)); }

            if (endValue % 1 != 0)
            { minuteChoiceEnd = 30; }

            return new Tuple<string, string, string, string>(
                Convert.ToString(hourChoiceStart),
                Convert.ToString(minuteChoiceStart),
                Convert.ToString(hourChoiceEnd),
                Convert.ToString(minuteChoiceEnd));
        }

        /// <summary>
        /// Builds the two picker items, hour then minute, for one end of the slider range: the
        /// start when isStartRange is true, otherwise the end.
        /// </summary>
        public static ObservableCollection<object> SetPickerDefaultValues(RangeSliderCustomRender slider, bool isStartRange)
        {
            ObservableCollection<object> result = new ObservableCollection<object>();

            var valueStartEnd = IntervalDefinitionTimeSpanToStr(slider.RangeStart, slider.RangeEnd);
            if (isStartRange)
            {
                result.Add(valueStartEnd.Item1);
                result.Add(valueStartEnd.Item2);
            }
            else
            {
                result.Add(valueStartEnd.Item3);
                result.Add(valueStartEnd.Item4);
            }
            return result;
        }

        /// <summary>
        /// Splits an "h:m" string into hour and minute strings for the picker. A null, empty or
        /// whitespace-only string falls back to the current hour and minute as int values, not
        /// strings.
        /// </summary>
        public static ObservableCollection<object> SetPickerDefaultValues(string strDate)
        {
            ObservableCollection<object> result = new ObservableCollection<object>();
            try
            {
                if (!string.IsNullOrEmpty(strDate) && !string.IsNullOrEmpty(strDate.Trim()))
                {
                    result.Add(strDate.Split(':')[0]);
                    result.Add(strDate.Split(':')[1]);
                }
                else
                {
                    var now = DateTime.Now;
                    result.Add(now.Hour);
                    result.Add(now.Minute);
                }
            }
            catch (Exception)
            {
                // A string with no colon throws IndexOutOfRangeException when reading [1]. By then
                // the hour piece has already been added, so the current hour and minute are
                // appended after it.
                var now = DateTime.Now;
                result.Add(now.Hour);
                result.Add(now.Minute);
            }
            return result;
        }

        /// <summary>
        /// Transform tiemPicker values to formatted string hh:mm
        /// </summary>
        public static String GetPickerValues(Collection<object> newValue)
        {
            // Joins the first two picker items with a colon and no padding. For example, 7 and 5
            // give "7:5". Fewer than two items throws ArgumentOutOfRangeException from the list
            // indexer.
            var values = newValue.ToList();
            string strVal1 = values[0].ToString();
            string strVal2 = values[1].ToString();

            return string.Format("{0}:{1}", strVal1, strVal2);
        }

        /// <summary>
        /// Transform tiemPicker values to double values
        /// </summary>
        public static Tuple<double, double> GetPickerValuesDouble(Collection<object> newValue)
        {
            var values = newValue.ToList();
            double valueHour = Convert.ToDouble(values[0]);
            double valueMinute = Convert.ToDouble(values[1]);

            return ComputePickerValue(valueHour, valueMinute);
        }

        /// <summary>
        /// Compute the picker val to double time val
        /// </summary>
        public static Tuple<double, double> ComputePickerValue(double valueHour, double valueMinute)
        {
            // Maps a clock time onto the slider scale: hours 16 to 23 become the negative distance
            // to midnight, and every other hour stays as it is. For example, (22, 30) gives (-2,
            // 0.5), 16 gives -8, and (9, 45) gives (9, 0.75). This first value is always replaced
            // by one of the branches.
            double start = 24 - valueHour;
            if (valueHour >= 16 && valueHour < 24)
            {
                start = (24 - Convert.ToInt32(valueHour)) * -1;
            }
            else
            {
                start = valueHour;
            }
            double minute = valueMinute / 60;
            return new Tuple<double, double>(start, minute);
        }
        /// <summary>
        /// Check if the selected item has change in the picker
        /// </summary>
        public static bool IsUpdating(Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            // Returns true when the hour or minute item differs between the old and new selection.
            // A null or empty collection on either side counts as no change.
            bool result = false;
            // A non-null value must be a Collection<object>, or the cast throws
            // InvalidCastException.
            var newValue = e.NewValue != null ? ((Collection<object>)e.NewValue).ToList() : new List<object>();
            var oldValue = e.OldValue != null ? ((Collection<object>)e.OldValue).ToList() : new List<object>();
            if (e.OldValue != null && e.NewValue != null && oldValue.Count > 0 && newValue.Count > 0)
            {
                // object.Equals compares type as well as value, so the int 7 from the fallback and
                // the string "7" count as different.
                if (!Equals(oldValue[0], newValue[0]))
                {
                    result = true;
                }

                // Reading index 1 requires at least two items in each list.
                if (!Equals(oldValue[1], newValue[1]))
                {
                    result = true;
                }
            }
            return result;
        }

        public static bool IsUpdating(object selectedItem)
        {
            return true;
        }

        #endregion


        /// <summary>
        /// Returns the event group's four time strings unchanged, in the order: timing one start,
        /// timing one end, timing two start, timing two end.
        /// </summary>
        public static Tuple<string, string, string, string> GetEndStartTimeString(DateTimingGroupEventArgs e)
        {
            var dateTimeStart = e.DateTiming.getDate_timing_one_start();
            var dateTimeEnd = e.DateTiming.getDate_timing_one_end();
            var dateTimeTwoStart = e.DateTiming.getDate_timing_two_start();
            var dateTimesTwoEnd = e.DateTiming.getDate_timing_two_end();

            // These parses run outside the try. A time string that is not an integer hour, a colon
            // and an integer minute throws to the caller before anything is returned.
            var start1 = Convert.ToInt32(e.DateTiming.getDate_timing_one_start().Split(':')[0]);
            var end1 = Convert.ToInt32(e.DateTiming.getDate_timing_one_end().Split(':')[0]);

            var start2 = Convert.ToInt32(e.DateTiming.getDate_timing_two_start().Split(':')[0]);
            var end2 = Convert.ToInt32(e.DateTiming.getDate_timing_two_end().Split(':')[0]);

            var start1Minute = Convert.ToInt32(e.DateTiming.getDate_timing_one_start().Split(':')[1]);
            var end1Minute = Convert.ToInt32(e.DateTiming.getDate_timing_one_end().Split(':')[1]);

            var start2Minute = Convert.ToInt32(e.DateTiming.getDate_timing_two_start().Split(':')[1]);
            var end2Minute = Convert.ToInt32(e.DateTiming.getDate_timing_two_end().Split(':')[1]);

            try
            {
                if (start1 > 16)
                {
                    var startConv = 24 - start1 + ((start1Minute == 30) ? Convert.ToDouble(0.5) : 0);
                }
                else if (start1Minute == 30)
                {
                    Convert.ToDouble(0.5);
                }

                if (end1 > 16)
                {
                    var endConv = 24 - end1 + ((end1Minute == 30) ? Convert.ToDouble(0.5) : 0);
                }
                else if (end1Minute == 30)
                {
                    Convert.ToDouble(0.5);
                }

                if (start2 > 16)
                {
                    var startTwoConv = 24 - start2 + ((start2Minute == 30) ? Convert.ToDouble(0.5) : 0);
                }
                else if (start2Minute == 30)
                {
                    Convert.ToDouble(0.5);
                }

                if (end2 > 16)
                {
                    var endTwoConv = 24 - end2 + ((end2Minute == 30) ? Convert.ToDouble(0.5) : 0);
                }
                else if (end2Minute == 30)
                {
                    Convert.ToDouble(0.5);
                }
            }
            catch (Exception)
            {
            }

            return new Tuple<string, string, string, string>(dateTimeStart, dateTimeEnd, dateTimeTwoStart, dateTimesTwoEnd);
        }

        /// <summary>
        /// Transform the received schedules to ScheduleInfo
        /// </summary>
        public static ScheduleInfo TransformToSchedule(List<DateTimingGroupEventArgs> schedules)
        {
            // Weekly entries are collected by DateValue code and special days by the date they
            // next fall on. Both lists are packed into ScheduleInfo only after the loop.
            List<KeyValuePair<DateTime, TimeSpan[]>> specialDays = new List<KeyValuePair<DateTime, TimeSpan[]>>();
            List<KeyValuePair<int, TimeSpan[]>> weekDateTimingGroup = new List<KeyValuePair<int, TimeSpan[]>>();

            List<Tuple<double, double>> dailyRange = new List<Tuple<double, double>>();
            List<Tuple<double, double>> weekRange = new List<Tuple<double, double>>();
            List<Tuple<double, double>> weekEndRange = new List<Tuple<double, double>>();
            List<Tuple<double, double>> specialRange = new List<Tuple<double, double>>();

            ScheduleInfo scheduleInfo = new ScheduleInfo();

            // Uses an index loop so the Friday and Sunday cases can consume the two entries that
            // follow by advancing i.
            for (int i = 0; i < schedules.Count; i++)
            {
                var schedule = schedules.ElementAt(i);

                DateTimingGroupEventArgs scheduleNextPlusOne = null;
                DateTimingGroupEventArgs scheduleNextPlusTwo = null;

                double valueStart = 0;
                double valueEnd = 0;
                double valueEndOne = 0;

                // All work for one schedule sits inside this try. The empty catch drops a schedule
                // whose strings fail to parse and carries on with the next one.
                try
                {
                    var range = GetSliderValueFromDateTiming(schedule.DateTiming);

                    if (schedule.DateTiming.getDate_calendar_month() == 0)
                    {
                        switch (schedule.DateTiming.getDate_calendar_date())
                        {
                            // Single-entry codes take the first slider interval and rebuild the
                            // slots through IntervalDefinition from the group's timing-one
                            // strings.
                            case (int)DateValue.Saturday_Sunday:
                                valueStart = range.Item1;
                                valueEnd = range.Item2;
                                weekEndRange.Add(new Tuple<double, double>(valueStart, valueEnd));
                                weekDateTimingGroup.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Saturday_Sunday, IntervalDefinition(valueStart, valueEnd, schedule.DateTiming.getDate_timing_one_start(), schedule.DateTiming.getDate_timing_one_end())));
                                break;
                            case (int)DateValue.From_Saturday_To_Sunday:
                                valueStart = range.Item1;
                                valueEnd = range.Item2;
                                weekEndRange.Add(new Tuple<double, double>(valueStart, valueEnd));
                                weekDateTimingGroup.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.From_Saturday_To_Sunday, IntervalDefinition(valueStart, valueEnd, schedule.DateTiming.getDate_timing_one_start(), schedule.DateTiming.getDate_timing_one_end())));
                                break;
                            case (int)DateValue.Friday:
                                try
                                {
                                    // ElementAtOrDefault returns null past the end of the list.
                                    // The DateTiming access below then throws, the outer catch
                                    // absorbs it, and a Friday near the end adds nothing.
                                    scheduleNextPlusOne = schedules.ElementAtOrDefault(i + 1);
                                    scheduleNextPlusTwo = schedules.ElementAtOrDefault(i + 2);
                                }
                                catch (Exception)
                                {
                                    // nothing to do...
                                }

                                // This is the weekend-night chain GetSchedules writes; it is
                                // folded into one Friday entry with Friday's start and Sunday's
                                // end. For example, Friday 22:00 and Sunday 06:00 give slider
                                // values -2 and 6, hence [22:00, 0, 0, 06:00]. If the next two
                                // entries do not match, nothing is added for this Friday.
                                if (scheduleNextPlusOne.DateTiming.getDate_calendar_date() == (int)DateValue.Saturday && scheduleNextPlusTwo.DateTiming.getDate_calendar_date() == (int)DateValue.Sunday)
                                {
                                    valueStart = range.Item1;
                                    valueEnd = GetSliderValueFromDateTiming(scheduleNextPlusTwo.DateTiming).Item2;
                                    weekEndRange.Add(new Tuple<double, double>(valueStart, valueEnd));
                                    weekDateTimingGroup.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Friday, IntervalDefinition(valueStart, valueEnd, schedule.DateTiming.getDate_timing_one_start(), scheduleNextPlusTwo.DateTiming.getDate_timing_one_end())));
                                    // With the loop's own i++, this moves past the Saturday and
                                    // Sunday entries just consumed.
                                    i = i + 2; // to skip the next 
                                }
                                break;
                            case (int)DateValue.From_Monday_To_Friday:
                                valueStart = range.Item1;
                                valueEnd = range.Item2;
                                weekRange.Add(new Tuple<double, double>(valueStart, valueEnd));
                                weekDateTimingGroup.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.From_Monday_To_Friday, IntervalDefinition(valueStart, valueEnd, schedule.DateTiming.getDate_timing_one_start(), schedule.DateTiming.getDate_timing_one_end())));
                                break;
                            case (int)DateValue.Monday_From_Tuesday_To_Friday:
                                valueStart = range.Item1;
                                valueEnd = range.Item2;
                                weekRange.Add(new Tuple<double, double>(valueStart, valueEnd));
                                weekDateTimingGroup.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Monday_From_Tuesday_To_Friday, IntervalDefinition(valueStart, valueEnd, schedule.DateTiming.getDate_timing_one_start(), schedule.DateTiming.getDate_timing_one_end())));
                                break;
                            case (int)DateValue.Sunday:
                                try
                                {
                                    scheduleNextPlusOne = schedules.ElementAtOrDefault(i + 1);
                                    scheduleNextPlusTwo = schedules.ElementAtOrDefault(i + 2);
                                }
                                catch (Exception)
                                {
                                    // nothing to do...
                                }

                                // The weekday-night chain (Sunday, Monday to Thursday, Friday) is
                                // folded the same way into one Sunday entry, using Sunday's start
                                // and Friday's end.
                                if (scheduleNextPlusOne.DateTiming.getDate_calendar_date() == (int)DateValue.From_Monday_To_Thursday && scheduleNextPlusTwo.DateTiming.getDate_calendar_date() == (int)DateValue.Friday)
                                {
                                    valueStart = range.Item1;
                                    valueEnd = GetSliderValueFromDateTiming(scheduleNextPlusTwo.DateTiming).Item2;
                                    weekRange.Add(new Tuple<double, double>(valueStart, valueEnd));
                                    weekDateTimingGroup.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Sunday, IntervalDefinition(valueStart, valueEnd, schedule.DateTiming.getDate_timing_one_start(), scheduleNextPlusTwo.DateTiming.getDate_timing_one_end())));
                                    i = i + 2; // to skip the next 
                                }
                                break;
                            case (int)DateValue.Daily:
                                valueStart = range.Item1;
                                valueEnd = range.Item2;
                                // Item4 is the second timing's end, which is where a crossing
                                // daily interval keeps its end.
                                valueEndOne = range.Item3;
                                valueEnd = range.Item4;
                                // A negative start with a positive second end is the crossing
                                // layout [start, 0, 0, end], so the entry is rebuilt from timing
                                // one's start and timing two's end. Otherwise, timing one alone
                                // describes the interval.
                                if (valueStart < 0 && valueEnd > 0)
                                {
                                    valueStart = range.Item1;
                                    valueEnd = range.Item4;
                                    weekDateTimingGroup.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Daily, IntervalDefinition(valueStart, valueEnd, schedule.DateTiming.getDate_timing_one_start(), schedule.DateTiming.getDate_timing_two_end())));
                                    dailyRange.Add(new Tuple<double, double>(valueStart, valueEnd));
                                }
                                else
                                {
                                    valueStart = range.Item1;
                                    valueEnd = range.Item2;
                                    weekDateTimingGroup.Add(new KeyValuePair<int, TimeSpan[]>((int)DateValue.Daily, IntervalDefinition(valueStart, valueEnd, schedule.DateTiming.getDate_timing_one_start(), schedule.DateTiming.getDate_timing_one_end())));
                                    dailyRange.Add(new Tuple<double, double>(valueStart, valueEnd));
                                }
                                break;
                        }
                    }
                    else // special days...
                    {
                        // Stored special days carry only month and day, so the next occurrence
                        // from today is used. The four time strings are parsed in slot order
                        // without further change.
                        var date = GetNextDate(schedule.DateTiming.getDate_calendar_month(), schedule.DateTiming.getDate_calendar_date());
                        var dateTimingOneStart = schedule.DateTiming.getDate_timing_one_start();
                        var dateTimingOneEnd = schedule.DateTiming.getDate_timing_one_end();
                        var dateTimingTwoStart = schedule.DateTiming.getDate_timing_two_start();
                        var dateTimingTwoEnd = schedule.DateTiming.getDate_timing_two_end();

                        specialDays.Add(new KeyValuePair<DateTime, TimeSpan[]>(date, new TimeSpan[] { new TimeSpan(Convert.ToInt32(dateTimingOneStart.Split(':')[0]), Convert.ToInt32(dateTimingOneStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(dateTimingOneEnd.Split(':')[0]), Convert.ToInt32(dateTimingOneEnd.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(dateTimingTwoStart.Split(':')[0]), Convert.ToInt32(dateTimingTwoStart.Split(':')[1]), 0), new TimeSpan(Convert.ToInt32(dateTimingTwoEnd.Split(':')[0]), Convert.ToInt32(dateTimingTwoEnd.Split(':')[1]), 0) }));
                    }
                }
                catch (Exception)
                {
                }
            }
            // Kept as the switches give them: [id, group, month, date, then hour and minute of each time]
            foreach (KeyValuePair<int, TimeSpan[]> week in weekDateTimingGroup)
            {
                // Each entry packs into 4 header bytes plus an hour byte and a minute byte for
                // each of the four TimeSpans, 12 bytes in all. A zero month marks it as weekly,
                // which GetTimeSpan and the loop above test.
                scheduleInfo.WeekDateTimingGroups.Add(new DateTimingGroup(new byte[] { 0, 0, 0, (byte)week.Key }.Concat(week.Value.SelectMany(t => new[] { (byte)t.Hours, (byte)t.Minutes })).ToArray()));
            }
            foreach (KeyValuePair<DateTime, TimeSpan[]> special in specialDays)
            {
                // The year of the chosen date is not packed. GetNextDate works it out again
                // whenever the group is read.
                scheduleInfo.SpecialDaysDateTimingGroups.Add(new DateTimingGroup(new byte[] { 0, 0, (byte)special.Key.Month, (byte)special.Key.Day }.Concat(special.Value.SelectMany(t => new[] { (byte)t.Hours, (byte)t.Minutes })).ToArray()));
            }
            return scheduleInfo;
        }

        public static void GetCalendarMode(ScheduleInfo scheduleInfo)
        {
            // The mode comes from the first weekly group alone: Daily if its code is Daily,
            // otherwise week and weekend. Special days are chosen only when there is no weekly
            // group.
            if (scheduleInfo.WeekDateTimingGroups.Count > 0)
            {
                if (scheduleInfo.WeekDateTimingGroups[0].getDate_calendar_date() == (int)DateValue.Daily)
                {
                    scheduleInfo.CalendarModeSelected = CalendarMode.Daily;
                }
                else
                {
                    scheduleInfo.CalendarModeSelected = CalendarMode.WeekWeekend;
                }
            }
            else if (scheduleInfo.SpecialDaysDateTimingGroups.Count > 0)
            {
                scheduleInfo.CalendarModeSelected = CalendarMode.SpecialDays;
            }
            else
            {
                scheduleInfo.CalendarModeSelected = CalendarMode.None;
            }
        }

        /// <summary>
        /// ColumnDefinition defaults to a star width, so the two columns split the width equally.
        /// Cancel goes in the left column and OK in the right.
        /// </summary>
        public static Grid GetNewGrid(Button btnOk, Button btnCancel)
        {
            Grid grid = new Grid();
            ColumnDefinition col1 = new ColumnDefinition();
            ColumnDefinition col2 = new ColumnDefinition();
            grid.ColumnDefinitions.Add(col1);
            grid.ColumnDefinitions.Add(col2);

            Grid.SetColumn(btnCancel, 0);
            Grid.SetColumn(btnOk, 1);
            grid.Children.Add(btnCancel);
            grid.Children.Add(btnOk);
            return grid;
        }

        /// <summary>
        /// Styles the picker and installs the given grid, usually from GetNewGrid, as a footer 70
        /// units high. A bold, centred, localized label becomes its header.
        /// </summary>
        public static void SetTimePicker(CustomTimePicker picker, Grid grid)
        {
            picker.BorderColor = SwitchColor.ButtonDarkBlue;
            picker.ColumnHeaderTextColor = SwitchColor.ButtonDarkBlue;
            picker.SelectedItemTextColor = SwitchColor.ButtonDarkBlue;
            picker.ColumnHeaderBackgroundColor = SwitchColor.ButtonDarkBlue;
            picker.FooterView = grid;
            picker.BackgroundColor = Color.White;
            picker.SelectionBackgroundColor = Color.White;
            picker.HeaderBackgroundColor = Color.White;
            picker.FooterHeight = 70;
            var headerGrid = new Grid();
            headerGrid.Children.Add(

                new Label
                {
                    Text = LocalizedStrings.General_ChooseSchedule,
                    HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                    VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                    FontSize = 12.0,
                    FontAttributes = FontAttributes.Bold
                });
            picker.HeaderView = headerGrid;
        }
    }
}
