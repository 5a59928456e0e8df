/*
 * Lets the user attach and detach lighting devices over the radio service, listing every known
 * illumination with its association state. The constructor fills the list from the session.
 * OnAppearing subscribes to the radio events and queues firmware and MAC requests, and
 * OnDisappearing unsubscribes. Tapping a row's icon runs a chain of commands, each followed by a
 * polling loop on a page field that an event handler updates: an optional rename, an optional
 * work-period reset, then the association toggle. Demo sessions skip the radio and only flip the
 * displayed state.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Class;
using SwitchApp.Constant;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Service;
using SwitchApp.Tools.Style;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.Page.ManageAssociation
{
    public partial class AssociationPage : ContentPage
    {
        /// <summary>
        /// Set as the list view's source in the constructor, so rows added by the discovery event
        /// appear without a manual refresh.
        /// </summary>
        public ObservableCollection<AssociationItem> Associations = new ObservableCollection<AssociationItem>();
        /// <summary>
        /// Latest association progress reported by the radio service. The association wait loop
        /// polls it, and it is reset to 0 after each completed toggle so the next attempt starts
        /// from zero.
        /// </summary>
        private int associationPercent = 0;
        /// <summary>
        /// Set true before waiting for a detach and cleared by the disassociation event, which ends
        /// the detach wait loop.
        /// </summary>
        private bool isDetaching = false;
        /// <summary>
        /// Number of 500 ms polls before a wait gives up, so 30 gives about 15 seconds.
        /// </summary>
        private int maxTimeOutCount = 30;
        /// <summary>
        /// Shared by the rename and work-period waits: it is set true before polling and cleared by
        /// whichever completion handler fires.
        /// </summary>
        private bool loading = false;
        private bool renameSuccess = false;
        private bool resetPeriodSuccess = false;

        public AssociationPage()
        {
            InitializeComponent();

            // Discovery is only turned on outside demo mode. The list is still filled from the
            // session's known illuminations either way.
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                BluetoothService.GetInstance().SetDiscoverDevices(true);
            }

            lvDevice.ItemsSource = Associations;

            // Each item takes the device's association state at construction. Later device updates
            // arrive through onDeviceChanged.
            foreach (SingleDevice device in SessionService.GetInstance().GetIlluminations())
            {
                var associationItem = new AssociationItem(device, device.IsAssociated);
                Associations.Add(associationItem);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.GetInstance().SetMenuBackGroundColor(Tools.Style.SwitchColor.BackgroundBlack);

            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                // Handlers are attached on every appearance and removed in OnDisappearing. The two
                // sets must stay symmetric, or handlers would fire twice after returning to the
                // page.
                BluetoothService.GetInstance().SingleDeviceDiscovered += onDeviceDiscovered;
                BluetoothService.GetInstance().SingleDeviceChanged += onDeviceChanged;
                BluetoothService.GetInstance().AssociationProgress += onAssociationProgress;
                BluetoothService.GetInstance().DeviceDisAssociated += onDeviceDisAssociated;
            }

            //Update all firmware version
            Task.Factory.StartNew(async () => {
                foreach (var associationItem in Associations.ToList())
                {
                    if (associationItem.UnderlyingDevice.DeviceId > 0)
                    {
                        if (string.IsNullOrEmpty(associationItem.Firmware))
                        {
                            BluetoothService.GetInstance().GetFirmwareVersion(associationItem.UnderlyingDevice.DeviceId);
                        }

                        await Task.Delay(500);
                        if (string.IsNullOrEmpty(associationItem.UnderlyingDevice.MacAddress))
                        {
                            BluetoothService.GetInstance().GetMacAddress(associationItem.UnderlyingDevice.DeviceId);
                        }

                        await Task.Delay(500);
                    }

                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                BluetoothService.GetInstance().SingleDeviceDiscovered -= onDeviceDiscovered;
                BluetoothService.GetInstance().SingleDeviceChanged -= onDeviceChanged;
                BluetoothService.GetInstance().AssociationProgress -= onAssociationProgress;
                BluetoothService.GetInstance().DeviceDisAssociated -= onDeviceDisAssociated;
            }
            NavigationService.GetInstance().SetMenuBackGroundColor(Tools.Style.SwitchColor.BackgroundWhite);
        }

        private void onDeviceDisAssociated(object sender, DeviceDisAssociatedEventArgs e)
        {
            // Clearing this ends the detach wait loop in onImgAssociationTapped.
            isDetaching = false;
        }

        private void onDeviceDiscovered(object sender, SingleDeviceDiscoveredEventArgs e)
        {
            // Every discovery adds a new row; no check is made here for an existing row for the
            // same device.
            var AssociationItem = new AssociationItem(e.Device, e.Device.IsAssociated);
            Associations.Add(AssociationItem);
        }

        private void onDeviceChanged(object sender, SingleDeviceChangedEventArgs e)
        {
            foreach (AssociationItem item in this.Associations.ToList())
            {
                // A row matches on an equal, non-zero UuidHash, or on an equal DeviceId when
                // neither side is -1. Only the first match is replaced, then the whole list view
                // is redrawn.
                if ((item.UnderlyingDevice.UuidHash == e.Device.UuidHash && item.UnderlyingDevice.UuidHash != 0) || (item.UnderlyingDevice.DeviceId == e.Device.DeviceId && e.Device.DeviceId != -1 && item.UnderlyingDevice.DeviceId != -1))
                {
                    item.UnderlyingDevice = e.Device;
                    item.Name = e.Device.Name;
                    item.RefreshFirmware();
                    break;
                }
            }
            lvDevice.RefreshView();
        }

        private void onAssociationProgress(object sender, AssociationProgressEventArgs e)
        {
            associationPercent = e.Progress;
        }

        private void onSingleDeviceNameChanged(object sender, SingleDeviceNameChangedEventArgs e)
        {
            // Detaches itself so that one rename completion is handled once. The error paths in
            // onImgAssociationTapped detach it when this never runs.
            BluetoothService.GetInstance().SingleDeviceNameChanged -= onSingleDeviceNameChanged;
            this.loading = false;
            this.renameSuccess = e.IsCmdOk;
        }

        private void onSetDeviceWorkPeriodOk(object sender, SetDeviceWorkTimeFinishedEventArgs e)
        {
            // Same one-shot pattern as the rename handler.
            BluetoothService.GetInstance().SetDeviceWorkPeriodOk -= onSetDeviceWorkPeriodOk;
            this.loading = false;
            resetPeriodSuccess = e.IsOk;
        }

        /// <summary>
        /// Toggles a device's association; demo mode only flips the flag. Before detaching, a lamp
        /// whose name lacks its MAC suffix is renamed, and a device at or above the configured
        /// version has its work period reset. A failure in either step aborts without detaching.
        /// AssociateDevice is then sent, and the page waits for progress to reach 100 or for the
        /// disassociation event.
        /// </summary>
        async void onImgAssociationTapped(object sender, EventArgs e)
        {
            // The tapped image carries the item as the command parameter of its first gesture
            // recognizer.
            var itemClicked = (((Image)sender).GestureRecognizers.First() as TapGestureRecognizer).CommandParameter as AssociationItem;

            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                itemClicked.IsAssociated = !itemClicked.IsAssociated;
                return;
            }

            // In case the radio service is not ready yet
            if (!BluetoothService.GetInstance().IsInitializationComplete)
            {
                UserDialogs.Instance.ShowError(LocalizedStrings.AssociationPage_InitNotReady, 2000);
                return;
            }

            if (itemClicked.IsAssociated)
            {
                try
                {
                    // For a MAC written as six colon-separated pairs, positions 12 and 15 start
                    // the last two pairs. So "AA:BB:CC:DD:EE:FF" gives "EE" and "FF", and the
                    // expected name part is "LAMP_EEFF". A null or short MAC throws here and is
                    // reported as a rename error by the catch below.
                    string special = itemClicked.UnderlyingDevice.MacAddress.Substring(12, 2);
                    string special2 = itemClicked.UnderlyingDevice.MacAddress.Substring(15, 2);

                    //if name doesn't begin with LAMP_XX (mac last 4 characters), the rename (default lamp_123456)
                    if (!itemClicked.UnderlyingDevice.Name.ToUpper().Contains("LAMP_" + special + special2))
                    {
                        // Subscribed before the command is sent so that a fast reply is not
                        // missed.
                        BluetoothService.GetInstance().SingleDeviceNameChanged += onSingleDeviceNameChanged;
                        await Task.Delay(1000);
                        if (BluetoothService.GetInstance().ChangeDeviceName(itemClicked.UnderlyingDevice, "LAMP_"))
                        {
                            UserDialogs.Instance.ShowLoading(LocalizedStrings.IlluminationPage_RenameInProgress);
                            this.loading = true;
                            // Treated as successful unless the handler reports otherwise or the
                            // wait times out.
                            this.renameSuccess = true;

                            //overaall timeout
                            int timeout = 0;
                            do
                            {
                                await Task.Delay(500);
                                timeout++;
                            } while (this.loading && timeout < maxTimeOutCount);
                            // Timing out with loading still set means no reply arrived. A reply
                            // that lands on the last poll still counts.
                            if (timeout >= maxTimeOutCount && loading == true)
                            {
                                renameSuccess = false;
                            }

                            if (this.renameSuccess)
                            {
                                UserDialogs.Instance.ShowSuccess(LocalizedStrings.IlluminationPage_RenameSuccess, 2000);
                                itemClicked.Name = itemClicked.UnderlyingDevice.Name;
                            }
                            else
                            {
                                BluetoothService.GetInstance().SingleDeviceNameChanged -= onSingleDeviceNameChanged;
                                UserDialogs.Instance.ShowError(LocalizedStrings.IlluminationPage_RenameError, 2000);
                                return;
                            }


                        }
                        else
                        {
                            BluetoothService.GetInstance().SingleDeviceNameChanged -= onSingleDeviceNameChanged;
                            UserDialogs.Instance.ShowError(LocalizedStrings.IlluminationPage_RenameError, 2000);
                            return;
                        }
                    }
                }
                catch (Exception exception)
                {
                    BluetoothService.GetInstance().SingleDeviceNameChanged -= onSingleDeviceNameChanged;
                    UserDialogs.Instance.ShowError(LocalizedStrings.IlluminationPage_RenameError, 2000);
                    return;
                }



                // Major and minor are compared separately, so each must meet its own minimum.
                if (itemClicked.UnderlyingDevice.MajorVersion >= Constants.Major_version && itemClicked.UnderlyingDevice.MinorVersion >= Constants.Minor_version)
                {   
                    // The work-period command takes a group-style target built from the single
                    // device id, with null passed as the period.
                    var deviceToConfigure = new GroupDevice(itemClicked.UnderlyingDevice.DeviceId);
                    BluetoothService.GetInstance().SetDeviceWorkPeriodOk += onSetDeviceWorkPeriodOk;
                    await Task.Delay(1000);

                    if (BluetoothService.GetInstance().SetDeviceWorkPeriod(deviceToConfigure, null))
                    {
                        UserDialogs.Instance.ShowLoading(LocalizedStrings.IlluminationPage_PeriodResettingInProgress);
                        this.loading = true;
                        // Starts false here, unlike the rename, so only a handler reporting IsOk
                        // marks success.
                        this.resetPeriodSuccess = false;

                        //overaall timeout
                        int timeout = 0;
                        do
                        {
                            await Task.Delay(500);
                            timeout++;
                        } while (this.loading && timeout < maxTimeOutCount);
                        if (timeout >= maxTimeOutCount && loading == true)
                        {
                            resetPeriodSuccess = false;
                        }

                        if (this.resetPeriodSuccess)
                        {
                            UserDialogs.Instance.ShowSuccess(LocalizedStrings.WeekPage_Success, 2000);
                        }
                        else
                        {
                            BluetoothService.GetInstance().SetDeviceWorkPeriodOk -= onSetDeviceWorkPeriodOk;
                            UserDialogs.Instance.ShowError(LocalizedStrings.WeekPage_Error, 2000);
                            return;
                        }
                    }
                    else
                    {
                        BluetoothService.GetInstance().SetDeviceWorkPeriodOk -= onSetDeviceWorkPeriodOk;
                        UserDialogs.Instance.ShowError(LocalizedStrings.WeekPage_Error, 2000);
                        return;
                    }
                }
            }

            // The same call is used for both directions. The branch below mirrors the item's
            // current state to decide which completion to wait for.
            if (BluetoothService.GetInstance().AssociateDevice(itemClicked.UnderlyingDevice))
            {
                int timeout = 0;
                if (!itemClicked.IsAssociated)
                {
                    using (var dialog = UserDialogs.Instance.Progress(LocalizedStrings.AssociationPage_MsgAssociatingDevice))
                    {
                        // The timeout counts only polls in which the percentage did not move, so
                        // an association that keeps advancing is not cut off. For example, 30
                        // polls stuck at 40 give up after about 15 seconds.
                        do
                        {
                            await Task.Delay(500);
                            if (dialog.PercentComplete == associationPercent)
                            {
                                timeout++;
                            }
                            else
                            {
                                timeout = 0;
                            }

                            dialog.PercentComplete = associationPercent;
                        }
                        while (dialog.PercentComplete < 100 && timeout < maxTimeOutCount);

                        if (timeout >= maxTimeOutCount)
                        {
                            UserDialogs.Instance.ShowError(LocalizedStrings.AssociationPage_AddError, 2000);
                            await Task.Delay(1000);
                            return;
                        }
                    }
                }
                else
                {
                    // Detaching reports no progress, so this waits a flat 30 polls for isDetaching
                    // to be cleared.
                    UserDialogs.Instance.ShowLoading(LocalizedStrings.AssociationPage_MsgDetachingDevice);
                    isDetaching = true;
                    do
                    {
                        await Task.Delay(500);
                        timeout++;
                    } while (isDetaching && timeout < maxTimeOutCount);

                    if (timeout >= maxTimeOutCount)
                    {
                        UserDialogs.Instance.ShowError(LocalizedStrings.AssociationPage_RemoveError, 2000);
                        await Task.Delay(1000);
                        return;
                    }
                }

                // The flag is flipped only after the device confirmed, so the icon stays in step
                // with the device.
                itemClicked.IsAssociated = !itemClicked.IsAssociated;
                associationPercent = 0;
                UserDialogs.Instance.ShowSuccess(LocalizedStrings.AssociationPage_MsgComplete, 2000);
                await Task.Delay(1000);

            }
            else
            {
                UserDialogs.Instance.Alert(LocalizedStrings.AssociationPage_MsgError);
                await Task.Delay(1000);
            }

        }

        private void ShowSucces(string text)
        {
            // Posts the toast onto the main thread so it can be called from code not running on
            // the UI thread.
            Device.BeginInvokeOnMainThread(() => {
                UserDialogs.Instance.ShowSuccess(text, 2000);
            });
        }

        private void ShowError(string text)
        {
            Device.BeginInvokeOnMainThread(() => {
                UserDialogs.Instance.ShowError(text, 2000);
            });
        }
    }
}
