/*
 * Runs a super-admin reset of the selected Bluetooth mesh devices shown in a list, handling one
 * device at a time. The reset handler drives a fixed chain of steps: drop the current mesh
 * connection, connect to and reset each device, reconnect through a bridge, associate the reset
 * devices, then rename associated devices whose name does not match a "LAMP_" name built from the
 * MAC. Each step arms a wait flag, sends a request to the BluetoothService singleton and polls a
 * completion flag every 500 ms. The event handlers attached in OnAppearing set those flags. Device
 * lists filled by one step feed the next, and finished devices are removed from the displayed
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.ListView.XForms;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using SwitchApp.Localization;
using SwitchApp.Bluetooth;
using SwitchApp.Service;
using SwitchApp.Devices;
using SwitchApp.Bluetooth.Events;
using SwitchApp.ViewModel;
using SwitchApp.CSR;
using SwitchApp.Tools.Style;
using Messier16.Forms.Controls;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Resources;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.Page.General
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuperAdminPage : ContentPage
    {
        /// <summary>
        /// Each m_waitFor flag arms one event handler. The handler reacts only while its flag is
        /// true and clears it on the first matching event, so one event completes one wait.
        /// m_associationInProgress is different: it is set on every association progress event and
        /// consumed by AssociateDevice to restart its timeout.
        /// </summary>
        private bool m_waitForDisconnection = false;
        private bool m_waitForConnection = false;
        private bool m_waitForAssociation = false;
        private bool m_waitForNameChange = false;
        private bool m_waitForDissociation = false;
        private bool m_waitForReset = false;
        private bool m_waitForDiscovery = false;
        private bool m_associationInProgress = false;

        /// <summary>
        /// Completion flags are set by the event handlers and polled by the async steps in 500 ms
        /// ticks. The steps clear them before or after waiting, so a true value left by an earlier
        /// step cannot end the next wait early.
        /// </summary>
        private bool m_associationEnded = false;
        private bool m_disconnectionEnded = false;
        private bool m_connectionEnded = false;
        private bool m_nameChangeEnded = false;
        private bool m_dissociationEnded = false;
        private bool m_resetEnded = false;
        private bool m_discoveryEnded = false;


        /// <summary>
        /// Items shown in lvDevice. A device is removed from here once its reset or rename
        /// finishes, and btnReset builds its work list from the items here whose IsChecked is true.
        /// </summary>
        private ObservableCollection<SingleDeviceItem> m_bluetoothDevicesList = new ObservableCollection<SingleDeviceItem>();
        /// <summary>
        /// Holds separate SingleDeviceItem instances for the same devices and serves as
        /// ConnectBridge's connection candidates. Entries are only removed by the Clear in
        /// OnAppearing, so devices already processed stay here.
        /// </summary>
        private List<SingleDeviceItem> m_bluetoothBridgeList = new List<SingleDeviceItem>();
        private bool m_allCheckedStatus = false;
        private bool m_loading = true;
        /// <summary>
        /// Counts the devices that complete RenameDevice in the current run. It becomes the
        /// numerator of the final count/total message.
        /// </summary>
        private int devicesResetedCount = 0;
        /// <summary>
        /// ResetDevices fills this list with the devices that need association. ConnectBridge only
        /// connects when this list or the rename list is non-empty.
        /// </summary>
        private List<SingleDeviceItem> m_devicesToAssociateList = new List<SingleDeviceItem>();
        /// <summary>
        /// AssociateDevice fills this list with associated devices whose names lack the "LAMP_"
        /// prefix, and RenameDevice removes each device it finishes. An empty list at the end of
        /// the sequence is what triggers the mesh reset.
        /// </summary>
        private List<SingleDeviceItem> m_devicesToRenameList = new List<SingleDeviceItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SwitchApp.Page.General.SuperAdminPage"/> class.
        /// </summary>
        public SuperAdminPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When the Admin page is shown on the screen.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Applies the default white title style; iOS replaces it just below.
            Styler.GetInstance().MakeupLabel(lblPageTitle, Styler.LabelStyle.FamilyNunitoSemiBold | Styler.LabelStyle.SizeLarge | Styler.LabelStyle.ColorWhite);


            // On iOS the header gets a gray background, and the title is restyled black and
            // aligned to the bottom.
            if (Device.OS == TargetPlatform.iOS)
            {
                slHeader.BackgroundColor = SwitchColor.BackgroundGray;
                svBluetooth.BorderColor = SwitchColor.TextBlack;
                lblPageTitle.VerticalTextAlignment = TextAlignment.End;
                Styler.GetInstance().MakeupLabel(lblPageTitle, Styler.LabelStyle.FamilyNunitoSemiBold | Styler.LabelStyle.SizeLarge | Styler.LabelStyle.ColorBlack);
            }

            // Resets the service for the session's network, then attaches the seven handlers this
            // page polls. OnDisappearing detaches the same seven, which keeps subscriptions
            // balanced across appear and disappear cycles.
            BluetoothService.GetInstance().Reset(SessionService.GetInstance().Network);
            BluetoothService.GetInstance().DeviceDiscovered += newDeviceDiscovered;
            BluetoothService.GetInstance().MeshServiceConnected += ConnectionChanged;
            BluetoothService.GetInstance().AssociationProgress += AssociationChanged;
            BluetoothService.GetInstance().SingleDeviceNameChanged += NameChanged;
            BluetoothService.GetInstance().DeviceDisAssociated += DissociationChanged;
            BluetoothService.GetInstance().SingleDeviceChanged += ResetChanged;
            BluetoothService.GetInstance().SingleDeviceDiscovered += DiscoveryChanged;

            // Both lists are rebuilt from the service's known devices each time the page appears.
            // Names containing "BLA" in any letter case are left out, matching the filter in
            // newDeviceDiscovered.
            m_bluetoothDevicesList.Clear();
            m_bluetoothBridgeList.Clear();
            foreach (BluetoothDevice device in BluetoothService.GetInstance().GetDevices())
            {
                if (!device.Name.ToUpper().Contains("BLA"))
                {
                    m_bluetoothDevicesList.Add(new SingleDeviceItem(device));
                    m_bluetoothBridgeList.Add(new SingleDeviceItem(device));
                }
            }
            lvDevice.ItemsSource = m_bluetoothDevicesList;
            m_allCheckedStatus = false;
            lvDevice.RefreshView();
            // The view model receives onAllCheckChecked, the method that applies a select-all
            // state to every row.
            BindingContext = new SuperAdminItemViewModel(onAllCheckChecked);
        }

        /// <summary>
        /// When the Admin page is hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stopping the scan and clearing the pending lists means no queued association or
            // rename work carries over to the next visit.
            BluetoothService.GetInstance().DeviceDiscovered -= newDeviceDiscovered;
            BluetoothService.GetInstance().MeshServiceConnected -= ConnectionChanged;
            BluetoothService.GetInstance().AssociationProgress -= AssociationChanged;
            BluetoothService.GetInstance().SingleDeviceNameChanged -= NameChanged;
            BluetoothService.GetInstance().DeviceDisAssociated -= DissociationChanged;
            BluetoothService.GetInstance().SingleDeviceChanged -= ResetChanged;
            BluetoothService.GetInstance().SingleDeviceDiscovered -= DiscoveryChanged;
            BluetoothManager.BluetoothAdapter.StopScan();
            m_devicesToAssociateList.Clear();
            m_devicesToRenameList.Clear();
        }

        /// <summary>
        /// Runs the whole reset sequence for the checked devices in a fixed order: disconnect from
        /// the current bridge, reset each device, reconnect to a bridge, associate every reset
        /// device, then rename the associated ones. A true result from any step stops the sequence
        /// at once. Each step reads lists filled by the step before it, so the order cannot change
        /// unless those lists are rewired.
        /// </summary>
        private async void btnReset_ClickedAsync(object sender, EventArgs e)
        {
            // With nothing selected, the button stays usable and no Bluetooth work starts.
            if (lvDevice.SelectedItems.Count( ) == 0)
            {
                btnReset.IsEnabled = true;
                return;
            }

            m_devicesToAssociateList.Clear();
            m_devicesToRenameList.Clear();

            // The counter restarts so the final message reflects only this run.
            devicesResetedCount = 0;



            // The controls stay disabled for the whole sequence, so the selection and the lists
            // cannot change while the async steps walk them.
            slDevicesList.IsEnabled = false;
            cbAllDevice.IsEnabled = false;
            btnReset.IsEnabled = false;

            // All completion flags start false, so a true value left from an earlier run cannot
            // end the first waits early.
            m_disconnectionEnded = false;
            m_connectionEnded = false;
            m_associationEnded = false;
            m_nameChangeEnded = false;
            m_dissociationEnded = false;
            m_resetEnded = false;
            m_discoveryEnded = false;

            var devicesAssociatedList = new List<SingleDeviceItem>();
            var devicesRenamedList = new List<SingleDeviceItem>();
            var devicesToReset = new List<SingleDeviceItem>();

            // Scanning stays off for the whole run and is restarted after the success message.
            BluetoothManager.BluetoothAdapter.StopScan();

            BluetoothService.GetInstance().PopulateDeviceIndexList();

            // The work list comes from IsChecked, not from lvDevice.SelectedItems. On iOS,
            // onSelectionChanged keeps the two in step, and onAllCheckChecked sets IsChecked
            // directly.
            foreach (SingleDeviceItem device in m_bluetoothDevicesList)
            {
                if (device.IsChecked)
                {
                    devicesToReset.Add(device);
                }
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading(LocalizedStrings.SuperAdminPage_InitiateSequence);
            });

            // The current mesh connection is dropped before ResetDevices connects to individual
            // devices.
            await DisconnectBridge();

            if (await ResetDevices(devicesToReset))
                return;

            // Connects to a bridge only when ResetDevices has queued devices to associate.
            await ConnectBridge();

            // Every checked device goes through association, including ones whose reset step
            // failed. Only devices that associate successfully are passed on to the rename loop.
            foreach (SingleDeviceItem device in devicesToReset)
            {
                if (await AssociateDevice(device, devicesAssociatedList))
                    return;
            }

            foreach (SingleDeviceItem device in devicesAssociatedList)
            {
                if (await RenameDevice(device, devicesRenamedList))
                    return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading(LocalizedStrings.SuperAdminPage_ReleaseDevice);
            });


            // The list is empty only when every device queued for renaming was renamed in this
            // run, or none needed it. Only then are the service's and the adapter's mesh state
            // reset.
            if (m_devicesToRenameList.Count() == 0)
            {
                await BluetoothService.GetInstance().ResetMesh();
                BluetoothManager.BluetoothAdapter.ResetMesh();
            }

            btnReset.IsEnabled = true;
            cbAllDevice.IsEnabled = true;
            slDevicesList.IsEnabled = true;

            Device.BeginInvokeOnMainThread(() =>
            {
                // The numerator counts RenameDevice completions and the denominator counts all
                // checked devices. For example, 3 checked devices with 2 renamed show the success
                // text followed by "2/3".
                UserDialogs.Instance.ShowSuccess(LocalizedStrings.SuperAdminPage_Success + devicesResetedCount + "/" + devicesToReset.Count, 3100);
            });
            BluetoothManager.BluetoothAdapter.StartScan();

            // Holds the handler for 3 s, roughly the length of the 3100 ms success dialog.
            await Task.Delay(3000);
        }

        /// <summary>
        /// Asks the service to drop its connection and waits for ConnectionChanged to report it. It
        /// sends up to 2 requests, each followed by up to 12 polls of 500 ms, so the wait is at
        /// most about 12 s plus the final 1 s pause. It returns the same way whether or not the
        /// disconnection was seen.
        /// </summary>
        async Task DisconnectBridge()
        {
            int nbSend = 0;

            m_waitForDisconnection = true;
            m_disconnectionEnded = false;
            while (!m_disconnectionEnded && nbSend < 2)
            {
                int counter = 0;

                BluetoothService.GetInstance().DisconnectDevice();

                while (!m_disconnectionEnded && counter < 12)
                {
                    await Task.Delay(500);
                    counter++;
                }
                nbSend++;
            }

            // Cleared so the disconnection waits in ResetDevices start from false.
            m_disconnectionEnded = false;

            await Task.Delay(1000);
        }

        
        /// <summary>
        /// Connects to one device from m_bluetoothBridgeList, moving through the list on timeouts,
        /// and only when association or rename work is queued. Five counted attempts are allowed. A
        /// timed-out attempt or a device with no native handle adds 1, and each rotation to the
        /// next candidate adds another 1. When every candidate fails, about three connect requests
        /// are sent.
        /// </summary>
        async Task ConnectBridge()
        {
            if (m_bluetoothBridgeList.Count != 0)
            {
                if (m_devicesToAssociateList.Count != 0 || m_devicesToRenameList.Count() != 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.ShowLoading(LocalizedStrings.SuperAdminPage_BridgeConnection);
                    });

                    m_waitForConnection = true;

                    int deviceToConnect = 0;
                    int counter = 0;
                    int nbSend = 0;

                    m_connectionEnded = false;
                    while (!m_connectionEnded && nbSend < 5)
                    {
                        try
                        {
                            // A device with no native handle counts as a timed-out attempt, and no
                            // connect request is sent to it.
                            if (m_bluetoothBridgeList[deviceToConnect].Device.NativeDevice != null)
                            {
                                counter = 0;

                                // Each request waits up to 12 × 500 ms = 6 s for ConnectionChanged
                                // to set m_connectionEnded.
                                BluetoothService.GetInstance().ConnectDevice(m_bluetoothBridgeList[deviceToConnect].Device);

                                while (!m_connectionEnded && counter < 12)
                                {
                                    await Task.Delay(500);
                                    counter++;
                                }
                                nbSend++;
                                await Task.Delay(1000);
                            }
                            else
                            {
                                counter = 12;
                                nbSend++;
                            }
                        }
                        catch (NullReferenceException)
                        {
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                        catch (Exception)
                        {
                        }

                        // Rotation happens only after a timeout, and only while the current index
                        // is below the number of devices queued for association. Example with 3
                        // candidates and 2 queued devices: index 0 times out and moves to 1, index
                        // 1 times out and moves to 2, and index 2 gets the last attempt because 2
                        // is not below 2. The modulo keeps the index inside the bridge list.
                        if (counter >= 12 && deviceToConnect < m_devicesToAssociateList.Count())
                        {
                            await Task.Delay(2000);
                            nbSend++;
                            deviceToConnect = (deviceToConnect + 1) % m_bluetoothBridgeList.Count;
                        }
                    }
                    await Task.Delay(1000);
                }
            }
        }

        /// <summary>
        /// Renames one associated device when its current name differs from "LAMP_" plus four MAC
        /// characters, then removes it from the displayed list and counts it. A device whose MAC is
        /// empty, or whose name already matches, skips the rename and goes straight to the success
        /// path. On a rename timeout it shows an error and returns false before the device is
        /// counted, so btnReset moves on to the next device.
        /// </summary>
        async Task<bool> RenameDevice(SingleDeviceItem device_rename, List<SingleDeviceItem> devicesRenamedList)
        {
            int failcount = 0;
            int nbSend = 0;
            int counter = 0;

            if (failcount >= 5)
            {
                BluetoothManager.BluetoothAdapter.RestartBluetooth();
                await DisplayAlert("Bluetooth", LocalizedStrings.SuperAdminPage_BluetoothError, "Ok");
                btnReset.IsEnabled = true;
                cbAllDevice.IsEnabled = true;
                return true;
            }

            SingleDevice singleDevice_rename = BluetoothService.GetInstance().GetSingleDeviceByName(device_rename.Device.Name);

            if (!string.IsNullOrEmpty(singleDevice_rename.MacAddress))
            {
                // Characters 12–13 and 15–16 of the MAC text form the suffix. For
                // "00:11:22:33:44:55" they are "44" and "55", giving "LAMP_4455". Only the current
                // name is upper-cased before the comparison.
                string partialMac = singleDevice_rename.MacAddress.Substring(12, 2);
                string partialMac2 = singleDevice_rename.MacAddress.Substring(15, 2);
                string shouldBeName = "LAMP_" + partialMac + partialMac2;

                if (device_rename.Device.Name.ToUpper() != shouldBeName)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.ShowLoading(LocalizedStrings.SuperAdminPage_DeviceRename + device_rename.Device.Name);
                    });

                    if (singleDevice_rename != null)
                    {
                        if (singleDevice_rename.MacAddress == null)
                        {
                            singleDevice_rename.MacAddress = device_rename.Device.MacAddress;
                        }

                        // Arms NameChanged; only a reply with IsCmdOk completes this wait.
                        m_waitForNameChange = true;
                        nbSend = 0;

                        // Sends up to 2 rename requests, each waiting up to 40 × 500 ms = 20 s
                        // plus 1 s, so a silent device costs about 42 s. The last request's
                        // counter decides the outcome: a value of 40 means that request timed out.
                        while (!m_nameChangeEnded && nbSend < 2)
                        {
                            counter = 0;

                            // Only the prefix is passed here. The computed shouldBeName is used
                            // just to decide whether a request is sent at all.
                            BluetoothService.GetInstance().ChangeDeviceName(singleDevice_rename, "LAMP_");
                            
                            while (!m_nameChangeEnded && counter < 40)
                            {
                                await Task.Delay(500);
                                counter++;
                            }
                            nbSend++;
                            await Task.Delay(1000);
                        }

                        if (counter >= 40)
                        {
                            failcount++;

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                UserDialogs.Instance.ShowError(LocalizedStrings.SuperAdminPage_RenameFailed + device_rename.Device.Name, 2500);
                            });

                            await Task.Delay(3000);

                            return false;
                        }
                        else
                        {
                            failcount = 0;
                            await Task.Delay(1000);
                        }
                    }
                }
            }
            // Cleared so the next device's rename loop does not see this device's completion.
            m_nameChangeEnded = false;
            devicesRenamedList.Add(device_rename);
            m_devicesToRenameList.Remove(device_rename);

            // Removing the device from the displayed list and from the selection hides devices
            // that have finished.
            m_bluetoothDevicesList.Remove(device_rename);
            lvDevice.SelectedItems.Remove(device_rename);
            lvDevice.RefreshView();

            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowSuccess(LocalizedStrings.SuperAdminPage_Success + device_rename.Device.Name, 2500);
            });
            // This is the only place devicesResetedCount increases.
            devicesResetedCount++;
            await Task.Delay(3000);

            return false;
        }

        /// <summary>
        /// Associates one reset device with the mesh, retrying up to 3 times. On success it records
        /// the device in devicesAssociated and, when its name lacks the "LAMP_" prefix in any
        /// letter case, queues it for renaming. A device not found by name, or a third timeout,
        /// shows an error and returns false without recording it, so RenameDevice never sees that
        /// device.
        /// </summary>
        async Task<bool> AssociateDevice(SingleDeviceItem device_associate, List<SingleDeviceItem> devicesAssociated)
        {
            int failcount = 0;

            if (failcount >= 5)
            {
                BluetoothManager.BluetoothAdapter.RestartBluetooth();
                await DisplayAlert("Bluetooth", LocalizedStrings.SuperAdminPage_BluetoothError, "Ok");
                btnReset.IsEnabled = true;
                cbAllDevice.IsEnabled = true;
                return true;
            }

            // A device already queued for renaming is skipped and not added to devicesAssociated.
            if (m_devicesToRenameList.Contains(device_associate))
            {
                return false;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading(LocalizedStrings.SuperAdminPage_DeviceAssociation + device_associate.Device.Name);
            });

            SingleDevice singleDevice_associate = BluetoothService.GetInstance().GetSingleDeviceByName(device_associate.Device.Name);

            if (singleDevice_associate != null)
            {
                if (singleDevice_associate.MacAddress == null)
                {
                    singleDevice_associate.MacAddress = device_associate.Device.MacAddress;
                }

                // Each attempt sends the association request and polls m_associationEnded every
                // 500 ms. The 15-tick (7.5 s) timeout restarts whenever AssociationChanged reports
                // any progress. Example: progress events every 2 s keep the counter at 4 or below
                // until the 100 % event arrives.
                for (int i = 0; i < 3; i++)
                {
                    m_waitForAssociation = true;
                    int counter = 0;

                    m_associationEnded = false;

                    BluetoothService.GetInstance().AssociateDevice(singleDevice_associate);
                    while (!m_associationEnded && counter < 15)
                    {
                        await Task.Delay(500);
                        if (m_associationInProgress)
                        {
                            counter = 0;
                            m_associationInProgress = false;
                        }

                        counter++;
                    }

                    // Only a timeout on the third attempt fails the device; earlier timeouts fall
                    // through to the next attempt. Reaching the code after the loop therefore
                    // means some attempt completed.
                    if (counter >= 15 && i >= 2)
                    {
                        failcount++;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.ShowError(LocalizedStrings.SuperAdminPage_AssociationFailed + device_associate.Device.Name, 3500);
                        });
                        await Task.Delay(3000);
                        return false;
                    }

                    if (m_associationEnded)
                    {
                        break;
                    }
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowError(LocalizedStrings.SuperAdminPage_DiscoveryFailed + device_associate.Device.Name, 2500);
                });
                await Task.Delay(3000);
                return false;
            }
            devicesAssociated.Add(device_associate);

            if (!device_associate.Device.Name.ToUpper().StartsWith("LAMP_"))
            {
                m_devicesToRenameList.Add(device_associate);
            }
            await Task.Delay(1000);
           

            return false;
        }

        /// <summary>
        /// Resets each checked device in turn. A device the service does not know by name is
        /// connected to directly, sent the reset bytes and waited on for rediscovery; once
        /// disconnected, it is queued for association. A device the service already knows is queued
        /// only when its name lacks the "LAMP_" prefix; otherwise it is simply removed from the
        /// list. Five consecutive connection failures (failcount resets on each successful
        /// connection), followed by another device, restart Bluetooth, re-enable the controls and
        /// return true.
        /// </summary>
        async Task<bool> ResetDevices(List<SingleDeviceItem> devicesToReset)
        {
            int failcount = 0;
            int counter = 0;
            foreach (SingleDeviceItem device_reset in devicesToReset)
            {
                if (failcount >= 5)
                {
                    BluetoothManager.BluetoothAdapter.RestartBluetooth();
                    await DisplayAlert("Bluetooth", LocalizedStrings.SuperAdminPage_BluetoothError, "Ok");
                    btnReset.IsEnabled = true;
                    cbAllDevice.IsEnabled = true;
                    slDevicesList.IsEnabled = true;
                    UserDialogs.Instance.HideLoading();
                    return true;
                }

                SingleDevice singleDevice_reset = BluetoothService.GetInstance().GetSingleDeviceByName(device_reset.Device.Name);

                if (singleDevice_reset == null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.ShowLoading(LocalizedStrings.SuperAdminPage_ResetDevice + device_reset.Device.Name);
                    });

                    m_waitForConnection = true;

                    int nbSend = 0;

                    m_connectionEnded = false;
                    // Sends up to 5 connect requests, each waiting 6 s plus 1 s, with a disconnect
                    // and a 6 s pause after each miss. A device that never connects therefore
                    // costs about 65 s.
                    while (!m_connectionEnded && nbSend < 5)
                    {
                        counter = 0;

                        BluetoothService.GetInstance().ConnectDevice(device_reset.Device);

                        while (!m_connectionEnded && counter < 12)
                        {
                            await Task.Delay(500);
                            counter++;
                        }
                        await Task.Delay(1000);
                        nbSend++;

                        if (!m_connectionEnded)
                        {
                            BluetoothService.GetInstance().DisconnectDevice();
                            await Task.Delay(6000);
                        }
                    }

                    // A device that never connected is disconnected, counted in failcount and
                    // skipped without being queued.
                    if (counter >= 12 && !m_connectionEnded)
                    {
                        BluetoothService.GetInstance().DisconnectDevice();
                        failcount++;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.ShowError(LocalizedStrings.SuperAdminPage_ConnectionFailed + device_reset.Device.Name, 2500);
                        });

                        await Task.Delay(3000);
                        continue;
                    }
                    else
                    {
                        m_connectionEnded = false;
                        failcount = 0;
                        await Task.Delay(2000);
                        // The fixed string becomes bytes by casting each char, so each byte is
                        // that character's code. The result goes to DeviceInfoProtocol.ResetBridge
                        // along with the connected device.
                        var resetBytes = "22792403";
                        char[] values = resetBytes.ToCharArray();

                        byte[] byteValues = new byte[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            byteValues[i] = (byte)values[i];
                        }
                        // Both waits are armed before the 10 s pause, so a discovery or
                        // disconnection event arriving during the pause is not missed.
                        m_discoveryEnded = false;
                        m_waitForDiscovery = true;
                        DeviceInfoProtocol.ResetBridge(byteValues, device_reset.Device);

                        BluetoothService.GetInstance().SetDiscoverDevices(true);
                        m_disconnectionEnded = false;
                        m_waitForDisconnection = true;

                        await Task.Delay(10000);

                        counter = 0;
                        // After the fixed 10 s, waits up to 7.5 s more for DiscoveryChanged. A
                        // missed discovery only shows a short error, and the device still
                        // continues to the disconnect step.
                        while (!m_discoveryEnded && counter < 15)
                        {
                            await Task.Delay(500);
                            counter++;
                        }

                        if (counter >= 15)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                UserDialogs.Instance.ShowError(LocalizedStrings.SuperAdminPage_DiscoveryFailed + device_reset.Device.Name, 500);
                            });
                            await Task.Delay(1000);
                        }

                        nbSend = 0;
                        counter = 0;

                        // If the disconnection was already seen during the pause, this loop does
                        // not run and counter stays 0. Otherwise it sends up to 2 disconnect
                        // requests of 6 s each.
                        while (!m_disconnectionEnded && nbSend < 2)
                        {
                            counter = 0;

                            BluetoothService.GetInstance().DisconnectDevice();

                            while (!m_disconnectionEnded && counter < 12)
                            {
                                await Task.Delay(500);
                                counter++;
                            }
                            nbSend++;
                            await Task.Delay(1000);
                        }

                        // If the last disconnect request timed out, the device is skipped: it is
                        // not queued for association and stays in the list.
                        if (counter >= 12)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                UserDialogs.Instance.ShowError(LocalizedStrings.SuperAdminPage_DisconnectionFailed, 2500);
                            });

                            await Task.Delay(3000);
                            continue;
                        }

                        else
                        {
                            m_disconnectionEnded = false;

                            await Task.Delay(1000);

                            // Both branches queue the device for association. A device whose name
                            // has the "LAMP_" prefix is also removed from the displayed list and
                            // the selection right away.
                            if (!device_reset.Device.Name.ToUpper().StartsWith("LAMP_"))
                            {
                                m_devicesToAssociateList.Add(device_reset);
                            }

                            else
                            {
                                m_devicesToAssociateList.Add(device_reset);

                                m_bluetoothDevicesList.Remove(device_reset);
                                lvDevice.SelectedItems.Remove(device_reset);
                                lvDevice.RefreshView();
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    UserDialogs.Instance.ShowSuccess(LocalizedStrings.SuperAdminPage_Success + device_reset.Device.Name, 2000);
                                });
                            }
                            await Task.Delay(1000);
                        }
                    }
                }
                else
                {
                    // Handles a device the service already knows. This prefix test is
                    // case-sensitive, unlike the upper-cased tests elsewhere. Known devices that
                    // already carry the prefix are not queued, so ConnectBridge may find no work
                    // for them.
                    if (!device_reset.Device.Name.StartsWith("LAMP_"))
                    {
                        m_devicesToAssociateList.Add(device_reset);
                    }
                    else
                    {
                        m_bluetoothDevicesList.Remove(device_reset);
                        lvDevice.SelectedItems.Remove(device_reset);
                        lvDevice.RefreshView();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.ShowSuccess(LocalizedStrings.SuperAdminPage_Success + device_reset.Device.Name, 500);
                        });
                        await Task.Delay(1000);
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Restarts the adapter and pulses the scan button while Bluetooth comes back.
        /// </summary>
        void onBluetoothTapped(object sender, EventArgs e)
        {
            
            BluetoothManager.BluetoothAdapter.RestartBluetooth();
            StartAnim();
        }

        /// <summary>
        /// Skips names containing "BLA" in any letter case, and names already shown (compared
        /// case-insensitively against m_bluetoothDevicesList). Otherwise it adds a new item to both
        /// lists. Because only the displayed list is checked, a device removed after processing is
        /// added again if it is rediscovered.
        /// </summary>
        void newDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {
            if (!e.Device.Name.ToUpper().Contains("BLA"))
            {
                if (m_bluetoothDevicesList.FirstOrDefault(d => d.Device.Name.ToUpper() == e.Device.Name.ToUpper()) == null)
                {
                    m_bluetoothDevicesList.Add(new SingleDeviceItem(e.Device));
                    m_bluetoothBridgeList.Add(new SingleDeviceItem(e.Device));
                    lvDevice.RefreshView();
                }
            }
        }

        /// <summary>
        /// Selects or clears every row in lvDevice and sets IsChecked on every item, so btnReset's
        /// IsChecked scan matches the visible selection.
        /// </summary>
        void onAllCheckChecked(bool isChecked)
        {
            if (!isChecked)
            {
                lvDevice.SelectedItems.Clear();
                m_allCheckedStatus = false;
            }
            else
            {
                lvDevice.SelectAll();
                m_allCheckedStatus = true;
            }

            foreach (SingleDeviceItem device in m_bluetoothDevicesList)
            {
                device.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// A disconnected event completes an armed disconnection wait, and a connected event
        /// completes an armed connection wait. Events that match no armed wait are ignored.
        /// </summary>
        void ConnectionChanged(object sender, MeshServiceConnectedEventArgs e)
        {
            if (!e.IsConnected && m_waitForDisconnection)
            {
                m_waitForDisconnection = false;
                m_disconnectionEnded = true;
            }
            else if (e.IsConnected && m_waitForConnection)
            {
                m_waitForConnection = false;
                m_connectionEnded = true;
            }
        }

        /// <summary>
        /// Every progress event marks association activity for AssociateDevice's timeout; only a
        /// progress of 100 completes an armed wait.
        /// </summary>
        void AssociationChanged(object sender, AssociationProgressEventArgs e)
        {
            m_associationInProgress = true;
            if (m_waitForAssociation && e.Progress == 100)
            {
                m_waitForAssociation = false;
                m_associationEnded = true;
            }
        }

        /// <summary>
        /// Only a reply reporting success completes an armed rename wait; failed replies leave the
        /// wait running until its timeout.
        /// </summary>
        void NameChanged(object sender, SingleDeviceNameChangedEventArgs e)
        {
            if (m_waitForNameChange && e.IsCmdOk)
            {
                m_waitForNameChange = false;
                m_nameChangeEnded = true;
            }
        }

        /// <summary>
        /// Uses the same armed-flag pattern for dissociation; the event's contents are not
        /// examined.
        /// </summary>
        void DissociationChanged(object sender, DeviceDisAssociatedEventArgs e)
        {
            if (m_waitForDissociation)
            {
                m_waitForDissociation = false;
                m_dissociationEnded = true;
            }
        }

        void ResetChanged(object sender, SingleDeviceChangedEventArgs e)
        {
            if (m_waitForReset)
            {
                m_waitForReset = false;
                m_resetEnded = true;
            }
        }

        /// <summary>
        /// ResetDevices arms this wait before sending the reset. Any single-device discovery event
        /// that arrives while armed completes it, whichever device it names.
        /// </summary>
        void DiscoveryChanged(object sender, SingleDeviceDiscoveredEventArgs e)
        {
            if (m_waitForDiscovery)
            {
                m_waitForDiscovery = false;
                m_discoveryEnded = true;
            }
        }

        /// <summary>
        /// Fades btnScan to 25 % and back in 300 ms steps for at least 5 cycles (about 3 s), and
        /// keeps cycling while m_loading is true. m_loading is read from the service's
        /// IsInitializationComplete once, before the loop. The button stays disabled while the
        /// animation runs.
        /// </summary>
        private async void StartAnim()
        {
            m_loading = BluetoothService.GetInstance().IsInitializationComplete;
            btnScan.IsEnabled = false;

            int compteur = 0;

            do
            { 
                await Task.WhenAll(
                    btnScan.FadeTo(0.25, 300, Easing.Linear)
                );

                await Task.WhenAll(
                    btnScan.FadeTo(1, 300, Easing.Linear)
                );

                compteur++;
            }
            while (m_loading || compteur < 5);

            btnScan.IsEnabled = true;
        }

        void onSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // Only on iOS is the selection change copied into IsChecked.
            if (Device.OS == TargetPlatform.iOS)
            {
                refreshSelection();
            }
        }

        /// <summary>
        /// Clears IsChecked on every item, then sets it again for the selected rows, so IsChecked
        /// mirrors SelectedItems exactly.
        /// </summary>
        void refreshSelection()
        {
            foreach (var item in m_bluetoothDevicesList)
            {
                item.IsChecked = false;
            }
            foreach (var item in lvDevice.SelectedItems)
            {
                ((SingleDeviceItem)item).IsChecked = true;
            }
        }
    }
}
