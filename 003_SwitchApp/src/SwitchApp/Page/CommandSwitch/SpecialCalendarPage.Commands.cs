/*
 * Shows a calendar of special schedule days and sends schedule changes to a device over Bluetooth.
 * onMonthCellLoaded builds each day cell, stores it in cells by date, then queues
 * refreshCalendarTextColors, which recolors every stored cell. The delete and validate handlers
 * build a week schedule dictionary from m_scheduleInfo, subscribe to two BluetoothService events,
 * send with SetDeviceWorkTimeAllModes and start Timeout in the background. Timeout polls under
 * m_mutex until the ok event sets isCommandReturn or timeCount reaches Constants.MaxSendNumber.
 * The continue event resets timeCount to extend the wait, and Timeout then reports the result on
 * the main thread and navigates back on success.
 */
using Acr.UserDialogs;
using Syncfusion.SfCalendar.XForms;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Class;
using SwitchApp.Constant;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Page.General;
using SwitchApp.Service;
using SwitchApp.Tools.Style;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using XFShapeView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.Page.CommandSwitch
{
    public partial class SpecialCalendarPage : ContentPage
    {
        /// <summary>
        /// Color all text from calendar to black or light gray regarding is monthcell is attached to programmed month.
        /// </summary>
        private void refreshCalendarTextColors()
        {
            // Runs over every cell loaded so far, so each call recolors the whole calendar, not
            // just the newest cell.
            foreach (KeyValuePair<DateTime, MonthCell> item in cells)
            {
                // Cells from an earlier month of the same or an earlier year are grayed and
                // skipped. For example, with currentMonth in March 2024, a cell for 28 February
                // 2024 passes both checks (3 > 2, 2024 >= 2024) and turns light gray.
                if (currentMonth.Month > item.Key.Month)
                {
                    if (currentMonth.Year >= item.Key.Year)
                    {
                        (((item.Value.View as StackLayout).Children.First() as ShapeView).Content as Label).TextColor = SwitchColor.TextLightGray;
                        continue;
                    }
                }
                // Any other cell is colored by its date: before today gives light gray, today or
                // later gives black.
                if (DateTime.Today > item.Value.Date)
                {
                    (((item.Value.View as StackLayout).Children.First() as ShapeView).Content as Label).TextColor = SwitchColor.TextLightGray;
                }
                else
                {
                    (((item.Value.View as StackLayout).Children.First() as ShapeView).Content as Label).TextColor = SwitchColor.TextBlack;

                }
            }
        }

        // Will format calendar cells
        private void onMonthCellLoaded(object sender, MonthCell args)
        {
            // Apply cell border color
            args.BorderColor = SwitchColor.BackgroundWhite;

            // Create a stack layout
            StackLayout cellView = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Create an annulus control
            XFShapeView.ShapeView shape = new ShapeView()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                ShapeType = ShapeType.Circle,
                Color = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderWidth = 1,
                Margin = new Thickness(1, 1, 1, 1),
                HeightRequest = 75,
                WidthRequest = 75
            };

            // refreshCalendarTextColors finds this label through StackLayout.Children.First() as
            // ShapeView, then Content as Label. The shape must stay the first child and the label
            // its content, or those casts yield null.
            Label label = new Label()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = args.Date.Day.ToString(),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center

            };

            // Add the content to the shape view
            shape.Content = label;

            cellView.Children.Add(shape);

            // If that month cell is not belonging to the current month, change his textcolor to transparent
            if (currentMonth.Month != args.Date.Month)
            {
                (shape.Content as Label).TextColor = Color.Transparent;
            }

            // Add a circle square around days that are programmed
            Device.OnPlatform(
                iOS: () =>
                {
                    // On iOS only, a selected date inside currentMonth gets a blue ring with a
                    // transparent fill.
                    if (calendar.SelectedDates.Exists(item => item.Date == args.Date.Date && args.Date.Month == currentMonth.Month))
                    {
                        shape.Color = Color.Transparent;
                        shape.BorderColor = SwitchColor.BackgroundBlue;
                    };
                }
            );

            // The indexer replaces any earlier entry for the same date, so a reloaded cell keeps
            // one entry. The MonthCell itself is stored so its View can be reached later.
            cells[args.Date.Date] = args;

            // Return the stack layout
            args.View = cellView;

            // Runs 100 ms later on the main thread, after args.View is set. The refresh sets every
            // stored cell to gray or black, including cells whose text was made transparent above.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                refreshCalendarTextColors();
            });
        }

        /// <summary>
        /// Event for send a new command to bluetooth service when current command is inturrupted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpecialCalendarPageSetDeviceWorkTimeContinueDelegate(object sender, SetDeviceWorkTimeContinueEventArgs e)
        {
            // m_mutex guards timeCount against the check in Timeout. Resetting it to 0 restarts
            // the countdown, so the wait again lasts about MaxSendNumber polls of 100 ms from now.
            // Exceptions are swallowed.
            try
            {
                m_mutex.WaitOne();
                // Manage a global command timout which can be rebooted from this event.
                timeCount = 0;
                m_mutex.ReleaseMutex();
            }
            catch (Exception e2)
            {
            }
        }

        /// <summary>
        /// Event called when command return status is successfull.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpecialCalendarPage_SetDeviceWorkTimeOk(object sender, SetDeviceWorkTimeFinishedEventArgs e)
        {
            // Saving status
            isCommandReturn = true;

            // Remove events
            BluetoothService.GetInstance().SetDeviceWorkTimeOk -= SpecialCalendarPage_SetDeviceWorkTimeOk;
            // Both handlers are removed so later device events no longer reach this page.
            // isCommandReturn, set above, is what ends the polling loop in Timeout.
            BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate -= SpecialCalendarPageSetDeviceWorkTimeContinueDelegate;
            return;
        }

        /// <summary>
        /// Delete all schedules.
        /// </summary>
        /// <returns></returns>
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            // Demo mode / no device is connected
            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                // In demo mode no command is sent; success is shown at once and the page closes.
                UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);

                // Come back to previous page
                NavigationService.GetInstance().NavigateBack();
                return;
            }

            // Awaits the user's choice; cancelling leaves the schedules untouched.
            bool validate = await ConfirmPopup.Show(LocalizedStrings.SpecialPage_DeleteAll, LocalizedStrings.PeriodPage_Validate, LocalizedStrings.PeriodPage_Cancel);

            if (validate)
            {
                // Save command status
                m_commandSend = CommandType.DELETE;

                // Prevent from page exit by back arrow
                SessionService.GetInstance().IsLoadingNeeded = true;

                // Clear data
                programmedSchedules.Clear();

                // New default data
                Dictionary<int, TimeSpan[]> weekSchedules = new Dictionary<int, TimeSpan[]>();

                // Each group's times are strings parsed as hours and minutes, for example "08:30"
                // becomes 8 h 30 min. Only the first group for a calendar date is kept. A part
                // that is not numeric makes Convert.ToInt32 throw, and a string without ':' makes
                // the index [1] throw.
                foreach (DateTimingGroup group in m_scheduleInfo.WeekDateTimingGroups)
                {
                    string onStart = group.getDate_timing_one_start();
                    string onEnd = group.getDate_timing_one_end();
                    string twoStart = group.getDate_timing_two_start();
                    string twoEnd = group.getDate_timing_two_end();

                    if (!weekSchedules.ContainsKey(group.getDate_calendar_date()))
                        weekSchedules.Add(group.getDate_calendar_date(),
                            new TimeSpan[] {
                                    new System.TimeSpan(Convert.ToInt32(onStart.Split(':')[0]), Convert.ToInt32(onStart.Split(':')[1]), 0),
                                    new System.TimeSpan(Convert.ToInt32(onEnd.Split(':')[0]), Convert.ToInt32(onEnd.Split(':')[1]), 0),
                                    new System.TimeSpan(Convert.ToInt32(twoStart.Split(':')[0]), Convert.ToInt32(twoStart.Split(':')[1]), 0),
                                    new System.TimeSpan(Convert.ToInt32(twoEnd.Split(':')[0]), Convert.ToInt32(twoEnd.Split(':')[1]), 0),
                            });
                }

                // The loading dialog stays up until Timeout hides it.
                UserDialogs.Instance.ShowLoading(LocalizedStrings.SpecialPage_ResetData);

                // Send schedules and get command status
                BluetoothService.GetInstance().SetDeviceWorkTimeOk += SpecialCalendarPage_SetDeviceWorkTimeOk;
                // Handlers are attached before the send so a quick reply still reaches them.
                BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate += SpecialCalendarPageSetDeviceWorkTimeContinueDelegate;
                // programmedSchedules was cleared above, so the device gets no special days along
                // with the week schedules.
                BluetoothService.GetInstance().SetDeviceWorkTimeAllModes(currentGroup, programmedSchedules, weekSchedules);

                // These two fields are read by Timeout to decide when to stop polling.
                isCommandReturn = false;
                timeCount = 0;

                // Time out
                Task.Run(async () =>
                {
                    // Timeout runs on the thread pool and is not awaited, so this handler returns
                    // while the loading dialog is still shown.
                    await Timeout();
                });
            }
        }

        /// <summary>
        /// Validate is for saving changes and quit the page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private async void btnValidate_Clicked(object sender, EventArgs e)
        {
            // Demo mode
            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);

                // Come toward previous page
                NavigationService.GetInstance().NavigateBack();
                return;
            }

            // With no pending edits the button does nothing, not even navigation.
            if (!isUpdateNeeded)
            {
                return;
            }

            // Old data
            Dictionary<int, TimeSpan[]> oldSchedules = new Dictionary<int, TimeSpan[]>();

            // Same parsing as in btnDelete_Clicked: times as hours and minutes, first group per
            // date kept.
            foreach (DateTimingGroup group in m_scheduleInfo.WeekDateTimingGroups)
            {
                string onStart = group.getDate_timing_one_start();
                string onEnd = group.getDate_timing_one_end();
                string twoStart = group.getDate_timing_two_start();
                string twoEnd = group.getDate_timing_two_end();

                if (!oldSchedules.ContainsKey(group.getDate_calendar_date()))
                    oldSchedules.Add(group.getDate_calendar_date(),
                        new TimeSpan[] {
                        new System.TimeSpan(Convert.ToInt32(onStart.Split(':')[0]), Convert.ToInt32(onStart.Split(':')[1]), 0),
                        new System.TimeSpan(Convert.ToInt32(onEnd.Split(':')[0]), Convert.ToInt32(onEnd.Split(':')[1]), 0),
                        new System.TimeSpan(Convert.ToInt32(twoStart.Split(':')[0]), Convert.ToInt32(twoStart.Split(':')[1]), 0),
                        new System.TimeSpan(Convert.ToInt32(twoEnd.Split(':')[0]), Convert.ToInt32(twoEnd.Split(':')[1]), 0),
                        });
            }

            // New entries overwrite programmed ones with the same key; keys absent from
            // newSchedules keep their old value.
            foreach (var item in newSchedules)
            {
                programmedSchedules[item.Key] = item.Value;
            }

            UserDialogs.Instance.ShowLoading(LocalizedStrings.CalendarPage_SettingSchedule);

            // Save command status
            m_commandSend = CommandType.SAVE;

            // Prevent from page exit by back arrow
            SessionService.GetInstance().IsLoadingNeeded = true;

            // Send schedules and get command status
            BluetoothService.GetInstance().SetDeviceWorkTimeOk += SpecialCalendarPage_SetDeviceWorkTimeOk;
            BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate += SpecialCalendarPageSetDeviceWorkTimeContinueDelegate;
            // Sends the merged special days together with the current week schedules.
            BluetoothService.GetInstance().SetDeviceWorkTimeAllModes(currentGroup, programmedSchedules, oldSchedules);

            isCommandReturn = false;
            timeCount = 0;

            // Time out
            Task.Run(async () =>
            {
                await Timeout();
            });
        }

        /// <summary>
        /// Manage timeout
        /// </summary>
        /// <returns></returns>
        private async Task Timeout()
        {
            try
            {
                // Each pass checks the stop condition under the mutex, sleeps 100 ms, then
                // increments timeCount atomically. Without continue events the wait is about
                // MaxSendNumber × 100 ms.
                while (true)
                {
                    m_mutex.WaitOne();
                    if (isCommandReturn || timeCount >= Constants.MaxSendNumber)
                    {
                        // The mutex is released before leaving the loop so the continue handler
                        // can still acquire it.
                        m_mutex.ReleaseMutex();
                        break;
                    }
                    m_mutex.ReleaseMutex();
                    await Task.Delay(100);
                    Interlocked.Increment(ref timeCount);
                }

                // Dialogs and navigation must run on the main thread, while this method runs on
                // the thread pool.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    UserDialogs.Instance.HideLoading();
                    // On timeout the ok handler never ran, so both handlers are removed here, the
                    // error is shown and the page stays open.
                    if (!isCommandReturn)
                    {
                        BluetoothService.GetInstance().SetDeviceWorkTimeOk -= SpecialCalendarPage_SetDeviceWorkTimeOk;
                        BluetoothService.GetInstance().SetDeviceWorkTimeContinueDelegate -= SpecialCalendarPageSetDeviceWorkTimeContinueDelegate;
                        UserDialogs.Instance.ShowError(LocalizedStrings.SpecialPage_CommandFailed, 2000);
                    }
                    else
                    {
                        switch (m_commandSend)
                        {
                            // With no recorded command, nothing is shown and the page is not left.
                            case CommandType.NOTHING:
                                return;
                            case CommandType.DELETE:
                                UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Delete, 2000);
                                break;
                            case CommandType.SAVE:
                                UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                                break;
                        }

                        // Waits for the two-second success message to finish before going back.
                        await Task.Delay(2000);

                        // Come toward previous page
                        NavigationService.GetInstance().NavigateBack();
                    }
                });
            }
            catch (Exception e)
            {
                // An exception in the loop or the dispatch ends the timeout watch here, and the
                // mutex is released.
                m_mutex.ReleaseMutex();
            }
        }
    }
}
