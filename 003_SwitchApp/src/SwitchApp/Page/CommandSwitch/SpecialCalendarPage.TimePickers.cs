using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfRangeSlider.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Syncfusion.SfRangeSlider.XForms;
using SwitchApp.Control;
using SwitchApp.Localization;
using SwitchApp.Tools;
using SwitchApp.Tools.Style;
using SwitchApp.ViewModel;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using ZXing;
using PCLStorage;
using Syncfusion.XForms.Pickers;
using Rg.Plugins.Popup.Extensions;

namespace SwitchApp.Page.CommandSwitch
{
	public partial class SpecialCalendarPage : Xamarin.Forms.ContentPage
	{

        /// <summary>
        /// Builds an OK/Cancel footer for each of the four time pickers and configures both sliders
        /// with the same labels, bounds, step and full-span starting range. Each slider's m_last
        /// start and end fields are set to match its range.
        /// </summary>
        void SetControlsProperties()
        {

            // Each picker gets its own pair of buttons, because every OK handler writes to a
            // different start or end button and slider.
            Button pcStOK = new Button { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcStOK.Clicked += BtnSt01Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcStOK, Styler.ButtonStyle.Blue);

            Button pcStCancel = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcStCancel.Clicked += BtnSt01Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcStCancel, Styler.ButtonStyle.Black);
            // The OK and Cancel buttons are placed in one grid, which SetTimePicker then attaches
            // to the picker.
            Grid gridSt = Utils.GetNewGrid(pcStOK, pcStCancel);

            Utils.SetTimePicker(pcSt01, gridSt);

            Button pcEnOK = new Button { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcEnOK.Clicked += BtnEn01Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcEnOK, Styler.ButtonStyle.Blue);

            Button pcEnCancel = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcEnCancel.Clicked += BtnEn01Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcEnCancel, Styler.ButtonStyle.Black);
            Grid gridEn = Utils.GetNewGrid(pcEnOK, pcEnCancel);

            Utils.SetTimePicker(pcEn01, gridEn);

            Button pcSt2OK = new Button { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcSt2OK.Clicked += BtnSt02Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcSt2OK, Styler.ButtonStyle.Blue);

            Button pcSt2Cancel = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcSt2Cancel.Clicked += BtnSt02Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcSt2Cancel, Styler.ButtonStyle.Black);
            Grid gridSt2 = Utils.GetNewGrid(pcSt2OK, pcSt2Cancel);

            Utils.SetTimePicker(pcSt02, gridSt2);

            Button pcEn2OK = new Button { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcEn2OK.Clicked += BtnEn02Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcEn2OK, Styler.ButtonStyle.Blue);

            Button pcEn2Cancel = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcEn2Cancel.Clicked += BtnEn02Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcEn2Cancel, Styler.ButtonStyle.Black);
            Grid gridEn2 = Utils.GetNewGrid(pcEn2OK, pcEn2Cancel);

            Utils.SetTimePicker(pcEn02, gridEn2);



            // There are 25 tick labels, one for each whole value from -8 to 16. Only three have
            // text: the two ends, both shown as "16h" because -8 wraps to 16:00 (24 - 8), and 0,
            // which is midnight.
            customCollection = new ObservableCollection<Items>();
            customCollection.Add(new Items { Label = "16h", Value = -8 });
            customCollection.Add(new Items { Label = "", Value = -7 });
            customCollection.Add(new Items { Label = "", Value = -6 });
            customCollection.Add(new Items { Label = "", Value = -5 });
            customCollection.Add(new Items { Label = "", Value = -4 });
            customCollection.Add(new Items { Label = "", Value = -3 });
            customCollection.Add(new Items { Label = "", Value = -2 });
            customCollection.Add(new Items { Label = "", Value = -1 });
            customCollection.Add(new Items { Label = LocalizedStrings.General_Midnight, Value = 0 });
            customCollection.Add(new Items { Label = "", Value = 1 });
            customCollection.Add(new Items { Label = "", Value = 2 });
            customCollection.Add(new Items { Label = "", Value = 3 });
            customCollection.Add(new Items { Label = "", Value = 4 });
            customCollection.Add(new Items { Label = "", Value = 5 });
            customCollection.Add(new Items { Label = "", Value = 6 });
            customCollection.Add(new Items { Label = "", Value = 7 });
            customCollection.Add(new Items { Label = "", Value = 8 });
            customCollection.Add(new Items { Label = "", Value = 9 });
            customCollection.Add(new Items { Label = "", Value = 10 });
            customCollection.Add(new Items { Label = "", Value = 11 });
            customCollection.Add(new Items { Label = "", Value = 12 });
            customCollection.Add(new Items { Label = "", Value = 13 });
            customCollection.Add(new Items { Label = "", Value = 14 });
            customCollection.Add(new Items { Label = "", Value = 15 });
            customCollection.Add(new Items { Label = "16h", Value = 16 });

            // Both sliders share one label collection, so any change to it shows on both sliders.
            rangeSlider1.CustomLabels = customCollection;
            rangeSlider2.CustomLabels = customCollection;

            // The span of 24 units covers 16:00 on one day to 16:00 on the next, with midnight at
            // 0.
            rangeSlider1.Minimum = -8;
            rangeSlider1.Maximum = 16;
            rangeSlider1.SnapsTo = SnapsTo.StepValues;
            // A step of 0.5 makes each snap position a half hour, which IntervalDefinitionTimeSpan
            // turns into a minute value of either 00 or 30.
            rangeSlider1.StepFrequency = 0.5;
            rangeSlider1.ShowValueLabel = false;
            rangeSlider1.ToolTipPlacement = ToolTipPlacement.TopLeft;
            rangeSlider1.TickPlacement = TickPlacement.BottomRight;
            rangeSlider1.ToolTipTextColor = Color.Red;
            rangeSlider1.ShowRange = true;
            // The range starts at the full span, which is the same position the delete handlers
            // reset to.
            rangeSlider1.RangeStart = -8;
            rangeSlider1.RangeEnd = 16;

            rangeSlider2.Minimum = -8;
            rangeSlider2.Maximum = 16;
            rangeSlider2.SnapsTo = SnapsTo.StepValues;
            rangeSlider2.StepFrequency = 0.5;
            rangeSlider2.ShowValueLabel = false;
            rangeSlider2.ToolTipPlacement = ToolTipPlacement.TopLeft;
            rangeSlider2.TickPlacement = TickPlacement.BottomRight;
            rangeSlider2.ToolTipTextColor = Color.Red;
            rangeSlider2.ShowRange = true;
            rangeSlider2.RangeStart = -8;
            rangeSlider2.RangeEnd = 16;

            rangeSlider2.TickFrequency = 1;
            // Removing the handler before adding it keeps exactly one subscription if this method
            // runs more than once.
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
            rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;

            rangeSlider1.TickFrequency = 1;
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;

            rangeSlider1.ShowCustomLabel = true;
            rangeSlider2.ShowCustomLabel = true;
            rangeSlider1.IsEnabled = true;
            rangeSlider2.IsEnabled = true;
            rangeSlider1.Opacity = 1;
            rangeSlider2.Opacity = 1;
            // The slider handlers update a button only when the reported edge differs from these
            // stored values, so they must match the initial range.
            m_lastRangeSlider1Start = -8;
            m_lastRangeSlider1End = 16;
            m_lastRangeSlider2Start = -8;
            m_lastRangeSlider2End = 16;
        }



        /// <summary>
        /// Each Cancel button only closes its own picker. No button text, slider or schedule
        /// changes.
        /// </summary>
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
        /// Stores the four window texts for the selected date, and does nothing when no date is
        /// selected. Utils.IntervalDefinition turns the texts into a TimeSpan array. A date already
        /// in programmedSchedules is overwritten there; otherwise the date is updated or added in
        /// newSchedules, so a date is never written to both. Then the update flag is set and the
        /// calendar cells are restyled.
        /// </summary>
        private void AddOrUpadateSchedule(string strStart01, string strEnd01, string strStart02, string strEnd02)
        {
            if (currentProgrammedDateSelected.HasValue)
            {
                DateTime date = currentProgrammedDateSelected.Value;
                TimeSpan[] toBeAdded = Utils.IntervalDefinition(strStart01, strEnd01, strStart02, strEnd02);
                if (programmedSchedules.ContainsKey(date))
                {
                    programmedSchedules[date] = toBeAdded;
                }
                else if (newSchedules.ContainsKey(currentProgrammedDateSelected.Value))
                {
                    newSchedules[date] = toBeAdded;
                }
                else
                {
                    newSchedules.Add(date, toBeAdded);
                }
                isUpdateNeeded = true;
                styleCalendarCells();
            }
        }


        /// <summary>
        /// The picker is closed right away, while the queued work on the main thread runs later.
        /// That work detaches the slider handler, sets the start text and slider position, records
        /// the new position, reattaches the handler, and saves only when both ends of window 1 have
        /// text.
        /// </summary>
        void BtnSt01Ok_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
                // GetPickerValues returns an empty string when the selection cannot be read. Then
                // the save check below fails and nothing is stored.
                btSt01.Text = GetPickerValues((Collection<object>)pcSt01.SelectedItem);
                var tupleTime = GetPickerValuesDouble((Collection<object>)pcSt01.SelectedItem);
                // The hour and fractional minute are added to get the slider position; for
                // example, 20:30 gives -4 + 0.5 = -3.5.
                rangeSlider1.RangeStart = tupleTime.Item1 + tupleTime.Item2;
                // The slider handler is detached while RangeStart is set, so m_last is updated
                // here directly. Without this, the next drag would see a stale start value and
                // overwrite this start.
                m_lastRangeSlider1Start = (float)(tupleTime.Item1 + tupleTime.Item2);
                rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;

                if (!string.IsNullOrEmpty(btSt01.Text) && !string.IsNullOrEmpty(btEn01.Text))
                {
                    AddOrUpadateSchedule(btSt01.Text, btEn01.Text, btSt02.Text, btEn02.Text);
                }
            });
            pcSt01.IsOpen = false;
        }

        /// <summary>
        /// Works the same as the window 1 OK handler, but for the start of window 2 on
        /// rangeSlider2. It saves only when both ends of window 2 have text.
        /// </summary>
        void BtnSt02Ok_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
                btSt02.Text = GetPickerValues((Collection<object>)pcSt02.SelectedItem);
                var tupleTime = GetPickerValuesDouble((Collection<object>)pcSt02.SelectedItem);
                rangeSlider2.RangeStart = tupleTime.Item1 + tupleTime.Item2;
                m_lastRangeSlider2Start = (float)(tupleTime.Item1 + tupleTime.Item2);
                rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;

                if (!string.IsNullOrEmpty(btSt02.Text) && !string.IsNullOrEmpty(btEn02.Text))
                {
                    AddOrUpadateSchedule(btSt01.Text, btEn01.Text, btSt02.Text, btEn02.Text);
                }
            });
            pcSt02.IsOpen = false;
        }

        /// <summary>
        /// Works the same as the start handler, but sets the end of window 1 through RangeEnd and
        /// m_lastRangeSlider1End.
        /// </summary>
        void BtnEn01Ok_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
                btEn01.Text = GetPickerValues((Collection<object>)pcEn01.SelectedItem);
                var tupleTime = GetPickerValuesDouble((Collection<object>)pcEn01.SelectedItem);
                rangeSlider1.RangeEnd = tupleTime.Item1 + tupleTime.Item2;
                m_lastRangeSlider1End = (float)(tupleTime.Item1 + tupleTime.Item2);
                rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;

                if (!string.IsNullOrEmpty(btSt01.Text) && !string.IsNullOrEmpty(btEn01.Text))
                {
                    AddOrUpadateSchedule(btSt01.Text, btEn01.Text, btSt02.Text, btEn02.Text);
                }
            });
            pcEn01.IsOpen = false;
        }

        /// <summary>
        /// Sets the end of window 2 on rangeSlider2 and saves once both ends of window 2 have text.
        /// </summary>
        void BtnEn02Ok_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
                btEn02.Text = GetPickerValues((Collection<object>)pcEn02.SelectedItem);
                var tupleTime = GetPickerValuesDouble((Collection<object>)pcEn02.SelectedItem);
                rangeSlider2.RangeEnd = tupleTime.Item1 + tupleTime.Item2;
                m_lastRangeSlider2End = (float)(tupleTime.Item1 + tupleTime.Item2);
                rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;

                if (!string.IsNullOrEmpty(btSt02.Text) && !string.IsNullOrEmpty(btEn02.Text))
                {
                    AddOrUpadateSchedule(btSt01.Text, btEn01.Text, btSt02.Text, btEn02.Text);
                }
            });
            pcEn02.IsOpen = false;
        }

        /// <summary>
        /// Runs while window 1's slider is dragged. It rewrites only the edge that moved since the
        /// last event, compared with the m_last fields, so the other edge's text stays as it was.
        /// It also pushes the new time to the view model, where index 1 means start and index 2
        /// means end of window 1.
        /// </summary>
        void RangeSlider1_RangeChanging(object sender, Syncfusion.SfRangeSlider.XForms.RangeEventArgs e)
        {
            // The converted tuple holds the start hour and minute, then the end hour and minute.
            // For example, (-8, 16.5) gives 16:00 and 16:30.
            var tuple = IntervalDefinitionTimeSpan(e.Start, e.End);
            if(e.Start != m_lastRangeSlider1Start)
            {
                btSt01.Text = string.Format("{0}:{1}", tuple.Item1.ToString("00"), tuple.Item2.ToString("00"));
                m_lastRangeSlider1Start = e.Start;

                (BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item1.ToString("00"), tuple.Item2.ToString("00"), 1);
            }

            if (e.End != m_lastRangeSlider1End)
            {
                btEn01.Text = string.Format("{0}:{1}", tuple.Item3.ToString("00"), tuple.Item4.ToString("00"));
                m_lastRangeSlider1End = e.End;

                (BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item3.ToString("00"), tuple.Item4.ToString("00"), 2);
            }

            // All four texts are passed, so window 2's values are saved again along with window 1.
            if (!string.IsNullOrEmpty(btSt01.Text) && !string.IsNullOrEmpty(btEn01.Text))
            {
                AddOrUpadateSchedule(btSt01.Text, btEn01.Text, btSt02.Text, btEn02.Text);
            }
        }

        /// <summary>
        /// Same as the window 1 slider handler, but for window 2. It uses view model indexes 3 for
        /// start and 4 for end.
        /// </summary>
        void RangeSlider2_RangeChanging(object sender, Syncfusion.SfRangeSlider.XForms.RangeEventArgs e)
        {
            var tuple = IntervalDefinitionTimeSpan(e.Start, e.End);
            if (e.Start != m_lastRangeSlider2Start)
            {
                btSt02.Text = string.Format("{0}:{1}", tuple.Item1.ToString("00"), tuple.Item2.ToString("00"));
                m_lastRangeSlider2Start = e.Start;

                (BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item1.ToString("00"), tuple.Item2.ToString("00"), 3);
            }

            if (e.End != m_lastRangeSlider2End)
            {
                btEn02.Text = string.Format("{0}:{1}", tuple.Item3.ToString("00"), tuple.Item4.ToString("00"));
                m_lastRangeSlider2End = e.End;

                (BindingContext as DateTimeViewModel).SetTimePicker(tuple.Item3.ToString("00"), tuple.Item4.ToString("00"), 4);
            }

            if (!string.IsNullOrEmpty(btSt02.Text) && !string.IsNullOrEmpty(btEn02.Text))
            {
                AddOrUpadateSchedule(btSt01.Text, btEn01.Text, btSt02.Text, btEn02.Text);
            }
        }

        /// <summary>
        /// Turns two slider positions into clock hours and minutes. A negative position wraps to
        /// the evening: -0.5 floors to -1, which gives 24 - 1 = 23 and 30 minutes, so 23:30. A
        /// position of -8 gives 16:00. Any non-zero fraction becomes 30 minutes, and a whole number
        /// becomes 0 minutes.
        /// </summary>
        private Tuple<int, int, int, int> IntervalDefinitionTimeSpan(double startValue, double endValue)
        {
            int startValueH = 0;
            int startValueM = 0;
            int endValueH = 0;
            int endValueM = 0;

            if (startValue < 0)
            {
                startValueH = 24 - Math.Abs(Convert.ToInt32(Math.Floor(startValue)));
            }
            else
            {
                startValueH = Convert.ToInt32(Math.Floor(startValue));
            }

            // For negative values, % keeps the sign (-0.5 % 1 is -0.5), so this test also detects
            // half hours below zero.
            if (startValue % 1 != 0)
            {
                startValueM = 30;
            }

            if (endValue < 0)
            {
                endValueH = 24 - Math.Abs(Convert.ToInt32(Math.Floor(endValue)));
            }
            else
            {
                endValueH = Convert.ToInt32(Math.Floor(endValue));
            }

            if (endValue % 1 != 0)
            {
                endValueM = 30;
            }

            return new Tuple<int, int, int, int>(startValueH, startValueM, endValueH, endValueM);
        }

        /// <summary>
        /// Formats the first two selected picker items as "hour:minute", using each item's ToString
        /// as is. Any exception, such as a selection with fewer than two items, returns an empty
        /// string instead.
        /// </summary>
        string GetPickerValues(Collection<object> newValue)
        {
            try
            {
                List<object> values = newValue.ToList();

                var H = values[0].ToString();
                var M = values[1].ToString();
                return string.Format("{0}:{1}", H, M);
            }
            catch (Exception)
            { 
            }
            return string.Empty;
        }


        /// <summary>
        /// Turns a picker selection into a slider position as the sum of an hour part and a minute
        /// part. Hours from 17 to 23 become negative offsets from midnight, so 20 becomes (24 - 20)
        /// * -1 = -4. Hours up to 16 stay as they are, and 15 minutes becomes 0.25.
        /// </summary>
        Tuple<double, double> GetPickerValuesDouble(Collection<object> newValue)
        {
            List<object> values = newValue.ToList();
            double dblHour = Convert.ToDouble(values[0]);
            double dblMinute = Convert.ToDouble(values[1]);

            double hourDivision = 24.0 - Convert.ToDouble(values[0]);

            // 16 is excluded, so 16:00 goes to the right end of the slider (16), not the left end
            // (-8).
            if(dblHour > 16 && dblHour < 24)
            {
                hourDivision = (24 - Convert.ToInt32(dblHour)) * -1;
            }
            else
            {
                hourDivision = dblHour;
            }
            double minuteDivision = Convert.ToDouble(values[1]) / 60.0;
            
            return new Tuple<double, double>(hourDivision, minuteDivision);
        }

       /* ---------------------  Tapped HEURE DEBUT (schedule 1)---------------------- */
        void btSt01_Clicked(object sender, EventArgs e)
        {
            // Each tapped time button toggles the picker for its own start or end value.
            pcSt01.IsOpen = !pcSt01.IsOpen;
        }

        /* ---------------------  Tapped HEURE DEBUT (schedule 2)---------------------- */
        void btSt02_Clicked(object sender, EventArgs e)
        {
            pcSt02.IsOpen = !pcSt02.IsOpen;
        }

        /* ---------------------  Tapped HEURE FIN (schedule 1)---------------------- */
        void btEn01_Clicked(object sender, EventArgs e)
        {
            pcEn01.IsOpen = !pcEn01.IsOpen;
        }

        /* ---------------------  Tapped HEURE FIN (schedule 2)---------------------- */
        void btEn02_Clicked(object sender, EventArgs e)
        {
            pcEn02.IsOpen = !pcEn02.IsOpen;
        }

        /* ---------------------  Tapped delete schedule nuber one ---------------------- */
        void onDel1Tapped(object sender, EventArgs e)
        {
            // Both slider handlers are detached so that resetting the range does not fire
            // RangeChanging and save the cleared window again.
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
            rangeSlider1.RangeStart = -8;
            rangeSlider1.RangeEnd = 16;
            m_lastRangeSlider1Start = -8;
            m_lastRangeSlider1End = 16;
            btSt01.Text = "";
            btEn01.Text = "";
            // The remaining window's texts are passed so the stored entry can either keep window 2
            // or be removed.
            RemoveScheduleIfClean(1, btSt02.Text, btEn02.Text);
            // Removing before adding again leaves exactly one subscription per slider, even if the
            // handler was already attached.
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
            rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;
        }

        /* ---------------------  Tapped delete schedule number two ---------------------- */
        void onDel2Tapped(object sender, EventArgs e)
        {
            // Mirrors onDel1Tapped for window 2. It resets rangeSlider2 to the full span, clears
            // its texts, and keeps window 1 if window 1 is still set.
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
            rangeSlider2.RangeStart = -8;
            rangeSlider2.RangeEnd = 16;
            m_lastRangeSlider2Start = -8;
            m_lastRangeSlider2End = 16;
            btSt02.Text = "";
            btEn02.Text = "";
            RemoveScheduleIfClean(2, btSt01.Text, btEn01.Text);
            rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
            rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;
        }

        /// <summary>
        /// Looks for the selected date in programmedSchedules first, then in newSchedules, and
        /// updates whichever holds it. If neither holds it, the calendar is still restyled; if no
        /// date is selected, the method returns before restyling.
        /// </summary>
        private void RemoveScheduleIfClean(int index, string strStart, string strEnd)
        {
            if (!currentProgrammedDateSelected.HasValue)
            {
                return;
            }
            DateTime date = currentProgrammedDateSelected.Value;
            if (programmedSchedules.ContainsKey(date))
            {
                RemoveOrSetTimeSpan(programmedSchedules, date, strStart, strEnd, index);
            }
            else if (newSchedules.ContainsKey(currentProgrammedDateSelected.Value))
            {
                RemoveOrSetTimeSpan(newSchedules, date, strStart, strEnd, index);
            }

            styleCalendarCells();
        }

        /// <summary>
        /// When the remaining window has no start or end, the whole date entry is removed.
        /// Otherwise the array is rebuilt in the order start 1, end 1, start 2, end 2, with the
        /// deleted window's slots set to zero. For example, deleting window 1 while window 2 is
        /// 18:30 to 22:00 stores [0:00, 0:00, 18:30, 22:00].
        /// </summary>
        private void RemoveOrSetTimeSpan(Dictionary<DateTime, TimeSpan[]> schedules, DateTime date, string strStart, string strEnd, int index)
        {
            if(strStart == "" || strEnd == "")
            {
                schedules.Remove(date);
            }
            else
            {
                TimeSpan[] intervalTimesSpans = null;

                switch (index)
                {
                    case 1:
                        // Index 1 means window 1 was deleted, so strStart and strEnd hold window
                        // 2's times and go into the last two slots.
                        intervalTimesSpans = new TimeSpan[]{ new TimeSpan(0,0,0), new TimeSpan(0, 0, 0),
                            new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0),
                            new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0) };
                        break;
                    case 2:
                        intervalTimesSpans = new TimeSpan[]{ new TimeSpan(Convert.ToInt32(strStart.Split(':')[0]), Convert.ToInt32(strStart.Split(':')[1]), 0),
                        new TimeSpan(Convert.ToInt32(strEnd.Split(':')[0]), Convert.ToInt32(strEnd.Split(':')[1]), 0),
                        new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0) };
                        break;
                }
                schedules[date] = intervalTimesSpans;  // We just change timesLots, rest we keep
            }
            

            // The update flag is set in both branches, because removing a date is also a change
            // that must be reported.
            isUpdateNeeded = true;
        }

        /// <summary>
        /// Calls ResetTimespan on every month change. It stores the new month and restyles the
        /// calendar only when the month number differs from currentMonth.
        /// </summary>
        void onMonthChanged(object sender, MonthChangedEventArgs args)
        {
            ResetTimespan();
            DateTime date = args.args.CurrentValue;
            date = date.Date;
            if (date.Month != currentMonth.Month)
            {
                currentMonth = args.args.CurrentValue.Date;
                styleCalendarCells();
            }
        }

        /// <summary>
        /// Any switch of view mode is set straight back to month view, so the calendar always stays
        /// in month view.
        /// </summary>
        void onViewModeChanged(object sender, ViewModeChangedEventArgs args)
        {
            args.Calendar.ViewMode = ViewMode.MonthView;
        }
    }
}
