/*
 * Renames every associated illumination to "LAMP_" one at a time, then resets the mesh on each
 * associated device and on the adapter, and finally closes the application. Each rename is
 * confirmed through a name-changed event. The static flag goToNext is cleared before each request,
 * the handler sets it back, and a polling loop waits on it with a time limit. A progress dialog
 * tracks the renames, and a timeout aborts the whole run and returns to the main page.
 */
using Acr.UserDialogs;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Devices;
using SwitchApp.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SwitchApp.Service
{
    public static class LogicService
    {
        /// <summary>
        /// Shared between the polling loop in DetachAllDevices and onSingleDeviceNameChanged, so
        /// only one rename is waited on at a time.
        /// </summary>
        static bool goToNext = true;

        public async static Task DetachAllDevices()
        {
            List<SingleDevice> illuminations = SessionService.GetInstance().GetIlluminations().FindAll(item => item.IsAssociated);

            int? total = illuminations?.Count();
            int index = 1;
            // With no associated illuminations the user is never asked to confirm.
            if (total == null || total == 0) return;

            if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Message = LocalizedStrings.General_ConfirmRemoveAll, OkText = LocalizedStrings.General_popupOk, CancelText = LocalizedStrings.General_popupCancel }))
            {                
                using (IProgressDialog dialog = UserDialogs.Instance.Progress())
                {      
                    // The list is queried again here, and devices whose uppercased name already
                    // contains "LAMP_" are skipped, so the match ignores case.
                    foreach (SingleDevice singleDevice in SessionService.GetInstance().GetIlluminations().FindAll(item => item.IsAssociated && !item.Name.ToUpper().Contains("LAMP_")))
                    {
                        // Cleared before subscribing so a true value left by an earlier device
                        // cannot end this wait at once.
                        goToNext = false;
                        // Subscribed before ChangeDeviceName so an event raised during that call
                        // still sets the flag.
                        BluetoothService.GetInstance().SingleDeviceNameChanged += onSingleDeviceNameChanged;
                        BluetoothService.GetInstance().ChangeDeviceName(singleDevice, "LAMP_");

                        int delaySpan = 0;
                        // Polls every 500 ms; delaySpan reaches 6500 before the condition fails,
                        // so each device gets up to 13 waits (6.5 s).
                        do
                        {
                            delaySpan += 500;

                            await Task.Delay(500);
                        } while (!goToNext && delaySpan <= 6000);

                        if (delaySpan >= 6000 && !goToNext)
                        {
                            BluetoothService.GetInstance().SingleDeviceNameChanged -= onSingleDeviceNameChanged;
                            UserDialogs.Instance.ShowError(LocalizedStrings.General_TryAgainLater, 2000);
                            NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.Main);
                            return;
                        }                        
           
                        // Example: with total 4, the first renamed device sets 1 / 4 * 100 = 25
                        // percent.
                        dialog.PercentComplete = (int)(index / ((float)total.Value) * 100f);
                        index++;
                        BluetoothService.GetInstance().SingleDeviceNameChanged -= onSingleDeviceNameChanged;
                    }                    
                }

                await Task.Delay(1000);
                UserDialogs.Instance.ShowSuccess(LocalizedStrings.General_RemoveInProgess, 20000);

                // This list comes from BluetoothService directly, not through SessionService.
                foreach (SingleDevice singleD in BluetoothService.GetInstance().GetIlluminations())
                {
                    if (singleD.IsAssociated)
                        await BluetoothService.GetInstance().ResetMesh(singleD.DeviceId);
                }

                BluetoothManager.BluetoothAdapter.ResetMesh();

                // A fixed 20-second wait, the same length as the success toast shown above, runs
                // before the application is closed.
                await Task.Delay(20000);
                UserDialogs.Instance.ShowSuccess(LocalizedStrings.Menu_DetachSuccess, 2000);

                BluetoothService.GetInstance().CloseApplication();
                NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.Main);

            }
        }

        /// <summary>
        /// Sets the flag for any name-changed event, without checking which device raised it.
        /// </summary>
        static void onSingleDeviceNameChanged(object sender, SingleDeviceNameChangedEventArgs e)
        {
            goToNext = true;
        }
    }
}
