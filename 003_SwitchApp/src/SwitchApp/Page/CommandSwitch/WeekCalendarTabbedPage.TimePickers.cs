/*
 * Sets up and runs eight time pickers and four range sliders on the week calendar page, then keeps
 * each pair of pickers in step with one slider. SetControlsProperties gives every picker an
 * OK/Cancel footer, gives all four sliders one shared label collection and a full -8 to 16 range,
 * and sets the m_lastRangeSliderNStart/End fields to those same bounds. Picker pcStNN and pcEnNN
 * both feed rangeSliderN: OK reads the picked time into the matching btStNN/btEnNN text, the
 * slider's start or end, and the m_last field. Cancel only closes the picker, and the bt*_Clicked
 * handlers open or close it.
 */
using System;
using System.Collections.ObjectModel;
using SwitchApp.Localization;
using SwitchApp.Tools;
using SwitchApp.Tools.Style;
using Syncfusion.SfPicker.XForms;
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SwitchApp.Page.CommandSwitch
{
    public partial class WeekCalendarTabbedPage : ContentPage
    {
        /// <summary>
        /// Builds everything the handlers below depend on: the footer buttons that raise the
        /// OK/Cancel events, and the slider range and m_last fields that the OK handlers later
        /// overwrite. Each of the eight picker blocks below repeats the same steps, changing only
        /// the picker and its two handlers.
        /// </summary>
        private void SetControlsProperties()
        {
            // TimePicker Start 1
            var pcSt01OkButton = new Button
            { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            // The OK button is hooked to the handler that copies the selection into btSt01 and the
            // start of rangeSlider1.
            pcSt01OkButton.Clicked += BtnSt01Ok_Clicked;
            // Styler is applied after Text and TextColor are set in the initializer, so whatever
            // MakeupButton sets for the Blue style is applied last.
            Styler.GetInstance().MakeupButton(pcSt01OkButton, Styler.ButtonStyle.Blue);
            var pcSt01CancelButton = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcSt01CancelButton.Clicked += BtnSt01Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcSt01CancelButton, Styler.ButtonStyle.Black);
            // Utils.GetNewGrid gets the OK and Cancel buttons in that argument order, and
            // Utils.SetTimePicker attaches the grid to pcSt01. This is the only place where the
            // two buttons, and so their handlers, are linked to the picker.
            var grid1 = Utils.GetNewGrid(pcSt01OkButton, pcSt01CancelButton);
            Utils.SetTimePicker(pcSt01, grid1);
            
            // TimePicker End 1
            var pcEn01OkButton = new Button
            { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcEn01OkButton.Clicked += BtnEn01Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcEn01OkButton, Styler.ButtonStyle.Blue);
            var pcEn01CancelButton = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcEn01CancelButton.Clicked += BtnEn01Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcEn01CancelButton, Styler.ButtonStyle.Black);
            var grid2 = Utils.GetNewGrid(pcEn01OkButton, pcEn01CancelButton);
            // The end-time pickers use the same layout, but their OK handlers move RangeEnd
            // instead of RangeStart on the slider of the same number.
            Utils.SetTimePicker(pcEn01, grid2);
            
            // TimePicker Start 2
            var pcSt02OkButton = new Button
            { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcSt02OkButton.Clicked += BtnSt02Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcSt02OkButton, Styler.ButtonStyle.Blue);
            var pcSt02CancelButton = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcSt02CancelButton.Clicked += BtnSt02Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcSt02CancelButton, Styler.ButtonStyle.Black);
            var grid3 = Utils.GetNewGrid(pcSt02OkButton, pcSt02CancelButton);
            // Second start picker, whose OK handler writes to btSt02 and the start of
            // rangeSlider2.
            Utils.SetTimePicker(pcSt02, grid3);
            
            // TimePicker End 2
            var pcEn02OkButton = new Button
            { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcEn02OkButton.Clicked += BtnEn02Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcEn02OkButton, Styler.ButtonStyle.Blue);
            var pcEn02CancelButton = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcEn02CancelButton.Clicked += BtnEn02Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcEn02CancelButton, Styler.ButtonStyle.Black);
            var grid4 = Utils.GetNewGrid(pcEn02OkButton, pcEn02CancelButton);
            // Second end picker, whose OK handler writes to btEn02 and the end of rangeSlider2.
            Utils.SetTimePicker(pcEn02, grid4);
            
            // TimePicker Start 3
            var pcSt03OkButton = new Button
            { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcSt03OkButton.Clicked += BtnSt03Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcSt03OkButton, Styler.ButtonStyle.Blue);
            var pcSt03CancelButton = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcSt03CancelButton.Clicked += BtnSt03Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcSt03CancelButton, Styler.ButtonStyle.Black);
            var grid5 = Utils.GetNewGrid(pcSt03OkButton, pcSt03CancelButton);
            // Third start picker, tied to btSt03 and rangeSlider3.
            Utils.SetTimePicker(pcSt03, grid5);
            // TimePicker End 3
            var pcEn03OkButton = new Button
            { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcEn03OkButton.Clicked += BtnEn03Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcEn03OkButton, Styler.ButtonStyle.Blue);
            var pcEn03CancelButton = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcEn03CancelButton.Clicked += BtnEn03Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcEn03CancelButton, Styler.ButtonStyle.Black);
            var grid6 = Utils.GetNewGrid(pcEn03OkButton, pcEn03CancelButton);
            // Third end picker, tied to btEn03 and rangeSlider3.
            Utils.SetTimePicker(pcEn03, grid6);
            // TimePicker Start 4
            var pcSt04OkButton = new Button
            { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcSt04OkButton.Clicked += BtnSt04Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcSt04OkButton, Styler.ButtonStyle.Blue);
            var pcSt04CancelButton = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcSt04CancelButton.Clicked += BtnSt04Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcSt04CancelButton, Styler.ButtonStyle.Black);
            var grid7 = Utils.GetNewGrid(pcSt04OkButton, pcSt04CancelButton);
            // Fourth start picker, tied to btSt04 and rangeSlider4.
            Utils.SetTimePicker(pcSt04, grid7);
            // TimePicker End 4
            var pcEn04OkButton = new Button
            { Text = LocalizedStrings.TimePicker_Ok, TextColor = Color.Red };
            pcEn04OkButton.Clicked += BtnEn04Ok_Clicked;
            Styler.GetInstance().MakeupButton(pcEn04OkButton, Styler.ButtonStyle.Blue);
            var pcEn04CancelButton = new Button { Text = LocalizedStrings.TimePicker_Cancel, TextColor = Color.Red };
            pcEn04CancelButton.Clicked += BtnEn04Cancel_Clicked;
            Styler.GetInstance().MakeupButton(pcEn04CancelButton, Styler.ButtonStyle.Black);
            var grid8 = Utils.GetNewGrid(pcEn04OkButton, pcEn04CancelButton);
            // Fourth end picker, tied to btEn04 and rangeSlider4.
            Utils.SetTimePicker(pcEn04, grid8);
            
            
            // The collection holds 25 items with values -8 through 16 in steps of 1, the same span
            // as each slider's Minimum and Maximum. Only three items have text: both ends read
            // "16h" and value 0 reads the localized midnight string. Every other item has an empty
            // label, so its tick has no text of its own.
            customCollection = new ObservableCollection<Items>
            {
                new Items { Label = "16h", Value = -8 },
                new Items { Label = "", Value = -7 },
                new Items { Label = "", Value = -6 },
                new Items { Label = "", Value = -5 },
                new Items { Label = "", Value = -4 },
                new Items { Label = "", Value = -3 },
                new Items { Label = "", Value = -2 },
                new Items { Label = "", Value = -1 },
                new Items { Label = LocalizedStrings.General_Midnight, Value = 0 },
                new Items { Label = "", Value = 1 },
                new Items { Label = "", Value = 2 },
                new Items { Label = "", Value = 3 },
                new Items { Label = "", Value = 4 },
                new Items { Label = "", Value = 5 },
                new Items { Label = "", Value = 6 },
                new Items { Label = "", Value = 7 },
                new Items { Label = "", Value = 8 },
                new Items { Label = "", Value = 9 },
                new Items { Label = "", Value = 10 },
                new Items { Label = "", Value = 11 },
                new Items { Label = "", Value = 12 },
                new Items { Label = "", Value = 13 },
                new Items { Label = "", Value = 14 },
                new Items { Label = "", Value = 15 },
                new Items { Label = "16h", Value = 16 }
            };

            // All four sliders get the same collection instance, so any later change to
            // customCollection shows on all of them at once.
            rangeSlider1.CustomLabels = customCollection;
            rangeSlider2.CustomLabels = customCollection;
            rangeSlider3.CustomLabels = customCollection;
            rangeSlider4.CustomLabels = customCollection;
            // Minimum and Maximum match the first and last values in customCollection. A picked
            // time outside -8..16 would fall beyond the slider's scale.
            rangeSlider1.Minimum = -8;
            rangeSlider1.Maximum = 16;
            rangeSlider1.SnapsTo = SnapsTo.Ticks;
            // A step of 0.5 allows half-unit values between the whole-number ticks, such as 7.5
            // from the OK handlers' Item1 + Item2 sum.
            rangeSlider1.StepFrequency = 0.5;
            rangeSlider1.ShowValueLabel = false;
            rangeSlider1.ToolTipPlacement = ToolTipPlacement.BothSides;
            rangeSlider1.TickPlacement = TickPlacement.BottomRight;
            rangeSlider1.ToolTipTextColor = Color.Red;
            rangeSlider1.ShowRange = true;
            // Both thumbs start at the extremes, so the whole span is selected until a picker or a
            // drag narrows it.
            rangeSlider1.RangeStart = -8;
            rangeSlider1.RangeEnd = 16;

            // rangeSlider2 gets exactly the same settings as rangeSlider1, so all four sliders
            // look and behave alike.
            rangeSlider2.Minimum = -8;
            rangeSlider2.Maximum = 16;
            rangeSlider2.SnapsTo = SnapsTo.Ticks;
            rangeSlider2.StepFrequency = 0.5;
            rangeSlider2.ShowValueLabel = false;
            rangeSlider2.ToolTipPlacement = ToolTipPlacement.BothSides;
            rangeSlider2.TickPlacement = TickPlacement.BottomRight;
            rangeSlider2.ToolTipTextColor = Color.Red;
            rangeSlider2.ShowRange = true;
            rangeSlider2.RangeStart = -8;
            rangeSlider2.RangeEnd = 16;

            // rangeSlider3 has the same scale and full starting range.
            rangeSlider3.Minimum = -8;
            rangeSlider3.Maximum = 16;
            rangeSlider3.SnapsTo = SnapsTo.Ticks;
            rangeSlider3.StepFrequency = 0.5;
            rangeSlider3.ShowValueLabel = false;
            rangeSlider3.ToolTipPlacement = ToolTipPlacement.BothSides;
            rangeSlider3.TickPlacement = TickPlacement.BottomRight;
            rangeSlider3.ToolTipTextColor = Color.Red;
            rangeSlider3.ShowRange = true;
            rangeSlider3.RangeStart = -8;
            rangeSlider3.RangeEnd = 16;

            // rangeSlider4 has the same scale and full starting range.
            rangeSlider4.Minimum = -8;
            rangeSlider4.Maximum = 16;
            rangeSlider4.SnapsTo = SnapsTo.Ticks;
            rangeSlider4.StepFrequency = 0.5;
            rangeSlider4.ShowValueLabel = false;
            rangeSlider4.ToolTipPlacement = ToolTipPlacement.BothSides;
            rangeSlider4.TickPlacement = TickPlacement.BottomRight;
            rangeSlider4.ToolTipTextColor = Color.Red;
            rangeSlider4.ShowRange = true;
            rangeSlider4.RangeStart = -8;
            rangeSlider4.RangeEnd = 16;

            // A tick frequency of 1 places one tick per whole value, in line with the 1-unit
            // spacing of the custom label values.
            rangeSlider2.TickFrequency = 1;
            rangeSlider1.TickFrequency = 1;
            rangeSlider4.TickFrequency = 1;
            rangeSlider3.TickFrequency = 1;
            // Without ShowCustomLabel the sliders would not use the customCollection labels
            // assigned above.
            rangeSlider1.ShowCustomLabel = true;
            rangeSlider2.ShowCustomLabel = true;
            rangeSlider3.ShowCustomLabel = true;
            rangeSlider4.ShowCustomLabel = true;
            // Each slider is left enabled and fully opaque when this method returns, whatever
            // state it had before.
            rangeSlider1.IsEnabled = true;
            rangeSlider2.IsEnabled = true;
            rangeSlider3.IsEnabled = true;
            rangeSlider4.IsEnabled = true;
            rangeSlider1.Opacity = 1;
            rangeSlider2.Opacity = 1;
            rangeSlider3.Opacity = 1;
            rangeSlider4.Opacity = 1;

            // The stored last values start equal to the RangeStart and RangeEnd set above, so the
            // fields and the sliders agree before any picker or drag changes them. The OK handlers
            // store the same sum they write to the slider, cast to float.
            m_lastRangeSlider1Start = -8;
            m_lastRangeSlider1End = 16;
            m_lastRangeSlider2Start = -8;
            m_lastRangeSlider2End = 16;
            m_lastRangeSlider3Start = -8;
            m_lastRangeSlider3End = 16;
            m_lastRangeSlider4Start = -8;
            m_lastRangeSlider4End = 16;
        }  
        /// <summary>
        /// Closes the picker without reading its selection, so btEn02, rangeSlider2 and
        /// m_lastRangeSlider2End keep their current values.
        /// </summary>
        private void BtnEn02Cancel_Clicked(object sender, EventArgs e)
        {
            pcEn02.IsOpen = false;
        }
        /// <summary>
        /// Cancel for the first end picker: it closes without changing btEn01 or rangeSlider1.
        /// </summary>
        private void BtnEn01Cancel_Clicked(object sender, EventArgs e)
        {
            pcEn01.IsOpen = false;
        }
        /// <summary>
        /// Cancel for the second start picker: it closes without changing btSt02 or rangeSlider2.
        /// </summary>
        private void BtnSt02Cancel_Clicked(object sender, EventArgs e)
        {
            pcSt02.IsOpen = false;
        }
        /// <summary>
        /// Cancel for the first start picker: it closes without changing btSt01 or rangeSlider1.
        /// </summary>
        private void BtnSt01Cancel_Clicked(object sender, EventArgs e)
        {
            pcSt01.IsOpen = false;
        }

        /// <summary>
        /// The update is queued with BeginInvokeOnMainThread, which runs it asynchronously. So the
        /// IsOpen = false at the end of this method takes effect before the queued block runs, and
        /// the block reads pcSt01.SelectedItem after the picker has closed.
        /// </summary>
        private void BtnSt01Ok_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // The RangeChanging handler is detached so the RangeStart assignment below doesn't
                // reach it if the slider raises that event for a change made in code. It is
                // reattached after the if, whichever branch is taken.
                rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
                // The label, slider and stored value change only when Utils.IsUpdating accepts the
                // selected item. Otherwise the block just reattaches the handler.
                if (Utils.IsUpdating(pcSt01.SelectedItem))
                {
                    // SelectedItem is cast to Collection<object>, and a selection of any other
                    // type would throw here. The button text and the numeric value both come from
                    // that one selection.
                    btSt01.Text = Utils.GetPickerValues((Collection<object>)pcSt01.SelectedItem);
                    var values = Utils.GetPickerValuesDouble((Collection<object>)pcSt01.SelectedItem);
                    // The slider position is the sum of the two tuple parts. For example, 7 and
                    // 0.5 give RangeStart 7.5, and the same 7.5 is stored as a float in
                    // m_lastRangeSlider1Start.
                    rangeSlider1.RangeStart = values.Item1 + values.Item2;
                    m_lastRangeSlider1Start = (float)(values.Item1 + values.Item2);
                }

                rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            });
            // This runs right away, not inside the queued block, so the picker closes even when
            // IsUpdating rejects the selection.
            pcSt01.IsOpen = false;
        }

        /// <summary>
        /// Same flow as BtnSt01Ok_Clicked, but for pcSt02: it updates btSt02,
        /// rangeSlider2.RangeStart and m_lastRangeSlider2Start while RangeSlider2_RangeChanging is
        /// detached.
        /// </summary>
        private void BtnSt02Ok_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
                if (Utils.IsUpdating(pcSt02.SelectedItem))
                {
                    btSt02.Text = Utils.GetPickerValues((Collection<object>)pcSt02.SelectedItem);
                    var values = Utils.GetPickerValuesDouble((Collection<object>)pcSt02.SelectedItem);
                    rangeSlider2.RangeStart = values.Item1 + values.Item2;
                    m_lastRangeSlider2Start = (float)(values.Item1 + values.Item2);
                }

                rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;
            });
            pcSt02.IsOpen = false;
        }

        /// <summary>
        /// Moves the end thumb instead of the start: the summed picker value goes to
        /// rangeSlider1.RangeEnd and m_lastRangeSlider1End, with RangeSlider1_RangeChanging
        /// detached while it does so.
        /// </summary>
        private void BtnEn01Ok_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider1.RangeChanging -= RangeSlider1_RangeChanging;
                if (Utils.IsUpdating(pcEn01.SelectedItem))
                {
                    btEn01.Text = Utils.GetPickerValues((Collection<object>)pcEn01.SelectedItem);
                    var values = Utils.GetPickerValuesDouble((Collection<object>)pcEn01.SelectedItem);
                    rangeSlider1.RangeEnd = values.Item1 + values.Item2;
                    m_lastRangeSlider1End = (float)(values.Item1 + values.Item2);
                }
                rangeSlider1.RangeChanging += RangeSlider1_RangeChanging;
            });
            pcEn01.IsOpen = false;
        }
        
        /// <summary>
        /// End-time counterpart for the second pair: it sets rangeSlider2.RangeEnd and
        /// m_lastRangeSlider2End from pcEn02 and shows the text on btEn02.
        /// </summary>
        private void BtnEn02Ok_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider2.RangeChanging -= RangeSlider2_RangeChanging;
                if (Utils.IsUpdating(pcEn02.SelectedItem))
                {
                    btEn02.Text = Utils.GetPickerValues((Collection<object>)pcEn02.SelectedItem);
                    var values = Utils.GetPickerValuesDouble((Collection<object>)pcEn02.SelectedItem);
                    rangeSlider2.RangeEnd = values.Item1 + values.Item2;
                    m_lastRangeSlider2End = (float)(values.Item1 + values.Item2);
                }
                rangeSlider2.RangeChanging += RangeSlider2_RangeChanging;
            });
            pcEn02.IsOpen = false;
        }

        /// <summary>
        /// Cancel for the fourth end picker: it closes without changing btEn04 or rangeSlider4.
        /// </summary>
        private void BtnEn04Cancel_Clicked(object sender, EventArgs e)
        {
            pcEn04.IsOpen = false;
        }

        /// <summary>
        /// Cancel for the third end picker: it closes without changing btEn03 or rangeSlider3.
        /// </summary>
        private void BtnEn03Cancel_Clicked(object sender, EventArgs e)
        {
            pcEn03.IsOpen = false;
        }

        /// <summary>
        /// Cancel for the fourth start picker: it closes without changing btSt04 or rangeSlider4.
        /// </summary>
        private void BtnSt04Cancel_Clicked(object sender, EventArgs e)
        {
            pcSt04.IsOpen = false;
        }

        /// <summary>
        /// Cancel for the third start picker: it closes without changing btSt03 or rangeSlider3.
        /// </summary>
        private void BtnSt03Cancel_Clicked(object sender, EventArgs e)
        {
            pcSt03.IsOpen = false;
        }

        /// <summary>
        /// Start-time OK for the third pair: the queued block sets btSt03 text,
        /// rangeSlider3.RangeStart and m_lastRangeSlider3Start from the Item1 + Item2 sum.
        /// </summary>
        private void BtnSt03Ok_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider3.RangeChanging -= RangeSlider3_RangeChanging;
                if (Utils.IsUpdating(pcSt03.SelectedItem))
                {
                    btSt03.Text = Utils.GetPickerValues((Collection<object>)pcSt03.SelectedItem);
                    var values = Utils.GetPickerValuesDouble((Collection<object>)pcSt03.SelectedItem);
                    rangeSlider3.RangeStart = values.Item1 + values.Item2;
                    m_lastRangeSlider3Start = (float)(values.Item1 + values.Item2);
                }
                rangeSlider3.RangeChanging += RangeSlider3_RangeChanging;
            });
            pcSt03.IsOpen = false;
        }

        /// <summary>
        /// Start-time OK for the fourth pair: it updates btSt04, rangeSlider4.RangeStart and
        /// m_lastRangeSlider4Start while RangeSlider4_RangeChanging is detached.
        /// </summary>
        private void BtnSt04Ok_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider4.RangeChanging -= RangeSlider4_RangeChanging;
                if (Utils.IsUpdating(pcSt04.SelectedItem))
                {
                    btSt04.Text = Utils.GetPickerValues((Collection<object>)pcSt04.SelectedItem);
                    var values = Utils.GetPickerValuesDouble((Collection<object>)pcSt04.SelectedItem);
                    rangeSlider4.RangeStart = values.Item1 + values.Item2;
                    m_lastRangeSlider4Start = (float)(values.Item1 + values.Item2);
                }
                rangeSlider4.RangeChanging += RangeSlider4_RangeChanging;
            });
            pcSt04.IsOpen = false;
        }

        /// <summary>
        /// End-time OK for the third pair: it writes the summed value to rangeSlider3.RangeEnd and
        /// m_lastRangeSlider3End and the text to btEn03.
        /// </summary>
        private void BtnEn03Ok_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider3.RangeChanging -= RangeSlider3_RangeChanging;
                if (Utils.IsUpdating(pcEn03.SelectedItem))
                {
                    btEn03.Text = Utils.GetPickerValues((Collection<object>)pcEn03.SelectedItem);
                    var values = Utils.GetPickerValuesDouble((Collection<object>)pcEn03.SelectedItem);
                    rangeSlider3.RangeEnd = values.Item1 + values.Item2;
                    m_lastRangeSlider3End = (float)(values.Item1 + values.Item2);
                }
                rangeSlider3.RangeChanging += RangeSlider3_RangeChanging;
            });
            pcEn03.IsOpen = false;
        }

        /// <summary>
        /// End-time OK for the fourth pair: it writes the summed value to rangeSlider4.RangeEnd and
        /// m_lastRangeSlider4End and the text to btEn04.
        /// </summary>
        private void BtnEn04Ok_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                rangeSlider4.RangeChanging -= RangeSlider4_RangeChanging;
                if (Utils.IsUpdating(pcEn04.SelectedItem))
                {
                    btEn04.Text = Utils.GetPickerValues((Collection<object>)pcEn04.SelectedItem);
                    var values = Utils.GetPickerValuesDouble((Collection<object>)pcEn04.SelectedItem);
                    rangeSlider4.RangeEnd = values.Item1 + values.Item2;
                    m_lastRangeSlider4End = (float)(values.Item1 + values.Item2);
                }
                rangeSlider4.RangeChanging += RangeSlider4_RangeChanging;
            });
            pcEn04.IsOpen = false;
        }


        /// <summary>
        /// Toggles pcSt01, so a second tap closes a picker that is already open without applying
        /// its selection, the same as Cancel.
        /// </summary>
        private void btSt01_Clicked(object sender, EventArgs e)
        {
            pcSt01.IsOpen = !pcSt01.IsOpen;
        }

        /// <summary>
        /// Toggles pcSt02 open or closed. Only its OK button applies a selection.
        /// </summary>
        private void btSt02_Clicked(object sender, EventArgs e)
        {
            pcSt02.IsOpen = !pcSt02.IsOpen;
        }

        /// <summary>
        /// Toggles pcSt03 open or closed. Only its OK button applies a selection.
        /// </summary>
        private void btSt03_Clicked(object sender, EventArgs e)
        {
            pcSt03.IsOpen = !pcSt03.IsOpen;
        }

        /// <summary>
        /// Toggles pcSt04 open or closed. Only its OK button applies a selection.
        /// </summary>
        private void btSt04_Clicked(object sender, EventArgs e)
        {
            pcSt04.IsOpen = !pcSt04.IsOpen;
        }

        /// <summary>
        /// Toggles pcEn01 open or closed. Only its OK button applies a selection.
        /// </summary>
        private void btEn01_Clicked(object sender, EventArgs e)
        {
            pcEn01.IsOpen = !pcEn01.IsOpen;
        }

        /// <summary>
        /// Toggles pcEn02 open or closed. Only its OK button applies a selection.
        /// </summary>
        private void btEn02_Clicked(object sender, EventArgs e)
        {
            pcEn02.IsOpen = !pcEn02.IsOpen;
        }

        /// <summary>
        /// Toggles pcEn03 open or closed. Only its OK button applies a selection.
        /// </summary>
        private void btEn03_Clicked(object sender, EventArgs e)
        {
            pcEn03.IsOpen = !pcEn03.IsOpen;
        }

        /// <summary>
        /// Toggles pcEn04 open or closed. Only its OK button applies a selection.
        /// </summary>
        private void btEn04_Clicked(object sender, EventArgs e)
        {
            pcEn04.IsOpen = !pcEn04.IsOpen;
        }
    }
}
