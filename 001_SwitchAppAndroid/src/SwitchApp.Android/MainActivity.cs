/*
 * Hosts the Forms app, finds Bluetooth LE devices that can act as a bridge into a mesh network,
 * connects through a bound mesh service, and runs a request and reply exchange with the mesh
 * devices. OnCreate binds the service, starts LE scanning and a timer that switches scanning on
 * and off, while OnLeScan and ConnectCallBack add matching devices to BluetoothService.
 * StartScanBLE, Connect and RunnableConnectTimeout hand a bridge to the service and move to the
 * next candidate if no connection follows. The service reports back through MeshHandler, which
 * starts the RunnableQuery polling thread and reassembles block data that ParseData matches
 * against lastCmdType. Commands are split into packets by SendNextPacket and retried by
 * ReSendData, and all of these share lastCmdType, m_deviceId, the fail counters and the reply
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Com.Csr.Mesh;
using Android.Bluetooth;
using SwitchApp.CSR;
using SwitchApp.Class;
using SwitchApp.Bluetooth;
using SwitchApp.Devices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.SfRangeSlider.XForms;
using ZXing.Net.Mobile.Android;
using System.Timers;
using SwitchApp.Droid.Permissions;
using SwitchApp.Permissions;
using Messier16.Forms.Android.Controls;
using Acr.UserDialogs;
using BluetoothAdapter = Android.Bluetooth.BluetoothAdapter;

namespace SwitchApp.Droid
{
    /// <summary>
    /// ConfigurationChanges for orientation and screen size keep Android from recreating the
    /// activity on rotation. The bound service, the handler and the scan state held in fields
    /// therefore live as long as this instance.
    /// </summary>
    [Activity(Label = "Switch", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity,
                                BluetoothAdapter.ILeScanCallback
    {
        /// <summary>
        /// Set by the constructor to the most recently constructed instance. Other code can reach
        /// the running activity through it without being given a Context.
        /// </summary>
        public static Activity Activity;

        public MainActivity()
        {
            Activity = this;
        }

        protected override async void OnCreate(Bundle bundle)
        {
            // FormsAppCompatActivity reads these two layout ids inside base.OnCreate, so they must
            // be assigned before that call.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            // Keeps the display on while the activity is visible. Scans, packet sends and retries
            // run on timers and handler posts that continue while the app sits open.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            // The ZXing, Forms, Messier16 and UserDialogs setup runs before LoadApplication, so
            // that pages built by App can use these libraries.
            global::ZXing.Net.Mobile.Forms.Android.Platform.Init();
            global::Xamarin.Forms.Forms.Init(this, bundle);
            Messier16Controls.InitAll();
            UserDialogs.Init(this);

            // Converts pixels to density-independent units by dividing by the density, and the
            // cast truncates the result. For example, 1080 pixels at density 3.0 gives 360.
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            App.AndroidTimePickerStyleId = Resource.Style.TimePickerLight;
           
            // This adapter starts and stops every scan in this class, and RestartBluetooth and
            // StartReset use it to turn the radio off and on.
            m_bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

            // The handler is created on the UI thread inside OnCreate, so service messages and
            // every runnable posted to it run on that thread.
            m_meshHandler = new MeshHandler(this);
            // The runnables are created once and reused. Passing the same instance to
            // RemoveCallbacks before each PostDelayed keeps at most one pending copy of each.
            m_connectTimeOut = new RunnableConnectTimeout(this);

            // AutoCreate starts MeshService if it is not running. m_service stays null until
            // ServiceConnection.OnServiceConnected runs, which happens after OnCreate returns.
            Intent intent = new Intent(this, typeof(MeshService));
            m_serviceConnection = new ServiceConnection(this);
            BindService(intent, m_serviceConnection, Bind.AutoCreate);

            m_connectCallBack = new ConnectCallBack(this);
            m_resendData = new ReSendData(this);
            m_sendNextPacket = new SendNextPacket(this);
            m_reSendGetWorkTime = new ReSendGetWorkTime(this);
            m_reSendGetWorkPeriod = new ReSendGetWorkPeriod(this);

            // Only the object is built here. Its Run method starts on a new thread when
            // MeshHandler first receives MESSAGE_CONNECTED and no polling thread is running.
            _threadRunnableQuery = new RunnableQuery(this);

            RequestedOrientation = ScreenOrientation.Portrait;
            // Awaiting hands control back to Android. The scan start, the timer setup and
            // LoadApplication run only after the user has answered the permission request. If
            // permission is refused, Finish is called.
            var status = await RequestLocationPermissionIfNeeded();
            if (status)
            {
                // This activity is the scan callback, so each advertisement reaches OnLeScan
                // below, which fills the candidate bridge list in BluetoothService.
                m_bluetoothAdapter.StartLeScan(this);
            } else
            {
                Finish();
            }

            // System.Timers raises Elapsed on a thread-pool thread every 10 s at first.
            // scanBLEPeriodic then changes Interval on each tick to alternate scan and pause
            // periods.
            _timer = new System.Timers.Timer();
            _timer.Interval = 10000;
            _timer.Elapsed += scanBLEPeriodic;
            _timer.Enabled = true;

            LoadApplication(new App());
            new global::Syncfusion.SfRangeSlider.XForms.Droid.SfRangeSliderRenderer();
        }

        /// <summary>
        /// Asks for location only when it is not already granted. If the result dictionary has no
        /// Location entry, the earlier non-granted status is kept, so the method returns false. It
        /// returns true only for Granted.
        /// </summary>
        async Task<bool> RequestLocationPermissionIfNeeded()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(SwitchApp.Permissions.Permission.Location);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(SwitchApp.Permissions.Permission.Location);
                if (results.ContainsKey(SwitchApp.Permissions.Permission.Location))
                {
                    status = results[SwitchApp.Permissions.Permission.Location];
                }
            }
            if (status != PermissionStatus.Granted)
            {
                return false;
            }
            return true;
        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Both the ZXing handler and the permissions implementation get every result. The
            // await in RequestLocationPermissionIfNeeded completes only once
            // PermissionsImplementation receives this forwarded call.
            global::ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            PermissionsImplementation permissionsImple = CrossPermissions.Current as PermissionsImplementation;
            permissionsImple.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// The handler is detached from the service before the queue is cleared, so no new service
        /// message lands after the purge. RemoveCallbacksAndMessages with a null token drops every
        /// pending runnable and message, then the binding is released.
        /// </summary>
        public void Dispose()
        {
            m_service.SetContinuousLeScanEnabled(false);
            m_service.SetHandler(null);
            m_meshHandler.RemoveCallbacksAndMessages(null);
            UnbindService(m_serviceConnection);
        }

        //
        //*** Device Bluetooth Scan ***
        //
        public void OnLeScan(Android.Bluetooth.BluetoothDevice device, int rssi, byte[] scanRecord)
        {
            // Filters advertisements from the activity's own scan into candidate bridges. A device
            // needs a name and an unseen address, must be LE-only, must carry UUID_1 and UUID_2 at
            // record offsets 5 and 6, and must have a name of 1 to 9 characters. Any exception,
            // such as a scan record shorter than 7 bytes, is logged and the advertisement is
            // dropped.
            try
            {
                if (device == null || device.Name == null)
                {
                    return;
                }
                if (!m_scanAddreses.Contains(device.Address) &&
                    device.Type == BluetoothDeviceType.Le &&
                    scanRecord[INDEX_UUID_1] == UUID_1 && scanRecord[INDEX_UUID_2] == UUID_2 &&
                    !string.IsNullOrEmpty(device.Name) && device.Name.Length <= 9 && device.Name.Length > 0)
                {
                    // Names of 7 to 9 characters whose first seven characters equal "BLA-LED",
                    // ignoring case, are rejected. Shorter names skip the test because
                    // Substring(0, 7) would throw on them.
                    if (device.Name.Length >= 7)
                    {
                        if (device.Name.Substring(0, 7).ToUpper().Contains("BLA-LED")) return;
                    }
                    // The address is stored before the device is added, so later advertisements
                    // from it fail the Contains test. The set is cleared on
                    // MESSAGE_DISCONNECT_COMPLETE for non-super-admin users, which lets every
                    // device be added again.
                    m_scanAddreses.Add(device.Address);
                    SwitchApp.Bluetooth.BluetoothDevice d = new SwitchApp.Bluetooth.BluetoothDevice(device.Address, device.Name, 0, device);
                    m_bluetoothService.AddDevice(d);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Runs on the handler 10 s after StartScanBLE found no candidates. It stops scanning and
        /// connects to the first collected device if there is one. Otherwise it schedules itself
        /// again and restarts the scan, repeating every 10 s until a device appears or
        /// DisconnectDevice removes the pending action.
        /// </summary>
        private void scanTimeout()
        {
            m_meshHandler.RemoveCallbacks(m_actionTimeOut);
            m_bluetoothAdapter.StopLeScan(this);
            if (m_bluetoothService.GetDevices().Count > 0)
            {
                _bridge = m_bluetoothService.GetDevices()[0];
                Connect();
            }
            else
            {
                // The field holds the action last posted, which DisconnectDevice passes to
                // RemoveCallbacks to end this polling loop.
                m_actionTimeOut = () => scanTimeout();
                m_meshHandler.PostDelayed(m_actionTimeOut, 10000);
                m_bluetoothAdapter.StartLeScan(this);
            }
        }

        /// <summary>
        /// Timer callback on a pool thread. Starting from _isScanBleStarted false, the first tick
        /// starts scanning and sets 120 s, and the next tick stops scanning and sets 10 s. The
        /// cycle is 120 s of scanning followed by a 10 s pause. While a super-admin reset runs,
        /// each tick only stops scanning and waits 120 s, leaving the flag unchanged.
        /// </summary>
        private void scanBLEPeriodic(object sender, ElapsedEventArgs e)
        {
            if (m_isSuperAdminResetStarted)
            {
                _timer.Interval = 120000;
                m_bluetoothAdapter.StopLeScan(this);
                return;
            }
            if (_isScanBleStarted)
            {
                _timer.Interval = 10000;
                m_bluetoothAdapter.StopLeScan(this);
            }
            else
            {
                _timer.Interval = 120000;
                m_bluetoothAdapter.StartLeScan(this);
            }
            _isScanBleStarted = !_isScanBleStarted;
        }

        /// <summary>
        /// The list holds the entries passed to SetDeviceWorkTime, and the current entry is the one
        /// last sent. Both are null after ResetDeviceWorkTime, which makes ParseData take its
        /// no-list branch for the 0x1d reply.
        /// </summary>
        private List<DateTimingGroup> _dateTimingGroups;
        private DateTimingGroup _currentDateTimingGroup;

        /// <summary>
        /// The same pair for SetDeviceWorkPeriod, cleared by ResetDeviceWorkPeriod.
        /// </summary>
        private List<DatePeriodGroup> _datePeriodGroups;
        private DatePeriodGroup _currentDatePeriodGroup;

        /// <summary>
        /// Set by StopScan and cleared by StartScan. While true, scanBLEPeriodic keeps scanning off
        /// and MESSAGE_CONNECTED does not restart the timer.
        /// </summary>
        private bool m_isSuperAdminResetStarted;

        /// <summary>
        /// Saves the network passphrase that Connect passes to the service. With candidates already
        /// collected it connects to the first one at once. With none, non-super-admin users get
        /// scanTimeout armed for 10 s, while for a super-admin nothing is scheduled. An exception
        /// is swallowed and false is returned.
        /// </summary>
        public bool StartScanBLE(string network)
        {
            bool ret = false;
            try
            {
                _network = network;
                if (m_bluetoothService.GetDevices().Count > 0)
                {
                    _bridge = m_bluetoothService.GetDevices()[0];
                    Connect();
                }
                else 
                {
                    if (!SwitchApp.Bluetooth.BluetoothService.GetInstance().IsSuperAdmin) 
                    {
                        m_actionTimeOut = () => scanTimeout();
                        m_meshHandler.PostDelayed(m_actionTimeOut, 10000);
                    }
                }
                    
                ret = true;
            }
            catch (Exception ex)
            {
            }
            return ret;
        }

        /// <summary>
        /// Clearing _isWorkerThreadStarted makes RunnableQuery return before polling its next
        /// device. The bridge is then disconnected. The result is false only when one of these
        /// calls throws.
        /// </summary>
        public bool StopScanBLE()
        {
            bool ret = true;
            try
            {
                m_bluetoothAdapter.StopLeScan(this);
                if (m_connected)
                {
                    if (_isWorkerThreadStarted)
                    {
                        _isWorkerThreadStarted = false;
                    }
                    m_service.DisconnectBridge();
                }
            }
            catch (Exception ex)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Connects straight to a chosen device, where Connect lets the service's AutoConnect
        /// choose. With no bound service it returns false without acting. The handler and scan
        /// callback are installed before ConnectBridge, so connection messages reach MeshHandler.
        /// Only Java.Lang.Exception is caught, so other exception types reach the caller.
        /// </summary>
        public bool ConnectToDevice(SwitchApp.Bluetooth.BluetoothDevice device, string network)
        {
            bool ret = false;
            try
            {
                if (m_service != null)
                {
                    _bridge = device;
                    _network = network;
                    // The counter restarts at 1 for this direct attempt. Connect adds one per
                    // call, and OnConnected resets it to zero.
                    m_numConnectAttempts = 0;
                    m_numConnectAttempts += 1;
                    // The largest time-to-live the service allows, so mesh messages can be relayed
                    // over the most hops.
                    m_service.TTL = MeshService.MaxTtl;
                    m_service.SetDeviceDiscoveryFilterEnabled(true);
                    m_service.SetMeshListeningMode(true, true);
                    m_service.SetHandler(m_meshHandler);
                    m_service.SetLeScanCallback(m_connectCallBack);
                    m_service.SetNetworkPassPhrase(_network);

                    m_service.ConnectBridge((Android.Bluetooth.BluetoothDevice)_bridge.NativeDevice);
                    ret = true;
                }
            }
            catch (Java.Lang.Exception ex)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Same service setup as ConnectToDevice, followed by AutoConnect with DEVICE_SCAN_TIMEOUT.
        /// For non-super-admin users RunnableConnectTimeout is posted first. If no connection
        /// arrives within CONNECT_WAIT_TIME_MS (10 s), it picks the next candidate and calls
        /// Connect again, which repeats until OnConnected cancels it.
        /// </summary>
        private void Connect()
        {
            m_numConnectAttempts += 1;
            m_service.TTL = MeshService.MaxTtl;
            m_service.SetDeviceDiscoveryFilterEnabled(true);
            m_service.SetMeshListeningMode(true, true);
            m_service.SetHandler(m_meshHandler);
            m_service.SetLeScanCallback(m_connectCallBack);
            m_service.SetNetworkPassPhrase(_network);
            if (!m_bluetoothService.IsSuperAdmin)
            {
                m_meshHandler.PostDelayed(m_connectTimeOut, CONNECT_WAIT_TIME_MS);
                m_service.AutoConnect(1, DEVICE_SCAN_TIMEOUT, 0, 2);
            }
            else
            {
                m_service.AutoConnect(1, DEVICE_SCAN_TIMEOUT, 0, 2);
            }
        }

        /// <summary>
        /// With no bridge chosen, the pending scanTimeout action is removed first so it cannot
        /// restart scanning and connect after the disconnect. Returns false only on a Java
        /// exception.
        /// </summary>
        public bool DisconnectDevice(SwitchApp.Bluetooth.BluetoothDevice device)
        {
            bool ret = true;
            try
            {
                if (m_service != null)
                {
                    if (_bridge != null)
                    {
                        m_service.DisconnectBridge();
                    }
                    else
                    {
                        if (m_actionTimeOut != null)
                            m_meshHandler.RemoveCallbacks(m_actionTimeOut);
                        m_service.DisconnectBridge();
                    }
                }
            }
            catch (Java.Lang.Exception ex)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Behaves like the overload that takes a device.
        /// </summary>
        public bool DisconnectDevice()
        {
            bool ret = true;
            try
            {
                if (m_service != null)
                {
                    if (_bridge != null)
                    {
                        m_service.DisconnectBridge();
                    }
                    else
                    {
                        if (m_actionTimeOut != null)
                            m_meshHandler.RemoveCallbacks(m_actionTimeOut);
                        m_service.DisconnectBridge();
                    }
                }
            }
            catch (Java.Lang.Exception ex)
            {
                ret = false;
            }
            return ret;
        }

        public void SetDiscoverDevices(bool isDiscoverable)
        {
            // Connect and MESSAGE_CONNECTED turn this filter back on, so a false set here lasts
            // only until one of them runs.
            m_service.SetDeviceDiscoveryFilterEnabled(isDiscoverable);
        }

        /// <summary>
        /// Takes the next free device id from BluetoothService, and an id of 0 or less returns
        /// false without sending. SetNextDeviceId comes before AssociateDevice so the service
        /// assigns that id. The stored transaction id is what MessageTimeout compares against.
        /// Progress and completion arrive as the ASSOCIATE_PROGRESS and ASSOCIATED messages.
        /// </summary>
        public bool AssociateDevice(SingleDevice device)
        {
            try
            {
                int nextdeviceid = m_bluetoothService.GetDeviceIndex();
                if (nextdeviceid > 0)
                {
                    m_service.SetDeviceDiscoveryFilterEnabled(true);
                    m_service.SetNextDeviceId(nextdeviceid);
                    m_transactionId = m_service.AssociateDevice(device.UuidHash, 0, false);

                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                    return false;
            }
        }

        public bool RemoveDevice(SingleDevice device)
        {
            try
            {
                // Returns true once the reset request has been issued. MeshHandler reports
                // RemoveDeviceDone when the device is discovered again carrying a positive id.
                m_deviceId = device.DeviceId;
                ConfigModelApi.ResetDevice(device.DeviceId);
                
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool AddDeviceToGroup(SingleDevice device, GroupDevice groupDevice)
        {
            try
            {
                // The same free slot index is written for model 19 and for
                // DataModelApi.ModelNumber, so both models of the device share the group at one
                // position. MESSAGE_MESH_RESPONSE_GROUP later passes the reported slot to
                // ValidateAddDeviceToGroup.
                int index = device.GetFirstGroupSlotAvailableIndex();
                GroupModelApi.SetModelGroupId(device.DeviceId, 19, index, 0, groupDevice.DeviceId);                
                GroupModelApi.SetModelGroupId(device.DeviceId, DataModelApi.ModelNumber, index, 0, groupDevice.DeviceId);                
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool RemoveDeviceFromGroup(SingleDevice device, GroupDevice groupDevice)
        {
            try
            {
                // Returns false without sending when the device is not in the group. Otherwise the
                // freed slot of both models is overwritten with DeviceId.OFF_COMMAND_GROUP, the
                // value association writes into slot 0.
                if (device.BelongToGroup(groupDevice.DeviceId)) {
                    int index = device.RemoveGroup(groupDevice.DeviceId);
                    GroupModelApi.SetModelGroupId(device.DeviceId, 19, index, 0, DeviceId.OFF_COMMAND_GROUP);
                    GroupModelApi.SetModelGroupId(device.DeviceId, DataModelApi.ModelNumber, index, 0, DeviceId.OFF_COMMAND_GROUP);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool ChangeDeviceName(SingleDevice device)
        {
            bool ret = true;
            try
            {
                // curdeviceID lets block data from this device through the MeshHandler filter, and
                // lastCmdType 0x26 lets ParseData accept the 0x27 reply.
                m_deviceId = device.DeviceId;
                m_service.SetContinuousLeScanEnabled(true);
                DeviceInfoProtocol.curdeviceID = device.DeviceId;
                lastCmdType = 0x26;

                string mac1, mac2;
                // Assumes MacAddress has the form "AA:BB:CC:DD:EE:FF", where offsets 12 and 15
                // hold the last two octets. For example, "Lamp" becomes "LampEEFF". The change is
                // made on the device object, so a second call appends the octets again.
                mac1 = device.MacAddress.Substring(12, 2);
                mac2 = device.MacAddress.Substring(15, 2);

                device.Name = device.Name + mac1 + mac2;

                // Encoding.ASCII turns characters outside ASCII into '?'. mName is kept so
                // RepeatSetDeviceName can resend the same bytes.
                mName = Encoding.ASCII.GetBytes(device.Name);

                DeviceInfoProtocol.StartSendCmdData(device.DeviceId, 0x26, mName);

                setNameFailCount = 0;
                m_meshHandler.RemoveCallbacks(m_sendNextPacket);
                // The first packet goes out after 10 ms, and SendNextPacket keeps posting itself
                // until the command is fully sent.
                m_meshHandler.PostDelayed(m_sendNextPacket, 10);
            }
            catch (Exception ex)
            {
                // A missing or short MacAddress makes Substring throw. The method then falls back
                // to requesting the MAC, with lastCmdType 0x14 so the 0x15 reply fills it in.
                ret = false;
                lastCmdType = 0x14;

                DeviceInfoProtocol.getDeviceMac(device.DeviceId);
            }
            return ret;
        }

        public bool GetDeviceName(int deviceId)
        {

            // Stores the id and turns on continuous scanning only for ids of 0x8000 or more. Every
            // path returns false.
            m_deviceId = deviceId;
            if (deviceId >= 0x8000)
            {
                m_service.SetContinuousLeScanEnabled(true);
            }
            return false;
        }

        /// <summary>
        /// Called on the first MESSAGE_CONNECTED. Removing the pending connect timeout keeps
        /// RunnableConnectTimeout from switching to another bridge after the link is up.
        /// </summary>
        private void OnConnected()
        {
            m_numConnectAttempts = 0;
            m_meshHandler.RemoveCallbacks(m_connectTimeOut);
            m_connected = true;
        }

        public bool SetLightPower(Device device)
        {
            int result = 0;
            // Sends the opposite of the device's current state: powered devices get Off and others
            // get On. It returns true when SetState returns 0. The local state changes only when
            // the power or light state messages arrive.
            if (device.GetPowered())
            {
                result = PowerModelApi.SetState(device.DeviceId, PowerModelApi.PowerState.Off, false);
            }
            else
            {
                result = PowerModelApi.SetState(device.DeviceId, PowerModelApi.PowerState.On, false);
            }

            if (result == 0)
                return true;
            return false;
        }

        private void MessageTimeout(int expectedMessage, int id, int meshRequestId)
        {
            // Acts only when the timed-out request is the one last stored in m_transactionId, so
            // timeouts of older requests are ignored. Setting both flags ends RunnableQuery's wait
            // loop early and counts the try as a timeout.
            if (m_transactionId == meshRequestId)
            {
                _bHasCommandReturn = true;
                _bIsTimeOut = true;
            }
        }

        private void ParseData(int deviceid, byte[] dat, int transactionId)
        {
            // Layout is [code][length][payload]. Codes below 0x10 are ignored. The header and
            // payload are copied into arrData, which cuts off whatever remains in the reused
            // 512-byte mData buffer. Each case except 0x25 acts only when lastCmdType equals its
            // code minus one, so late replies to an earlier command are dropped.
            if (dat == null || dat.Length < 2)
            {
                return;
            }

            if (dat[0] >= 0x10)
            {
                int len = (dat[1] & 0xFF);
                // The length is at most 255, so with the 512-byte mData buffer this check always
                // passes. It only rejects shorter arrays.
                if (len + 2 > dat.Length)
                {
                    return;
                }
                byte[] arrData = new byte[len + 2];
                Array.Copy(dat, 0, arrData, 0, 2 + len);

                switch (arrData[0])
                {
                    case 0x15: // device Mac address
                        // Fills the MAC only for a known device that has none yet, so an existing
                        // MAC is kept. Six payload bytes are formatted as uppercase hex pairs
                        // joined by colons, for example 0x0A, 0x1B and so on giving "0A:1B:...".
                        // Setting _bHasCommandReturn ends RunnableQuery's MAC wait. If no update
                        // happens, that loop waits until it times out.
                        if (lastCmdType == 0x14 && len >= 6)
                        {
                            SingleDevice dv = m_bluetoothService.GetIlluminations(deviceid);
                            if (dv != null && String.IsNullOrEmpty(dv.MacAddress))
                            {
                                byte[] response = new byte[6];

                                m_meshHandler.RemoveCallbacks(m_resendData);
                                Array.Copy(arrData, 2, response, 0, 6);
                                string macString = response[0].ToString("X2");
                                macString += ":" + response[1].ToString("X2");
                                macString += ":" + response[2].ToString("X2");
                                macString += ":" + response[3].ToString("X2");
                                macString += ":" + response[4].ToString("X2");
                                macString += ":" + response[5].ToString("X2");

                                dv.MacAddress = macString;
                                m_bluetoothService.MergeBluetoothData(macString, false);

                                getLedMacFailCount = 0;
                                _bHasCommandReturn = true;
                            }
                        }
                        break;
                    case 0x17:
                        // Reply to SetDeviceSystemTime. Cancelling the resend and zeroing
                        // configLedFailCount stops ReSendData case 0x16 from sending the time
                        // again.
                        if (lastCmdType == 0x16)
                        {
                            m_meshHandler.RemoveCallbacks(m_resendData);
                            configLedFailCount = 0;
                        }
                        break;
                    case 0x19:
                        if (lastCmdType == 0x18)
                        {
                            byte[] resp = new byte[8];


                            // Takes exactly 8 payload bytes when present. Any other length yields
                            // a fixed default array instead.
                            if (len == 8)
                            {
                                Array.Copy(arrData, 2, resp, 0, 8);
                            }
                            else
                            {

                                resp[0] = 7;
                                resp[1] = 0xdf;
                                resp[2] = 1;
                                resp[3] = 1;
                                resp[4] = 0;
                                resp[5] = 0;
                                resp[6] = 0;
                                resp[7] = 0;


                            }
                            configLedFailCount = 0;
                        }
                        break;
                    case 0x1d:                        
                        // Reply to the first set-work-time packet. arrData[1] is the length byte,
                        // so the test means a one-byte payload of 0, which is handled as success.
                        // With more entries left, progress is reported, the position advances and
                        // the next entry goes out. Otherwise the transfer is reported finished.
                        // For 3 entries at position 0, 0 + 1 < 3 moves to 1. At position 2, 3 < 3
                        // fails and the transfer finishes.
                        if (lastCmdType == 0x1c)
                        {
                            this.m_meshHandler.RemoveCallbacks(m_resendData);
                            setWorkTimeContinueFailCount = 0;
                            if (arrData[1] == 1 && arrData[2] == 0)
                            {
                                if (_currentDateTimingGroup != null)
                                {
                                    if (_dateTimingGroups != null  && setWorkTimeDataPos + 1 < _dateTimingGroups.Count)
                                    {
                                        // _isCmdManaged blocks a duplicated reply from advancing
                                        // the position twice. The next send clears it.
                                        if (!_isCmdManaged)
                                        {
                                            _isCmdManaged = true;
                                            m_bluetoothService.SetDeviceWorkTimeContinue(deviceid, _currentGroupDevice.DeviceId, true, setWorkTimeDataPos);
                                            setWorkTimeDataPos++;
                                            SetDeviceWorkTimeContinue();
                                        }
                                    }
                                    else
                                    {
                                        if (_currentGroupDevice != null && !_isCmdManaged)
                                        {
                                            m_bluetoothService.SetDeviceWorkTimeFinished(deviceid, _currentGroupDevice.DeviceId, true);
                                            _currentGroupDevice = null;
                                            _currentDateTimingGroup = null;
                                        }
                                    }
                                }
                                else
                                {
                                    if (_currentGroupDevice != null)
                                    {
                                        m_bluetoothService.SetDeviceWorkTimeFinished(deviceid, _currentGroupDevice.DeviceId, true);
                                        _currentGroupDevice = null;
                                        _currentDateTimingGroup = null;
                                    }
                                }
                            }
                            else
                            {
                                if (_currentGroupDevice != null)
                                {
                                    m_bluetoothService.SetDeviceWorkTimeFinished(deviceid, _currentGroupDevice.DeviceId, false);
                                    _currentGroupDevice = null;
                                    _currentDateTimingGroup = null;
                                }
                            }
                        }
                        else
                        {
                            // A 0x1d arriving after a later command has started still ends the
                            // transfer as failed when it does not carry the success payload. It
                            // also stops any packets still being sent.
                            if (!(arrData[1] == 1 && arrData[2] == 0) && _dateTimingGroups != null)
                            {
                                this.m_meshHandler.RemoveCallbacks(this.m_sendNextPacket);
                                if (_dateTimingGroups.First() != null)
                                {
                                    if (_currentGroupDevice != null)
                                    {
                                        m_bluetoothService.SetDeviceWorkTimeFinished(deviceid, _currentGroupDevice.DeviceId, false);
                                        _currentGroupDevice = null;
                                        _currentDateTimingGroup = null;
                                    }
                                }
                            }
                        }
                        break;
                    case 0x29:
                        // Reply to the first set-work-period packet, following the 0x1d logic
                        // without a per-step progress report. A one-byte payload of 1 is also
                        // reported as a successful finish, and any other payload as a failure.
                        if (lastCmdType == 0x28)
                        {
                            this.m_meshHandler.RemoveCallbacks(m_resendData);
                            setWorkPeriodContinueFailCount = 0;
                            if (arrData[1] == 1 && arrData[2] == 0)
                            {
                                if (_currentDatePeriodGroup != null)
                                {
                                    if (_datePeriodGroups != null && setWorkPeriodDataPos + 1 < _datePeriodGroups.Count)
                                    {
                                        if (!_isCmdManaged)
                                        {
                                            _isCmdManaged = true;
                                            setWorkPeriodDataPos++;
                                            SetDeviceWorkPeriodContinue();
                                        }
                                    }
                                    else
                                    {
                                        if (_currentGroupDevice != null)
                                        {
                                            m_bluetoothService.SetDeviceWorkPeriodFinished(deviceid, _currentGroupDevice.DeviceId, true);
                                            _currentGroupDevice = null;
                                            _currentDatePeriodGroup = null;
                                        }
                                    }
                                }
                                else
                                {
                                    if (_currentGroupDevice != null)
                                    {
                                        m_bluetoothService.SetDeviceWorkPeriodFinished(deviceid, _currentGroupDevice.DeviceId, true);
                                        _currentGroupDevice = null;
                                        _currentDatePeriodGroup = null;
                                    }
                                }
                            }
                            else if (arrData[1] == 1 && arrData[2] == 1)
                            {
                                if (_currentGroupDevice != null)
                                {
                                    m_bluetoothService.SetDeviceWorkPeriodFinished(deviceid, _currentGroupDevice.DeviceId, true);
                                    _currentGroupDevice = null;
                                    _currentDatePeriodGroup = null;
                                }
                            }
                            else
                            {
                                if (_currentGroupDevice != null)
                                {
                                    m_bluetoothService.SetDeviceWorkPeriodFinished(deviceid, _currentGroupDevice.DeviceId, false);
                                    _currentGroupDevice = null;
                                    _currentDatePeriodGroup = null;
                                }
                            }
                        }
                        else
                        {
                            if (!(arrData[1] == 1 && arrData[2] == 0) && _datePeriodGroups != null)
                            {
                                this.m_meshHandler.RemoveCallbacks(this.m_sendNextPacket);
                                if (_datePeriodGroups.First() != null)
                                {
                                    if (_currentGroupDevice != null)
                                    {
                                        m_bluetoothService.SetDeviceWorkPeriodFinished(deviceid, _currentGroupDevice.DeviceId, false);
                                        _currentGroupDevice = null;
                                        _currentDatePeriodGroup = null;
                                    }
                                }
                            }
                        }
                        break;
                    case 0x1f:
                        // Reply to the follow-up work-time packets (0x1e) sent by
                        // SetDeviceWorkTimeContinue. It advances or finishes like 0x1d. Any
                        // non-success payload stops packet sending and reports failure.
                        if (lastCmdType == 0x1e)
                        {
                            this.m_meshHandler.RemoveCallbacks(m_resendData);
                            setWorkTimeContinueFailCount = 0;
                            if (arrData[1] == 1 && arrData[2] == 0)
                            {
                                if (_dateTimingGroups != null  && setWorkTimeDataPos + 1 < _dateTimingGroups.Count)
                                {
                                    if (!_isCmdManaged)
                                    {
                                        _isCmdManaged = true;
                                        m_bluetoothService.SetDeviceWorkTimeContinue(deviceid, _currentGroupDevice.DeviceId, true, setWorkTimeDataPos);
                                        setWorkTimeDataPos++;
                                        SetDeviceWorkTimeContinue();
                                    }
                                }
                                else
                                {
                                    if (_currentGroupDevice != null && !_isCmdManaged)
                                    {
                                        m_bluetoothService.SetDeviceWorkTimeFinished(deviceid, _currentGroupDevice.DeviceId, true);
                                        _currentGroupDevice = null;
                                        _currentDateTimingGroup = null;
                                    }
                                }
                            }
                            else
                            {
                                this.m_meshHandler.RemoveCallbacks(this.m_sendNextPacket);
                                if (_dateTimingGroups.First() != null)
                                {
                                    if (_currentGroupDevice != null)
                                    {
                                        m_bluetoothService.SetDeviceWorkTimeFinished(deviceid, _currentGroupDevice.DeviceId, false);
                                        _currentGroupDevice = null;
                                        _currentDateTimingGroup = null;
                                    }
                                }
                            }
                        }
                        break;
                    case 0x2b:
                        // Reply to the follow-up work-period packets (0x2a). It advances through
                        // SetDeviceWorkPeriodContinue or reports the finish. A non-success payload
                        // stops packet sending and reports failure.
                        if (lastCmdType == 0x2a)
                        {
                            this.m_meshHandler.RemoveCallbacks(m_resendData);
                            setWorkPeriodContinueFailCount = 0;
                            if (arrData[1] == 1 && arrData[2] == 0)
                            {
                                if (_datePeriodGroups != null && setWorkPeriodDataPos + 1 < _datePeriodGroups.Count)
                                {
                                    if (!_isCmdManaged)
                                    {
                                        _isCmdManaged = true;
                                        setWorkPeriodDataPos++;
                                        SetDeviceWorkPeriodContinue();
                                    }
                                }
                                else
                                {
                                    if (_currentGroupDevice != null)
                                    m_bluetoothService.SetDeviceWorkPeriodFinished(deviceid, _currentGroupDevice.DeviceId, true);
                                }
                            }
                            else
                            {
                                this.m_meshHandler.RemoveCallbacks(this.m_sendNextPacket);
                                if (_datePeriodGroups.First() != null)
                                {
                                    if (_currentGroupDevice != null)
                                    m_bluetoothService.SetDeviceWorkPeriodFinished(deviceid, _currentGroupDevice.DeviceId, false);
                                }
                            }
                        }
                        break;
                    case 0x21:
                        // Reply to the first work-time read (0x20), which needs a 12-byte payload.
                        // When packet[1] is 1, the entry is reported, the sequence advances and
                        // GetDeviceWorkTimeContinue asks for the next one. Any other value or
                        // length ends the read. If retries were needed, ReSendGetWorkTime is
                        // scheduled 1 s later to run the read once more from the start.
                        if (lastCmdType == 0x20)
                        {
                            this.m_meshHandler.RemoveCallbacks(m_resendData);
                            byte[] packet = new byte[12];


                            if (len == 12)
                            {
                                Array.Copy(arrData, 2, packet, 0, 12);
                                getWorkTimeContinueFailCount = 0;

                                if (packet[1] == 1)
                                {
                                    if (!_isCmdManaged)
                                    {
                                        DateTimingGroup dateTimingGroup = new DateTimingGroup(packet);
                                        m_bluetoothService.DateTimingGroupFound(dateTimingGroup);
                                        _isCmdManaged = true;
                                        mWorkTimeSeq++;
                                        GetDeviceWorkTimeContinue();
                                    }
                                }
                                else
                                {
                                    if (getWorkTimeStartFailCount > 0 || getWorkTimeContinueFailCount > 0)
                                    {
                                        m_meshHandler.PostDelayed(m_reSendGetWorkTime, 1000);
                                    }
                                    m_bluetoothService.GetDeviceWorkTimeFinished(_currentGroupDevice.DeviceId, true);
                                }
                            }
                            else
                            {
                                if (getWorkTimeStartFailCount > 0 || getWorkTimeContinueFailCount > 0)
                                {
                                    m_meshHandler.PostDelayed(m_reSendGetWorkTime, 1000);
                                }
                                m_bluetoothService.GetDeviceWorkTimeFinished(_currentGroupDevice.DeviceId, true);
                            }
                        }
                        break;
                    case 0x2d:
                        // Reply to the first work-period read (0x2c), with 6-byte entries. A
                        // 2-byte payload ends the read without scheduling a restart. Other lengths
                        // and a packet[1] other than 1 end it as in 0x21.
                        if (lastCmdType == 0x2c)
                        {
                            this.m_meshHandler.RemoveCallbacks(m_resendData);
                            byte[] packet = new byte[6];


                            if (len == 6)
                            {
                                Array.Copy(arrData, 2, packet, 0, 6);
                                getWorkPeriodContinueFailCount = 0;

                                if (packet[1] == 1)
                                {
                                    if (!_isCmdManaged)
                                    {
                                        DatePeriodGroup datePeriodGroup = new DatePeriodGroup(packet);
                                        m_bluetoothService.DatePeriodGroupFound(datePeriodGroup);
                                        _isCmdManaged = true;
                                        mWorkPeriodSeq++;
                                        GetDeviceWorkPeriodContinue();
                                    }
                                }
                                else
                                {
                                    if (getWorkPeriodStartFailCount > 0 || getWorkPeriodContinueFailCount > 0)
                                    {
                                        m_meshHandler.PostDelayed(m_reSendGetWorkPeriod, 1000);
                                    }
                                    m_bluetoothService.GetDeviceWorkPeriodFinished(_currentGroupDevice.DeviceId, true);
                                }
                            }
                            else if (len == 2)
                            {
                                m_bluetoothService.GetDeviceWorkPeriodFinished(_currentGroupDevice.DeviceId, true);
                            }
                            else
                            {
                                if (getWorkPeriodStartFailCount > 0 || getWorkPeriodContinueFailCount > 0)
                                {
                                    m_meshHandler.PostDelayed(m_reSendGetWorkPeriod, 1000);
                                }
                                m_bluetoothService.GetDeviceWorkPeriodFinished(_currentGroupDevice.DeviceId, true);
                            }
                        }
                        break;
                    case 0x23:
                        // Reply to follow-up work-time reads (0x22), handled like 0x21 but without
                        // clearing the continue fail counter.
                        if (lastCmdType == 0x22)
                        {
                            this.m_meshHandler.RemoveCallbacks(m_resendData);
                            byte[] packet = new byte[12];


                            if (len == 12)
                            {
                                Array.Copy(arrData, 2, packet, 0, 12);
                                if (packet[1] == 1)
                                {
                                    if (!_isCmdManaged)
                                    {
                                        DateTimingGroup dateTimingGroup = new DateTimingGroup(packet);
                                        m_bluetoothService.DateTimingGroupFound(dateTimingGroup);
                                        _isCmdManaged = true;
                                        mWorkTimeSeq++;
                                        GetDeviceWorkTimeContinue();
                                    }
                                }
                                else
                                {
                                    if (getWorkTimeStartFailCount > 0 || getWorkTimeContinueFailCount > 0)
                                    {
                                        m_meshHandler.PostDelayed(m_reSendGetWorkTime, 1000);
                                    }
                                    m_bluetoothService.GetDeviceWorkTimeFinished(_currentGroupDevice.DeviceId, true);
                                }
                            }
                            else
                            {
                                if (getWorkTimeStartFailCount > 0 || getWorkTimeContinueFailCount > 0)
                                {
                                    m_meshHandler.PostDelayed(m_reSendGetWorkTime, 1000);
                                }
                                m_bluetoothService.GetDeviceWorkTimeFinished(_currentGroupDevice.DeviceId, true);
                            }
                        }
                        break;
                    case 0x2f:
                        // Reply to follow-up work-period reads (0x2e), handled like 0x2d except
                        // that a 2-byte payload takes the generic finish path.
                        if (lastCmdType == 0x2e)
                        {
                            this.m_meshHandler.RemoveCallbacks(m_resendData);
                            byte[] packet = new byte[6];


                            if (len == 6)
                            {
                                Array.Copy(arrData, 2, packet, 0, 6);
                                if (packet[1] == 1)
                                {
                                    if (!_isCmdManaged)
                                    {
                                        DatePeriodGroup datePeriodGroup = new DatePeriodGroup(packet);
                                        m_bluetoothService.DatePeriodGroupFound(datePeriodGroup);
                                        _isCmdManaged = true;
                                        mWorkPeriodSeq++;
                                        GetDeviceWorkPeriodContinue();
                                    }
                                }
                                else
                                {
                                    if (getWorkPeriodStartFailCount > 0 || getWorkPeriodContinueFailCount > 0)
                                    {
                                        m_meshHandler.PostDelayed(m_reSendGetWorkPeriod, 1000);
                                    }
                                    m_bluetoothService.GetDeviceWorkPeriodFinished(_currentGroupDevice.DeviceId, true);
                                }
                            }
                            else
                            {
                                if (getWorkPeriodStartFailCount > 0 || getWorkPeriodContinueFailCount > 0)
                                {
                                    m_meshHandler.PostDelayed(m_reSendGetWorkPeriod, 1000);
                                }
                                m_bluetoothService.GetDeviceWorkPeriodFinished(_currentGroupDevice.DeviceId, true);
                            }
                        }
                        break;
                    case 0x27:
                        // Accepted only with a one-byte payload. A value of 0 counts a success,
                        // and the first success sends the name again through RepeatSetDeviceName.
                        // The second success resets the counter, cancels the resend and reports
                        // the change done. For example, the count goes 0 to 1 and repeats, then 1
                        // to 2 and completes. Any other value reports failure.
                        if (lastCmdType == 0x26 && arrData[1] == 1)
                        {
                            if (arrData[2] == 0)
                            {
                                _changeNameCount++;

                                if (_changeNameCount < 2)
                                {
                                    RepeatSetDeviceName();
                                }
                                else
                                {
                                    _changeNameCount = 0;
                                    m_meshHandler.RemoveCallbacks(m_resendData);
                                    m_bluetoothService.ChangeDeviceNameDone(deviceid, true);
                                }
                            }
                            else
                            {
                                m_bluetoothService.ChangeDeviceNameDone(deviceid, false);
                            }
                            
                        }
                        break;
                    case 0x25:
                        // The only case with no lastCmdType check. A one-byte payload of 0 stores
                        // Off and any other value stores On. Continuous scanning is then turned
                        // off and the discovery filter turned on.
                        if (arrData[1] == 1)
                        {
                            if (arrData[2] == 0)
                            {
                                lastledstate = PowerModelApi.PowerState.Off;
                            }
                            else
                            {
                                lastledstate = PowerModelApi.PowerState.On;
                            }

                            this.m_service.SetContinuousLeScanEnabled(false);
                            this.m_service.SetDeviceDiscoveryFilterEnabled(true);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public void getDeviceTime(int deviceId)
        {
            // Continuous scanning is turned on for every id, but the request goes out only for ids
            // strictly above 0x8000. ReSendData case 0x18 calls this again for retries.
            this.m_service.SetContinuousLeScanEnabled(true);
            if (deviceId > 0x8000)
            {
                m_deviceId = deviceId;
                lastCmdType = 0x18;
                DeviceInfoProtocol.StartSendCmdData(deviceId, 0x18, null);
            }

        }
        /// <summary>
        /// Big-endian encoding of the low 16 bits. At i = 0 the shift is 8 and at i = 1 it is 0.
        /// For example, 1000 = 0x03E8 gives {0x03, 0xE8}, and 70000 = 0x11170 loses its high bits
        /// to give {0x11, 0x70}.
        /// </summary>
        public byte[] intTobytes(int number)
        {
            byte[] result = new byte[2];

            for (int i = 0; i < result.Length; i++)
            {
                int offset = (result.Length - 1 - i) * 8;
                int octet = (int)((uint)(number >> offset) & 0xff);
                result[i] = (byte)(octet & 0xff);
            }


            return result;
        }
        public void SetDeviceSystemTime(int deviceId)
        {
            m_deviceId = deviceId;
            byte[] cmdbyte = null;
            {

                // Payload layout is a two-byte year followed by month, day, weekday, hour, minute
                // and second, one byte each, taken from local time.
                cmdbyte = new byte[]{
                                        0,0,0,0,
                                        0,0,0,0,
                                        };

                DateTime dtNow = DateTime.Now;
                // For a four-digit year, converting to a string, taking four characters and
                // parsing gives back the same number.
                int nYear = int.Parse(dtNow.Year.ToString().Substring(0, 4).ToString());
                byte[] bYear = intTobytes(nYear);
                cmdbyte[0] = bYear[0];
                cmdbyte[1] = bYear[1];

                byte.TryParse(dtNow.Month.ToString(), out cmdbyte[2]);
                byte.TryParse(dtNow.Day.ToString(), out cmdbyte[3]);

                // Maps DayOfWeek so that Monday is 0 and Sunday is 6. Sunday gives (0 + 6) % 7 = 6
                // and Monday gives (1 + 6) % 7 = 0. Each field is at most 59, so every TryParse
                // into a byte succeeds.
                int iDayOfWeek = ((int)dtNow.DayOfWeek + 6) % 7;
                byte.TryParse(iDayOfWeek.ToString(), out cmdbyte[4]);

                byte.TryParse(dtNow.Hour.ToString(), out cmdbyte[5]);
                byte.TryParse(dtNow.Minute.ToString(), out cmdbyte[6]);
                byte.TryParse(dtNow.Second.ToString(), out cmdbyte[7]);
            }

            lastCmdType = 0x16;

            // ReSendData case 0x16 calls this method again, up to five more times, until the 0x17
            // reply resets configLedFailCount.
            DeviceInfoProtocol.StartSendCmdData(deviceId, 0x16, cmdbyte);

            this.m_meshHandler.RemoveCallbacks(m_sendNextPacket);
            this.m_meshHandler.PostDelayed(m_sendNextPacket, 10);
        }

        public void RepeatSetDeviceName()
        {

            // Relies on ChangeDeviceName having set m_deviceId and mName. Both the 0x27 success
            // path and ReSendData case 0x26 call it.
            lastCmdType = 0x26;

            DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x26, mName);

            this.m_meshHandler.RemoveCallbacks(m_sendNextPacket);
            this.m_meshHandler.PostDelayed(m_sendNextPacket, 10);
        }

        // Get Date And Time
        public bool GetWorkTime(GroupDevice device)
        {
            // Starts reading a device's work-time entries from sequence 0. packetLen and
            // receiveLen are cleared so a stale partial reply is not merged into the new one.
            // Clearing _isGetWorkTimeSent allows one restart through ReSendGetWorkTime, and
            // lastCmdType 0x20 lets ParseData accept 0x21 replies. The method returns true.
            _isGetWorkTimeSent = false;
            this.packetLen = 0;
            this.receiveLen = 0;
            _currentGroupDevice = device;

            byte[] sendto = new byte[1];

            this.m_service.SetContinuousLeScanEnabled(true);
            mWorkTimeSeq = 0;
            sendto[0] = (byte)mWorkTimeSeq;

            m_deviceId = device.DeviceId;

            lastCmdType = 0x20;

            m_transactionId = DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x20, sendto);
            _isCmdManaged = false;
            getWorkTimeStartFailCount = 0;
            m_meshHandler.RemoveCallbacks(m_sendNextPacket);
            m_meshHandler.PostDelayed(m_sendNextPacket, 10);

            return true;
        }



        public bool GetWorkPeriod(GroupDevice device)
        {
            // Same flow as GetWorkTime for work periods, using codes 0x2c and 0x2d,
            // mWorkPeriodSeq, and a single allowed restart through ReSendGetWorkPeriod.
            _isGetWorkPeriodSent = false;
            this.packetLen = 0;
            this.receiveLen = 0;
            _currentGroupDevice = device;

            byte[] sendto = new byte[1];

            this.m_service.SetContinuousLeScanEnabled(true);
            mWorkPeriodSeq = 0;
            sendto[0] = (byte)mWorkPeriodSeq;

            m_deviceId = device.DeviceId;

            lastCmdType = 0x2c;

            m_transactionId = DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x2c, sendto);
            _isCmdManaged = false;
            getWorkPeriodStartFailCount = 0;
            m_meshHandler.RemoveCallbacks(m_sendNextPacket);
            m_meshHandler.PostDelayed(m_sendNextPacket, 10);

            return true;
        }

        public void GetDeviceWorkTimeContinue()
        {
            // Runs on a pool task. The sequence number is read before a 3 s delay. If another
            // command changed lastCmdType to anything other than 0x20 or 0x22 during the delay,
            // the read is abandoned. Posting to the handler from this thread is allowed, and the
            // runnable still runs on the UI thread.
            Task.Factory.StartNew(async () =>
            {
                this.packetLen = 0;
                this.receiveLen = 0;
                byte[] sendto = new byte[1];

                sendto[0] = (byte)mWorkTimeSeq;

                await Task.Delay(3000);
                if (lastCmdType != 0x20 && lastCmdType != 0x22)
                    return;
                lastCmdType = 0x22;
                DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x22, sendto);
                _isCmdManaged = false;
                setWorkTimeContinueFailCount = 0;
                m_meshHandler.RemoveCallbacks(m_sendNextPacket);
                m_meshHandler.PostDelayed(m_sendNextPacket, 10);
            });
        }

        public void GetDeviceWorkPeriodContinue()
        {
            // Work-period version of GetDeviceWorkTimeContinue. After 3 s it sends 0x2e unless
            // lastCmdType has moved off 0x2c and 0x2e.
            Task.Factory.StartNew(async () =>
            {
                this.packetLen = 0;
                this.receiveLen = 0;
                byte[] sendto = new byte[1];

                sendto[0] = (byte)mWorkPeriodSeq;

                await Task.Delay(3000);
                if (lastCmdType != 0x2c && lastCmdType != 0x2e)
                    return;
                lastCmdType = 0x2e;
                DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x2e, sendto);
                _isCmdManaged = false;
                setWorkPeriodContinueFailCount = 0;
                m_meshHandler.RemoveCallbacks(m_sendNextPacket);
                m_meshHandler.PostDelayed(m_sendNextPacket, 10);
            });
        }

        // Set Date And Time
        public bool SetDeviceWorkTime(List<DateTimingGroup> dateTimingGroups)
        {
            // Writes the entries one command each, using a 12-byte payload: [0] is the position,
            // [1] is 1 when more follow, and [2..11] are the entry's 10 bytes. Each position must
            // match an entry's getDate_timing_id, or Find returns null. The target device comes
            // from that entry. An empty list sends nothing and still returns true.
            _dateTimingGroups = dateTimingGroups;
            byte[] sendto = new byte[12];
            this.m_service.SetContinuousLeScanEnabled(true);

            setWorkTimeDataPos = 0;
            if (setWorkTimeDataPos < _dateTimingGroups.Count)
            {
                sendto[0] = (byte)(setWorkTimeDataPos & 0xFF);
                if (setWorkTimeDataPos + 1 < _dateTimingGroups.Count)
                {
                    sendto[1] = 1;
                }
                else
                {
                    sendto[1] = 0;
                }

                _currentDateTimingGroup = _dateTimingGroups.Find(d => d.getDate_timing_id() == setWorkTimeDataPos);
                m_deviceId = _currentDateTimingGroup.getDate_timing_Group_id();
                byte[] byteData = _currentDateTimingGroup.GetByteDateTimingGroup();
                _currentGroupDevice = new GroupDevice(m_deviceId, "");

                Array.Copy(byteData, 0, sendto, 2, 10);

                lastCmdType = 0x1c;

                m_transactionId = DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x1c, sendto);
                _isCmdManaged = false;
                setWorkTimeStartFailCount = 0;
                setWorkTimeContinueFailCount = 0;
                m_meshHandler.RemoveCallbacks(m_sendNextPacket);
                m_meshHandler.PostDelayed(m_sendNextPacket, 10);
            }


            return true;
        }


        public bool SetDeviceWorkPeriod(List<DatePeriodGroup> datePeriodGroup)
        {
            // Same as SetDeviceWorkTime with a 6-byte payload holding 4 data bytes. Both position
            // counters start at 0, so the first packet is entry 0. Later packets advance
            // setWorkPeriodDataPos through SetDeviceWorkPeriodContinue.
            _datePeriodGroups = datePeriodGroup;
            byte[] sendto = new byte[6];
            this.m_service.SetContinuousLeScanEnabled(true);

            setWorkTimeDataPos = 0;
            setWorkPeriodDataPos = 0;
            if (setWorkTimeDataPos < _datePeriodGroups.Count)
            {
                sendto[0] = (byte)(setWorkTimeDataPos);
                if (setWorkTimeDataPos + 1 < _datePeriodGroups.Count)
                {
                    sendto[1] = 1;
                }
                else
                {
                    sendto[1] = 0;
                }

                _currentDatePeriodGroup = _datePeriodGroups.Find(d => d.getDate_timing_id() == setWorkTimeDataPos);
                m_deviceId = _currentDatePeriodGroup.getDate_timing_Group_id();

                Array.Copy(_currentDatePeriodGroup.GetByteDateTimingGroup(), 0, sendto, 2, 4);

                lastCmdType = 0x28;

                m_transactionId = DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x28, sendto);
                _isCmdManaged = false;
                setWorkPeriodStartFailCount = 0;
                setWorkPeriodContinueFailCount = 0;
                m_meshHandler.RemoveCallbacks(m_sendNextPacket);
                m_meshHandler.PostDelayed(m_sendNextPacket, 10);
            }


            return true;
        }

        public void SetDeviceWorkTimeContinue()
        {
            // Builds the packet for setWorkTimeDataPos, which ParseData has already advanced, then
            // waits 3 s and sends 0x1e. Once the position reaches the list count nothing is sent.
            // ReSendData case 0x1e calls this again without moving the position, which resends the
            // same entry.
            Task.Factory.StartNew(async () =>
            {
                byte[] sendto = new byte[12];

                if (setWorkTimeDataPos < _dateTimingGroups.Count)
                {
                    sendto[0] = (byte)(setWorkTimeDataPos & 0xFF);
                    if (setWorkTimeDataPos + 1 < _dateTimingGroups.Count)
                    {
                        sendto[1] = 1;
                    }
                    else
                    {
                        sendto[1] = 0;
                    }

                    _currentDateTimingGroup = _dateTimingGroups.Find(d => d.getDate_timing_id() == setWorkTimeDataPos);
                    m_deviceId = _currentDateTimingGroup.getDate_timing_Group_id();
                    byte[] byteData = _currentDateTimingGroup.GetByteDateTimingGroup();
                    _currentGroupDevice = new GroupDevice(m_deviceId, "");

                    Array.Copy(byteData, 0, sendto, 2, 10);

                    await Task.Delay(3000);
                    lastCmdType = 0x1e;

                    m_transactionId = DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x1e, sendto);
                    _isCmdManaged = false;
                    m_meshHandler.RemoveCallbacks(m_sendNextPacket);
                    m_meshHandler.PostDelayed(m_sendNextPacket, 10);
                }


            });

        }


        public void SetDeviceWorkPeriodContinue()
        {
            // Work-period version of SetDeviceWorkTimeContinue, which sends 0x2a for
            // setWorkPeriodDataPos after 3 s.
            Task.Factory.StartNew(async () =>
            {
                byte[] sendto = new byte[6];

                if (setWorkPeriodDataPos < _datePeriodGroups.Count)
                {
                    sendto[0] = (byte)(setWorkPeriodDataPos & 0xFF);
                    if (setWorkPeriodDataPos + 1 < _datePeriodGroups.Count)
                    {
                        sendto[1] = 1;
                    }
                    else
                    {
                        sendto[1] = 0;
                    }

                    _currentDatePeriodGroup = _datePeriodGroups.Find(d => d.getDate_timing_id() == setWorkPeriodDataPos);
                    m_deviceId = _currentDatePeriodGroup.getDate_timing_Group_id();
               
                    Array.Copy(_currentDatePeriodGroup.GetByteDateTimingGroup(), 0, sendto, 2, 4);

                    await Task.Delay(3000);
                    lastCmdType = 0x2a;

                    m_transactionId = DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x2a, sendto);
                    _isCmdManaged = false;
                    m_meshHandler.RemoveCallbacks(m_sendNextPacket);
                    m_meshHandler.PostDelayed(m_sendNextPacket, 10);
                }


            });

        }

        // Set-Reset for workTime
        public bool ResetDeviceWorkTime(int deviceId)
        {
            // Returns true at once while a task does the sending. Nulling the list and current
            // entry sends the 0x1d reply down the no-list branch. A 12-byte zero payload goes
            // first. After 1 s, if no other command has taken over lastCmdType, a 2-byte zero
            // payload follows with the same code.
            Task.Factory.StartNew(async () =>
            {
                byte[] cmdbyte = new byte[12];
                cmdbyte[0] = 0;
                cmdbyte[1] = 0;
                _currentDateTimingGroup = null;
                _dateTimingGroups = null;
                m_deviceId = deviceId;
                _currentGroupDevice = new GroupDevice(m_deviceId, "");
                lastCmdType = 0x1c;

                DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x1c, cmdbyte);

                m_meshHandler.RemoveCallbacks(m_sendNextPacket);
                m_meshHandler.PostDelayed(m_sendNextPacket, 10);

                await Task.Delay(1000);
                if (lastCmdType != 0x1c)
                    return;

                byte[] packet = new byte[2];
                packet[0] = 0;
                packet[1] = 0;
                lastCmdType = 0x1c;

                DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x1c, packet);

                m_meshHandler.RemoveCallbacks(this.m_sendNextPacket);
                m_meshHandler.PostDelayed(m_sendNextPacket, 10);
            });
            return true;
        }
        // Set-Reset for workPeriod
        public bool ResetDeviceWorkPeriod(int deviceId)
        {
            // Same as ResetDeviceWorkTime with code 0x28. setWorkPeriodStartFailCount is also
            // zeroed, so ReSendData's 0x28 retries for this reset get the full five resends with
            // the zero payload.
            Task.Factory.StartNew(async () =>
            {
                byte[] cmdbyte = new byte[12];
                cmdbyte[0] = 0;
                cmdbyte[1] = 0;
                _currentDatePeriodGroup = null;
                _datePeriodGroups = null;
                m_deviceId = deviceId;
                _currentGroupDevice = new GroupDevice(m_deviceId, "");
                setWorkPeriodStartFailCount = 0;
                lastCmdType = 0x28;

                DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x28, cmdbyte);

                m_meshHandler.RemoveCallbacks(m_sendNextPacket);
                m_meshHandler.PostDelayed(m_sendNextPacket, 10);

                await Task.Delay(1000);
                if (lastCmdType != 0x28)
                    return;

                byte[] packet = new byte[2];
                packet[0] = 0;
                packet[1] = 0;
                lastCmdType = 0x28;

                DeviceInfoProtocol.StartSendCmdData(m_deviceId, 0x28, packet);

                m_meshHandler.RemoveCallbacks(this.m_sendNextPacket);
                m_meshHandler.PostDelayed(m_sendNextPacket, 10);
            });
            return true;
        }



        // Reset Mesh
        public void ResetMesh()
        {
            // Sends 0x12 to device 0 with no payload, then arms ReSendData 6 s later. That case
            // resends once and does not schedule itself again.
            this.m_service.SetContinuousLeScanEnabled(true);
            lastCmdType = 0x12;

            DeviceInfoProtocol.StartSendCmdData(0, 0x12, null);

            m_meshHandler.PostDelayed(m_resendData, 6000);
        }

        public void SetNextDeviceId(int deviceId)
        {
            m_service.SetNextDeviceId(deviceId);
        }

        public void RefreshAllLightState()
        {
            // Requests power state for every device with a positive id, spaced 200 ms apart on a
            // background task. For example, 10 devices take about 2 s. Replies arrive as
            // MESSAGE_MESH_RESPONSE_POWER_STATE.
            Task.Factory.StartNew(async () =>
            {

                List<SingleDevice> deviceAll = m_bluetoothService.GetIlluminations();

                foreach (SingleDevice dv in deviceAll)
                {
                    if (dv.DeviceId > 0)
                    {
                        PowerModelApi.GetState(dv.DeviceId);
                        await Task.Delay(200);
                    }
                }
            });
        }

        public async void StartReset(byte[] byteArray, Android.Bluetooth.BluetoothDevice device)
        {
            // For a super-admin, opens a direct GATT connection to the bridge's native device. It
            // waits up to 100 × 100 ms = 10 s for service discovery, writes byteArray to matching
            // characteristics, then disconnects and waits up to another 10 s. async void means the
            // caller cannot await it.
            int timeCount = 0;
            try
            {
                if (m_bluetoothService.IsSuperAdmin)
                {
                    m_gattCallback = new BluetoothGattCallbackDroid();
                    Android.Bluetooth.BluetoothDevice droidDevice = (Android.Bluetooth.BluetoothDevice)_bridge.NativeDevice;

                    gattDevice = droidDevice.ConnectGatt(this, false, m_gattCallback);
                }
                while (_isServicesDiscovered == false)
                {
                    if (timeCount >= 100)
                        break;
                    await Task.Delay(100);
                    timeCount++;
                }
                _isServicesDiscovered = false;

                foreach (BluetoothGattService serviceBle in gattDevice.Services)
                {
                    // Matches characters 4 to 7 of the uppercased service UUID string. When
                    // several services match, the last one is kept.
                    if (serviceBle.Uuid.ToString().ToUpper().Substring(4, 4) == "FEF2")
                    {
                        selectedService = serviceBle;
                    }
                }
                foreach (BluetoothGattCharacteristic character in selectedService.Characteristics)
                {
                    // Every matching characteristic gets the same bytes written.
                    if (character.Uuid.ToString().ToUpper().Substring(4, 4) == "FFF1")
                    {
                        selectedCharacteristic = character;
                        selectedCharacteristic.SetValue(byteArray);

                        gattDevice.WriteCharacteristic(selectedCharacteristic);
                    }
                }
            }
            catch (System.NullReferenceException e)
            {
                // A NullReferenceException, for example when no GATT connection or matching
                // service exists, turns the adapter off and back on after 5 s, then restarts
                // scanning with ConnectCallBack.
                m_bluetoothAdapter.Disable();
                await Task.Delay(5000);
                m_bluetoothAdapter.Enable();
                m_bluetoothAdapter.StartLeScan(m_connectCallBack);
                Console.WriteLine("{0} exception caught.", e);
            }
            await Task.Delay(2000);
            gattDevice.Disconnect();
            timeCount = 0;
            while (_isDisconnected == false)
            {
                if (timeCount >= 100)
                    break;
                await Task.Delay(100);
                timeCount++;
            }
            // The flags and selections are cleared so the next reset waits for fresh callbacks
            // rather than reusing these.
            _isDisconnected = false;
            selectedCharacteristic = null;
            selectedService = null;
        }

        public async void RestartBluetooth()
        {
            // Enable and Disable return before the adapter changes state, so the 8 s delay
            // separates the two transitions. Scanning restarts with ConnectCallBack, which also
            // passes adverts to the mesh service.
            m_bluetoothAdapter.StopLeScan(m_connectCallBack);
            m_bluetoothAdapter.Disable();
            await Task.Delay(8000);
            m_bluetoothAdapter.Enable();
            m_bluetoothAdapter.StartLeScan(m_connectCallBack);
        }

        public void StopScan()
        {
            try
            {
                // The flag is set before the timer stops, so a tick already running keeps scanning
                // off. A null timer or GATT object is ignored, and the final StopLeScan runs in
                // any case because it sits outside the try.
                m_isSuperAdminResetStarted = true;
                _timer.Stop();
                gattDevice.Disconnect();
                gattDevice.Close();
            }
            catch (NullReferenceException) { }
            m_bluetoothAdapter.StopLeScan(m_connectCallBack);
        }

        public void StartScan()
        {
            try
            {
                // Clears the reset flag and resumes the timer, whose next tick continues the scan
                // cycle.
                m_isSuperAdminResetStarted = false;
                _timer.Start();
            }
            catch (NullReferenceException) { }
        }

        public void GetFirmwareVersion(int deviceId)
        {
            // The reply arrives as MESSAGE_MESH_RESPONSE_DEVICE_FIRMWARE_VERSION, which stores it
            // through SetFirmwareVersion.
            FirmwareModelApi.GetVersionInfo(deviceId);
        }

        public void GetMacAddress(int deviceId)
        {
            // lastCmdType is set before sending so the 0x15 reply passes ParseData's check. The
            // stored transaction id lets MessageTimeout recognise this request.
            lastCmdType = 0x14;
            m_transactionId = DeviceInfoProtocol.getDeviceMac(deviceId);
        }

        /// <summary>
        /// Size of the shared mData buffer. MeshHandler drops block data longer than this plus the
        /// fragment index byte, and drops assembled replies larger than this.
        /// </summary>
        private static int DATA_BUFFER_SIZE = 512;

        /// <summary>
        /// Request id of the last tracked send. MessageTimeout and the group, firmware and
        /// power-state handlers set the reply flags only when an id matches it.
        /// </summary>
        private int m_transactionId = -1;

        /// <summary>
        /// Null until OnServiceConnected runs and again after OnServiceDisconnected.
        /// ConnectToDevice and DisconnectDevice do nothing while it is null.
        /// </summary>
        private MeshService m_service;
        private ServiceConnection m_serviceConnection;
        private MeshHandler m_meshHandler;
        private RunnableConnectTimeout m_connectTimeOut;
        private ConnectCallBack m_connectCallBack;

        private BluetoothGattCallbackDroid m_gattCallback;
        private ReSendData m_resendData;
        private SendNextPacket m_sendNextPacket;
        private ReSendGetWorkTime m_reSendGetWorkTime;

        /// <summary>
        /// Used only by StartReset and StopScan. The service and characteristic are cleared after
        /// each reset.
        /// </summary>
        private BluetoothGatt gattDevice;
        private BluetoothGattService selectedService;
        private BluetoothGattCharacteristic selectedCharacteristic;

        /// <summary>
        /// Written by the 0x25 reply in ParseData.
        /// </summary>
        private PowerModelApi.PowerState lastledstate = PowerModelApi.PowerState.Off;

        /// <summary>
        /// Receives the binding result. OnServiceConnected takes the service from the local binder
        /// and sets m_isBindingMeshOk, which MESSAGE_DISCONNECT_COMPLETE polls after rebinding. The
        /// cast only works for a MeshService running in this process.
        /// </summary>
        public class ServiceConnection : Java.Lang.Object, IServiceConnection
        {
            private MainActivity m_activity;

            public ServiceConnection(MainActivity activity)
            {
                m_activity = activity;
            }

            public void Dispose()
            {
            }

            public void OnServiceConnected(ComponentName name, Android.OS.IBinder service)
            {
                m_activity.m_service = ((MeshService.LocalBinder)service).Service;
                m_activity.m_isBindingMeshOk = true;
            }

            public void OnServiceDisconnected(ComponentName name)
            {
                m_activity.m_service = null;
            }
        }

        /// <summary>
        /// Posted by Connect for non-super-admin users. After 10 s without a connection it moves to
        /// the next candidate in turn: the counter rises and wraps to 0 once it reaches the device
        /// count. With 3 devices, index 2 becomes 3, which wraps to 0. Connect posts this again, so
        /// the rotation continues until OnConnected removes it.
        /// </summary>
        private class RunnableConnectTimeout : Java.Lang.Object, Java.Lang.IRunnable
        {
            private MainActivity m_activity;

            public RunnableConnectTimeout(MainActivity activity)
            {
                m_activity = activity;
            }

            public void Run()
            {
                m_activity.m_meshHandler.RemoveCallbacks(m_activity.m_connectTimeOut);
                if (m_activity.m_connected)
                {
                    return; // connected well, so just return
                }
                m_activity._bridgeCounter++;
                if (m_activity.m_bluetoothService.GetDevices().Count <= m_activity._bridgeCounter)
                {
                    m_activity._bridgeCounter = 0;
                }

                m_activity._bridge = m_activity.m_bluetoothService.GetDevices()[m_activity._bridgeCounter];
                m_activity.Connect();
            }
        }

        /// <summary>
        /// Time Connect waits for a connection before RunnableConnectTimeout moves to the next
        /// candidate.
        /// </summary>
        private int CONNECT_WAIT_TIME_MS = 10000;
        private System.Action m_actionTimeOut;
        private int m_numConnectAttempts = 0;
        private int m_deviceIndex = 0;
        /// <summary>
        /// Set by OnConnected, and cleared by the connection-status and disconnect-complete
        /// messages. RunnableConnectTimeout and StopScanBLE read it.
        /// </summary>
        private bool m_connected = false;
        /// <summary>
        /// Target of the current block-data command. The resend paths reuse it, so starting another
        /// command changes what a pending retry is sent to.
        /// </summary>
        private int m_deviceId;

        /// <summary>
        /// Index of the next work-time entry to request. It is 0 at the start of a read and rises
        /// by one for each entry received.
        /// </summary>
        private int mWorkTimeSeq = 0;
        private int getWorkTimeContinueFailCount = 0;

        /// <summary>
        /// Total payload length taken from the first fragment. It is cleared when a new command
        /// starts and when SendNextPacket finishes sending.
        /// </summary>
        private int packetLen;
        private byte[] mData = new byte[DATA_BUFFER_SIZE];
        /// <summary>
        /// Up to three fragments of a long reply, joined into mData once receiveLen reaches
        /// packetLen.
        /// </summary>
        private byte[] mRespPkt1;
        private byte[] mRespPkt2;
        private byte[] mRespPkt3;

        private BluetoothAdapter m_bluetoothAdapter;

        /// <summary>
        /// Addresses already added as candidates, and addresses reported by MESSAGE_CONNECTED.
        /// </summary>
        private HashSet<String> m_scanAddreses = new HashSet<String>();
        private HashSet<String> mConnectedDevices = new HashSet<String>();

        /// <summary>
        /// The candidate currently used as bridge. Connect and the timeout rotation change it.
        /// </summary>
        SwitchApp.Bluetooth.BluetoothDevice _bridge;
        private Android.Bluetooth.BluetoothDevice _bluetoothdevice;
        private string _network;
        private BluetoothService m_bluetoothService = BluetoothService.GetInstance();


        /// <summary>
        /// Code of the last block-data command sent, and the main piece of shared state. ParseData
        /// accepts only the matching reply, ReSendData chooses its retry by it, and the delayed
        /// continue tasks stop when it has changed.
        /// </summary>
        byte lastCmdType;

        private int DEVICE_SCAN_TIMEOUT = 5000;
        /// <summary>
        /// Advertisement filter: the scan record byte at INDEX_UUID_1 must equal UUID_1, and the
        /// byte at INDEX_UUID_2 must equal UUID_2.
        /// </summary>
        private static int INDEX_UUID_1 = 5;
        private static int INDEX_UUID_2 = 6;
        private static byte UUID_1 = 0xF1;
        private static byte UUID_2 = 0xFE;
        private int receiveLen;
        byte lastseq;

        /// <summary>
        /// Retry counters. ReSendData raises one before testing it against 6, so values 1 to 5
        /// resend and the sixth failure gives up and resets. setNameFailCount is tested against 2,
        /// which allows one resend.
        /// </summary>
        private int setWorkTimeStartFailCount = 0;
        private int setWorkTimeContinueFailCount = 0;

        private int getWorkTimeStartFailCount = 0;
        private int setWorkTimeDataPos;
        private int setNameFailCount = 0;
        private int gOperType = 0;
        private int getLedMacFailCount = 0;
        private int configLedFailCount = 0;

        private int _changeNameCount = 0;
        private byte[] mName;

        /// <summary>
        /// Set when a reply advances a transfer and cleared when the next command is sent, so a
        /// duplicated reply cannot advance twice.
        /// </summary>
        private bool _isCmdManaged = false;
        private System.Timers.Timer _timer;

        private int setWorkPeriodStartFailCount = 0;
        private int setWorkPeriodContinueFailCount = 0;

        private int getWorkPeriodStartFailCount = 0;
        private int getWorkPeriodContinueFailCount = 0;
        private int setWorkPeriodDataPos;

        private ReSendGetWorkPeriod m_reSendGetWorkPeriod;
        private int mWorkPeriodSeq;

        /// <summary>
        /// Whether the periodic timer last started scanning. It alternates on each tick.
        /// </summary>
        private bool _isScanBleStarted = false;

        /// <summary>
        /// Cleared before a rebind and set by OnServiceConnected. MESSAGE_DISCONNECT_COMPLETE polls
        /// it before reconnecting.
        /// </summary>
        private bool m_isBindingMeshOk = false;
        /// <summary>
        /// Position in BluetoothService.GetDevices of the current bridge, moved forward by the
        /// timeout and disconnect paths.
        /// </summary>
        private int _bridgeCounter = 0;

        /// <summary>
        /// Receives mesh service messages by their What code and runs the posted runnables. It is
        /// built on the UI thread, so all of this runs there.
        /// </summary>
        private class MeshHandler : Android.OS.Handler
        {
            private const int MESSAGE_CONNECTED = 1;
            private const int MESSAGE_CONNECTION_STATUS = 2;
            private const int MESSAGE_DISCONNECT_COMPLETE = 3;
            private const int MESSAGE_UNPROVISIONED_DEVICE = 100;
            private const int MESSAGE_MESH_DEVICE_DISCOVERED = 101;
            private const int MESSAGE_MESH_RESPONSE_ASSOCIATED = 102;
            private const int MESSAGE_MESH_RESPONSE_TIMEOUT = 201;
            private const int MESSAGE_MESH_RESPONSE_GROUP = 205;
            private const int MESSAGE_BRIDGE_ENABLED = 206;
            private const int MESSAGE_MESH_RESPONSE_DEVICE_FIRMWARE_VERSION = 207;
            private const int MESSAGE_MESH_RESPONSE_LIGHT_STATE = 208;
            private const int MESSAGE_MESH_RESPONSE_POWER_STATE = 209;
            private const int MESSAGE_MESH_RESPONSE_BLOCK_DATA = 215;
            private const int MESSAGE_MESH_RESPONSE_ASSOCIATE_PROGRESS = 217;

            /// <summary>
            /// Commands whose block-data replies are accepted from any device. When lastCmdType is
            /// not in this list, only replies from DeviceInfoProtocol.curdeviceID get through.
            /// </summary>
            private static readonly byte[] BlockDataCommands =
            {
                0x12, 0x14, 0x16, 0x18, 0x1c, 0x1e, 0x20, 0x22, 0x24, 0x26, 0x28, 0x2a, 0x2c, 0x2e
            };

            private MainActivity mActivity;

            private Object locker = new Object();

            public MeshHandler(MainActivity activity)
            {
                mActivity = activity;
            }

            //***  
            //***  Callback BLE
            //
            public override async void HandleMessage(Android.OS.Message msg)
            {
                // HandleMessage is async void, so the associate and disconnect cases hand the
                // looper back at each await. Other messages can be handled while those cases wait.
                switch (msg.What)
                {
                    // Records the connected address, and the first connection runs OnConnected.
                    // For non-super-admin users RunnableQuery starts on a new thread if none is
                    // running. The scan timer restarts at 10 s unless a super-admin reset is under
                    // way.
                    case MESSAGE_CONNECTED:
                        {
                            string deviceAddress = msg.Data.GetString("DEVICEADDRESS");
                            mActivity.mConnectedDevices.Add(deviceAddress);
                            if (!mActivity.m_connected)
                            {
                                mActivity.OnConnected();
                            }

                            mActivity.m_bluetoothService.SetMeshServiceConnected(true);

                            mActivity.m_service.SetDeviceDiscoveryFilterEnabled(true);

                            if (!mActivity._isWorkerThreadStarted && !mActivity.m_bluetoothService.IsSuperAdmin)
                            {
                                mActivity._isWorkerThreadStarted = true;
                                // The thread is stored before Start, so RunnableQuery reads itself
                                // as the current worker and can later notice a replacement.
                                mActivity._workerThread = new Thread(new ThreadStart(mActivity._threadRunnableQuery.Run));
                                mActivity._workerThread.Start();
                            }
                            if (!mActivity.m_isSuperAdminResetStarted)
                            {
                                mActivity._timer.Interval = 10000;
                                mActivity._timer.Start();
                            }
                            if (!mActivity.m_bluetoothService.IsSuperAdmin)
                            {
                                mActivity.m_bluetoothService.ConnectBLE();
                            }
                        }

                        break;
                    case MESSAGE_CONNECTION_STATUS:
                        {
                            // The device is removed from the connected set, and the link is marked
                            // down whatever count is reported. Non-super-admin users also tear
                            // down the bridge and BLE side.
                            int deviceNumbers = msg.Data.GetInt("NUMCONNECTIONS");
                            string deviceAddress = msg.Data.GetString("DEVICEADDRESS");
                            if (deviceAddress != null)
                            {
                                string deviceCheck = null;
                                foreach (var a in mActivity.mConnectedDevices)
                                {
                                    if (a.CompareTo(deviceAddress) == 0)
                                    {
                                        deviceCheck = a;
                                        break;
                                    }
                                }
                                if (deviceCheck != null)
                                    mActivity.mConnectedDevices.Remove(deviceCheck);
                            }
                            mActivity.m_connected = false;

                            mActivity.m_bluetoothService.SetMeshServiceConnected(false);
                            if (!mActivity.m_bluetoothService.IsSuperAdmin)
                            {
                                mActivity.m_service.DisconnectBridge();
                                mActivity.m_bluetoothService.DisconnectBLE();
                            }
                        }
                        break;
                    case MESSAGE_DISCONNECT_COMPLETE:
                        {
                            if (!mActivity.m_bluetoothService.IsSuperAdmin)
                            {
                                mActivity.m_scanAddreses.Clear();
                            }
                            mActivity.m_connected = false;
                            mActivity.m_bluetoothService.SetMeshServiceConnected(false);

                            Intent intent = new Intent(mActivity, typeof(MeshService));
                            ServiceConnection previousConnection = mActivity.m_serviceConnection;
                            mActivity.m_serviceConnection = new ServiceConnection(mActivity);
                            mActivity.BindService(intent, mActivity.m_serviceConnection, Bind.AutoCreate);
                            mActivity.UnbindService(previousConnection);

                            if (mActivity.m_bluetoothService.IsSuperAdmin)
                            {
                                break;
                            }

                            mActivity.m_isBindingMeshOk = false;
                            int waitCount = 0;
                            while (!mActivity.m_isBindingMeshOk && waitCount < 20)
                            {
                                await Task.Delay(100);
                                waitCount++;
                            }

                            mActivity._bridgeCounter++;
                            if (mActivity.m_bluetoothService.GetDevices().Count <= mActivity._bridgeCounter)
                            {
                                mActivity._bridgeCounter = 0;
                            }
                            mActivity._bridge = mActivity.m_bluetoothService.GetDevices()[mActivity._bridgeCounter];
                            mActivity.Connect();
                        }
                        break;
                    case MESSAGE_MESH_RESPONSE_TIMEOUT:
                        {
                            // The device id comes from UUIDHASH31 when present and from DEVICEID
                            // otherwise. Only the request id affects MessageTimeout.
                            int expectedMessage = msg.Data.GetInt("EXPECTEDMESSAGE");
                            int deviceIndex;

                            if (msg.Data.ContainsKey("UUIDHASH31"))
                                deviceIndex = msg.Data.GetInt("UUIDHASH31");
                            else
                                deviceIndex = msg.Data.GetInt("DEVICEID");
                            int meshRequestId = msg.Data.GetInt("MESHREQUESTID");

                            mActivity.MessageTimeout(expectedMessage, deviceIndex, meshRequestId);
                        }
                        break;
                    case MESSAGE_MESH_DEVICE_DISCOVERED:
                        {
                            // A named device is added under its uuid hash with device id -1. A
                            // positive device id means an associated device was found again, which
                            // is reported as the end of a removal.
                            lock (locker)
                            {
                                ParcelUuid parcelUuid = (ParcelUuid)msg.Data.GetParcelable("UUID");
                                int deviceUuidHash = msg.Data.GetInt("UUIDHASH31");
                                int deviceId = msg.Data.GetInt("DEVICEID");
                                string shortName = msg.Data.GetString("SHORTNAME");
                                if (!string.IsNullOrEmpty(shortName))
                                {
                                    SingleDevice dv = new SingleDevice(deviceUuidHash, -1, shortName, "", false);
                                    mActivity.m_bluetoothService.AddSingleDeviceIfNotExisting(dv);
                                    if (deviceId > 0)
                                    {
                                        mActivity.m_bluetoothService.RemoveDeviceDone(deviceId);
                                    }
                                }
                            }
                        }
                        break;
                    case MESSAGE_UNPROVISIONED_DEVICE:
                        {
                            lock (locker)
                            {
                                // Named unprovisioned devices are added the same way as discovered
                                // ones. The address is read but not stored.
                                string shortName = msg.Data.GetString("SHORTNAME");
                                int deviceUuidHash = msg.Data.GetInt("UUIDHASH31");
                                string address = msg.Data.GetString("DEVICEADDRESS");
                                if (!string.IsNullOrEmpty(shortName))
                                {
                                    SingleDevice dv = new SingleDevice(deviceUuidHash, -1, shortName, "", false);
                                    mActivity.m_bluetoothService.AddSingleDeviceIfNotExisting(dv);
                                }
                            }
                        }
                        break;
                    case MESSAGE_MESH_RESPONSE_ASSOCIATED:
                        {
                            // Finishes association. The device must already exist under its uuid
                            // hash. It is marked associated and on, its id leaves the free list,
                            // slot 0 of both models is set, and the firmware is requested. The two
                            // resets each need about 1 s before their second send checks
                            // lastCmdType, so the 2 s gaps keep them from overlapping. Progress is
                            // set to 100 last.
                            int deviceId = msg.Data.GetInt("DEVICEID");
                            int deviceUuidHash = msg.Data.GetInt("UUIDHASH31");
                            if (deviceId > 0)
                            {
                                var device = mActivity.m_bluetoothService.GetSingleDeviceByUuidHash(deviceUuidHash);
                                device.DeviceId = deviceId;
                                device.IsAssociated = true;
                                device.PowerState = Device.PowerMode.On_;

                                mActivity.m_bluetoothService.RemoveIdFromDeviceIndexList(deviceId);

                                GroupModelApi.SetModelGroupId(deviceId, 19, 0, 0, DeviceId.OFF_COMMAND_GROUP);
                                GroupModelApi.SetModelGroupId(deviceId, DataModelApi.ModelNumber, 0, 0, DeviceId.OFF_COMMAND_GROUP);

                                FirmwareModelApi.GetVersionInfo(deviceId);

                                mActivity.ResetDeviceWorkTime(deviceId);
                                await Task.Delay(2000);
                                mActivity.ResetDeviceWorkPeriod(deviceId);
                                await Task.Delay(2000);
                                mActivity.lastCmdType = 0x14;

                                mActivity.m_transactionId = DeviceInfoProtocol.getDeviceMac(deviceId);

                                mActivity.m_bluetoothService.SetAssociationProgress(100);
                            }
                        }
                        break;
                    case MESSAGE_MESH_RESPONSE_GROUP:
                        {
                            // The reported slot is checked against local data. A matching request
                            // id ends GetModelGroupIndex's wait.
                            int groupIndex = msg.Data.GetByte("GROUPINDEX");
                            int groupId = msg.Data.GetInt("GROUPID");
                            int deviceId = msg.Data.GetInt("DEVICEID");
                            int meshRequestId = msg.Data.GetInt("MESHREQUESTID");
  
                            mActivity.m_bluetoothService.ValidateAddDeviceToGroup(deviceId, groupId, groupIndex);

                            if (meshRequestId == mActivity.m_transactionId)
                            {
                                mActivity._bIsTimeOut = false;
                                mActivity._bHasCommandReturn = true;
                            }
                        }
                        break;
                    case MESSAGE_MESH_RESPONSE_DEVICE_FIRMWARE_VERSION:
                        {
                            // SetFirmwareVersion receives the minor number before the major. A
                            // matching request id ends RunnableQuery's firmware wait.
                            int deviceId = msg.Data.GetInt("DEVICEID");
                            int fwVerMaj = msg.Data.GetInt("FWVERMAJ");
                            int fwVerMin = msg.Data.GetInt("FWVERMIN");
                            int meshRequestId = msg.Data.GetInt("MESHREQUESTID");

                            mActivity.m_bluetoothService.SetFirmwareVersion(deviceId,
                                                                        fwVerMin,
                                                                        fwVerMaj);

                            if (meshRequestId == mActivity.m_transactionId)
                            {
                                mActivity._bIsTimeOut = false;
                                mActivity._bHasCommandReturn = true;
                            }
                        }
                        break;
                    case MESSAGE_MESH_RESPONSE_BLOCK_DATA:
                        {
                            // Reassembles block data. data[0] is the fragment index. Data is
                            // dropped only when it comes from a device other than curdeviceID and
                            // lastCmdType is not in BlockDataCommands.
                            int deviceId = msg.Data.GetInt("DEVICEID");
                            byte[] data = msg.Data.GetByteArray("DATA");
                            int meshRequestId = msg.Data.GetInt("MESHREQUESTID");

                            if (deviceId != DeviceInfoProtocol.curdeviceID &&
                                Array.IndexOf(BlockDataCommands, mActivity.lastCmdType) < 0)
                            {
                                break;
                            }

                            if (data == null || data.Length < 2 || data.Length - 1 > mActivity.mData.Length)
                            {
                                break;
                            }

                            // Fragment 0 carries the payload length at data[2], which starts a new
                            // reply.
                            if (data[0] == 0)
                            {
                                if (data.Length < 3)
                                {
                                    break;
                                }
                                mActivity.packetLen = data[2] & 0xFF;
                                mActivity.receiveLen = 0;
                            }

                            // A payload that fits in one fragment is copied into mData without its
                            // index byte and parsed straight away.
                            if (mActivity.packetLen <= DeviceInfoProtocol.PACKET_SIZE - 3)
                            {
                                Array.Copy(data, 1, mActivity.mData, 0, data.Length - 1);
                                mActivity.ParseData(deviceId, mActivity.mData, meshRequestId);
                                break;
                            }

                            // Fragment 0 counts its bytes minus the code and length header, and
                            // later fragments count all their bytes. Suppose packetLen is 20 and
                            // above the one-fragment limit. Fragments of 11, 11 and 3 bytes add 8,
                            // 10 and 2, reaching 20, and join into a 22-byte reply.
                            if (data[0] == 0)
                            {
                                mActivity.mRespPkt1 = new byte[data.Length - 1];
                                Array.Copy(data, 1, mActivity.mRespPkt1, 0, data.Length - 1);
                                mActivity.receiveLen += data.Length - 1 - 2;
                            }
                            else if (data[0] == 1)
                            {
                                mActivity.mRespPkt2 = new byte[data.Length - 1];
                                Array.Copy(data, 1, mActivity.mRespPkt2, 0, data.Length - 1);
                                mActivity.receiveLen += data.Length - 1;
                            }
                            else if (data[0] == 2)
                            {
                                mActivity.mRespPkt3 = new byte[data.Length - 1];
                                Array.Copy(data, 1, mActivity.mRespPkt3, 0, data.Length - 1);
                                mActivity.receiveLen += data.Length - 1;
                            }

                            if (mActivity.packetLen == 0 || mActivity.receiveLen < mActivity.packetLen)
                            {
                                break;
                            }

                            // A third fragment is required when packetLen exceeds 16. Any missing
                            // piece or oversized total drops the reply.
                            if (mActivity.mRespPkt1 == null || mActivity.mRespPkt2 == null ||
                                (mActivity.packetLen > 16 && mActivity.mRespPkt3 == null))
                            {
                                break;
                            }

                            int assembledLen = mActivity.mRespPkt1.Length + mActivity.mRespPkt2.Length +
                                (mActivity.packetLen > 16 ? mActivity.mRespPkt3.Length : 0);
                            if (assembledLen > mActivity.mData.Length)
                            {
                                break;
                            }

                            Array.Copy(mActivity.mRespPkt1, 0, mActivity.mData, 0, mActivity.mRespPkt1.Length);
                            Array.Copy(mActivity.mRespPkt2, 0, mActivity.mData, mActivity.mRespPkt1.Length, mActivity.mRespPkt2.Length);
                            if (mActivity.packetLen > 16)
                            {
                                Array.Copy(mActivity.mRespPkt3, 0, mActivity.mData, mActivity.mRespPkt1.Length + mActivity.mRespPkt2.Length, mActivity.mRespPkt3.Length);
                            }
                            mActivity.ParseData(deviceId, mActivity.mData, meshRequestId);
                        }
                        break;
                    case MESSAGE_MESH_RESPONSE_POWER_STATE:
                        {
                            // Stores the device under its id with a "LAMP_" name and the reported
                            // power, and removes the id from the free list so it is not handed out
                            // again. A matching request id ends RunnableQuery's power-state wait.
                            int deviceid = msg.Data.GetInt("DEVICEID");
                            sbyte state = msg.Data.GetByte("POWERSTATE");
                            int transactionId = msg.Data.GetInt("MESHREQUESTID");

                            SingleDevice dv = new SingleDevice(0, deviceid, "LAMP_" + deviceid, "", true);
                            if (state == 0)
                            {
                                dv.PowerState = Device.PowerMode.Off;
                            }
                            else
                            {
                                dv.PowerState = Device.PowerMode.On_;
                            }
                            mActivity.m_bluetoothService.AddSingleDeviceById(dv);
                            mActivity.m_bluetoothService.RemoveIdFromDeviceIndexList(deviceid);

                            if (transactionId == mActivity.m_transactionId)
                            {
                                mActivity._bIsTimeOut = false;
                                mActivity._bHasCommandReturn = true;
                            }
                        }
                        break;
                    case MESSAGE_MESH_RESPONSE_LIGHT_STATE:
                        {
                            // The level is read and discarded. Only the power state is passed to
                            // BluetoothService.
                            int deviceid = msg.Data.GetInt("DEVICEID");
                            sbyte state = msg.Data.GetByte("POWERSTATE");
                            msg.Data.GetByte("LEVEL");
                            mActivity.m_bluetoothService.SetDeviceLightPowerState(deviceid, state);
                        }
                        break;
                    case MESSAGE_BRIDGE_ENABLED:
                        Console.WriteLine(msg.Data.GetString("BEARERENABLED"));
                        break;
                    case MESSAGE_MESH_RESPONSE_ASSOCIATE_PROGRESS:
                        {
                            // Only positive progress values are forwarded.
                            // MESSAGE_MESH_RESPONSE_ASSOCIATED sets the final 100.
                            int iProgress = msg.Data.GetInt("PROGRESSINFO");
                            if (iProgress > 0)
                            {
                                mActivity.m_bluetoothService.SetAssociationProgress(iProgress);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Scan callback the mesh service and the restart paths use. Every advertisement goes to
        /// ProcessMeshAdvert before any filtering. The candidate filter matches OnLeScan, but known
        /// addresses are still merged on each advertisement.
        /// </summary>
        private class ConnectCallBack : Java.Lang.Object, Android.Bluetooth.BluetoothAdapter.ILeScanCallback
        {
            private MainActivity m_activity;

            public ConnectCallBack(MainActivity activity)
            {
                m_activity = activity;
            }

            public void Dispose()
            {
            }

            //
            //*** Callback Scan BLE ***
            //
            public void OnLeScan(Android.Bluetooth.BluetoothDevice device, int rssi, byte[] scanRecord)
            {
                m_activity.m_service.ProcessMeshAdvert(device, scanRecord, rssi);

                try
                {
                    if (device.Type == BluetoothDeviceType.Le &&
                        scanRecord[INDEX_UUID_1] == UUID_1 && scanRecord[INDEX_UUID_2] == UUID_2 &&
                        !string.IsNullOrEmpty(device.Name) && device.Name.Length <= 9 && device.Name.Length > 0)
                    {
                        if (device.Name.Length >= 7)
                        {
                            if (device.Name.Substring(0, 7).ToUpper().Contains("BLA-LED")) return;
                        }
                        if (!m_activity.m_scanAddreses.Contains(device.Address))
                        {
                            m_activity.m_scanAddreses.Add(device.Address);
                            SwitchApp.Bluetooth.BluetoothDevice d = new SwitchApp.Bluetooth.BluetoothDevice(device.Address, device.Name, 0, device);
                            m_activity.m_bluetoothService.AddDevice(d);
                        }
                        m_activity.m_bluetoothService.MergeBluetoothData(device.Address, false);
                    }
                }
                catch (Exception exc)
                {
                    Console.WriteLine(exc);
                }
            }
        }
        /// <summary>
        /// Posted 6 s after SendNextPacket finishes. A matching reply removes it first. Otherwise
        /// it retries the command named by lastCmdType, using that command's counter.
        /// </summary>
        private class ReSendData : Java.Lang.Object, Java.Lang.IRunnable
        {
            MainActivity mActivity;

            public ReSendData(MainActivity activity)
            {
                mActivity = activity;
            }

            public void Run()
            {
                switch (mActivity.lastCmdType)
                {
                    // Resends the mesh reset once. This case does not schedule itself again.
                    case 0x12:
                        mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_resendData);
                        mActivity.m_service.SetContinuousLeScanEnabled(true);
                        mActivity.lastCmdType = 0x12;

                        DeviceInfoProtocol.StartSendCmdData(0, 0x12, null);
                        break;
                    case 0x14:
                        // Up to five MAC resends, each restarting packet sending. The sixth
                        // timeout resets the counter without reporting.
                        mActivity.getLedMacFailCount += 1;
                        if (mActivity.getLedMacFailCount < 6)
                        {
                            mActivity.m_service.SetContinuousLeScanEnabled(true);
                            mActivity.lastCmdType = 0x14;
                            DeviceInfoProtocol.StartSendCmdData(mActivity.m_deviceId, 0x14, null);
                            mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                            mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                        }
                        else
                        {
                            mActivity.getLedMacFailCount = 0;
                        }
                        break;
                    case 0x18:
                        // The time read and the time set share configLedFailCount, so failures of
                        // one count against the other.
                        mActivity.configLedFailCount += 1;
                        if (mActivity.configLedFailCount < 6)
                        {
                            mActivity.getDeviceTime(mActivity.m_deviceId);
                        }
                        else
                        {
                            mActivity.configLedFailCount = 0;
                        }

                        break;
                    case 0x16:
                        mActivity.configLedFailCount += 1;
                        if (mActivity.configLedFailCount < 6)
                        {
                            mActivity.SetDeviceSystemTime(mActivity.m_deviceId);
                        }
                        else
                        {
                            mActivity.configLedFailCount = 0;
                        }

                        break;
                    case 0x28:
                        // Restarts the whole work-period transfer from position 0 rather than the
                        // entry that failed. After ResetDeviceWorkPeriod, with the list null, it
                        // resends the 12-byte zero payload instead.
                        byte[] sendtobyte = new byte[8];
                        byte[] groupData = null;
                        mActivity.setWorkPeriodStartFailCount++;

                        if (mActivity.setWorkPeriodStartFailCount < 6)
                        {
                            mActivity.setWorkPeriodDataPos = 0;

                            if (mActivity._datePeriodGroups != null)
                            {
                                if (mActivity.setWorkPeriodDataPos < mActivity._datePeriodGroups.Count)
                                {
                                    sendtobyte[0] = (byte)(mActivity.setWorkPeriodDataPos & 0xFF);
                                    if (mActivity.setWorkPeriodDataPos + 1 < mActivity._datePeriodGroups.Count)
                                    {
                                        sendtobyte[1] = 1;
                                    }
                                    else
                                    {
                                        sendtobyte[1] = 0;
                                    }

                                    DatePeriodGroup tempDatePeriodGroup = mActivity._datePeriodGroups.Find(d => d.getDate_timing_id() == mActivity.setWorkPeriodDataPos);
                                    mActivity.m_deviceId = tempDatePeriodGroup.getDate_timing_Group_id();
                                    groupData = tempDatePeriodGroup.GetByteDateTimingGroup();
                                    Array.Copy(groupData, 0, sendtobyte, 2, 4);

                                    mActivity.lastCmdType = 0x28;

                                    DeviceInfoProtocol.StartSendCmdData(mActivity.m_deviceId, 0x28, sendtobyte);

                                    mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                                    mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                                }
                            }
                            else
                            {
                                groupData = new byte[12];
                                groupData[0] = 0;
                                groupData[1] = 0;

                                mActivity.lastCmdType = 0x28;

                                DeviceInfoProtocol.StartSendCmdData(mActivity.m_deviceId, 0x28, groupData);

                                mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                                mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                            }
                        }
                        break;
                    case 0x1c:
                        {
                            // Restarts the work-time transfer from position 0, or resends a zero
                            // payload when no entry is current, as after ResetDeviceWorkTime. On
                            // the sixth failure, failure is reported for the first entry's group
                            // and the counter is reset.
                            byte[] workTimeBytes = new byte[20];
                            byte[] workTimeData = null;
                            mActivity.setWorkTimeStartFailCount++;

                            if (mActivity.setWorkTimeStartFailCount < 6)
                            {
                                mActivity.setWorkTimeDataPos = 0;

                                if (mActivity._currentDateTimingGroup != null)
                                {
                                    if (mActivity.setWorkTimeDataPos < mActivity._dateTimingGroups.Count)
                                    {
                                        workTimeBytes[0] = (byte)(mActivity.setWorkTimeDataPos & 0xFF);
                                        if (mActivity.setWorkTimeDataPos + 1 < mActivity._dateTimingGroups.Count)
                                        {
                                            workTimeBytes[1] = 1;
                                        }
                                        else
                                        {
                                            workTimeBytes[1] = 0;
                                        }

                                        DateTimingGroup tempDateTimingGroup = mActivity._dateTimingGroups.Find(d => d.getDate_timing_id() == mActivity.setWorkTimeDataPos);
                                        mActivity.m_deviceId = tempDateTimingGroup.getDate_timing_Group_id();
                                        workTimeData = tempDateTimingGroup.GetByteDateTimingGroup();
                                        Array.Copy(workTimeData, 0, workTimeBytes, 2, 10);

                                        mActivity.lastCmdType = 0x1c;

                                        DeviceInfoProtocol.StartSendCmdData(mActivity.m_deviceId, 0x1c, workTimeBytes);

                                        mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                                        mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                                    }
                                }
                                else
                                {
                                    workTimeData = new byte[20];
                                    workTimeData[0] = 0;
                                    workTimeData[1] = 0;

                                    mActivity.lastCmdType = 0x1c;

                                    DeviceInfoProtocol.StartSendCmdData(mActivity.m_deviceId, 0x1c, workTimeData);

                                    mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                                    mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                                }
                            }
                            else
                            {
                                if (mActivity._dateTimingGroups != null && mActivity._dateTimingGroups.First() != null)
                                {
                                    mActivity.m_bluetoothService.SetDeviceWorkTimeFinished(mActivity._dateTimingGroups.First().getDate_timing_Group_id(), mActivity._currentGroupDevice.DeviceId, false);
                                }

                                mActivity.setWorkTimeStartFailCount = 0;
                            }
                        }
                        break;
                    case 0x2a:
                        // Resends the current period entry through SetDeviceWorkPeriodContinue,
                        // which waits 3 s. After five resends, failure is reported for the first
                        // entry's group.
                        mActivity.setWorkPeriodContinueFailCount++;

                        if (mActivity.setWorkPeriodContinueFailCount < 6)
                        {
                            mActivity.SetDeviceWorkPeriodContinue();
                        }
                        else
                        {
                            if (mActivity._datePeriodGroups != null && mActivity._datePeriodGroups.First() != null)
                            {
                                mActivity.m_bluetoothService.SetDeviceWorkPeriodFinished(mActivity._datePeriodGroups.First().getDate_timing_Group_id(), mActivity._currentGroupDevice.DeviceId, false);
                            }
                            mActivity.setWorkPeriodContinueFailCount = 0;
                        }
                        break;
                    case 0x1e:
                        // Resends the current work-time entry after 3 s. After five resends,
                        // failure is reported for the first entry's group.
                        mActivity.setWorkTimeContinueFailCount++;

                        if (mActivity.setWorkTimeContinueFailCount < 6)
                        {
                            mActivity.SetDeviceWorkTimeContinue();
                        }
                        else
                        {
                            if (mActivity._dateTimingGroups.First() != null)
                            {
                                mActivity.m_bluetoothService.SetDeviceWorkTimeFinished(mActivity._dateTimingGroups.First().getDate_timing_Group_id(), mActivity._currentGroupDevice.DeviceId, false);
                            }

                            mActivity.setWorkTimeContinueFailCount = 0;
                        }
                        break;
                    case 0x20:	//GET_WORKTIMING:
                        // Resends the first read request with the current sequence number, up to
                        // five times.
                        mActivity.getWorkTimeStartFailCount++;
                        if (mActivity.getWorkTimeStartFailCount < 6)
                        {
                            byte[] sendto = new byte[1];

                            sendto[0] = (byte)mActivity.mWorkTimeSeq;
                            mActivity.lastCmdType = 0x20;

                            DeviceInfoProtocol.StartSendCmdData(mActivity.m_deviceId, 0x20, sendto);

                            mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                            mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                        }
                        else
                        {
                            mActivity.getWorkTimeStartFailCount = 0;
                        }
                        break;
                    case 0x22:
                        // Retries the follow-up read through GetDeviceWorkTimeContinue, which
                        // checks lastCmdType before sending.
                        mActivity.getWorkTimeContinueFailCount++;
                        if (mActivity.getWorkTimeContinueFailCount < 6)
                        {
                            mActivity.GetDeviceWorkTimeContinue();

                        }
                        else
                        {
                            mActivity.getWorkTimeContinueFailCount = 0;
                        }
                        break;
                    case 0x2c:
                        // Work-period counterparts of the 0x20 and 0x22 retries.
                        mActivity.getWorkPeriodStartFailCount++;
                        if (mActivity.getWorkPeriodStartFailCount < 6)
                        {
                            byte[] sendto = new byte[1];

                            sendto[0] = (byte)mActivity.mWorkPeriodSeq;
                            mActivity.lastCmdType = 0x2c;

                            DeviceInfoProtocol.StartSendCmdData(mActivity.m_deviceId, 0x2c, sendto);

                            mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                            mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                        }
                        else
                        {
                            mActivity.getWorkPeriodStartFailCount = 0;
                        }
                        break;
                    case 0x2e:
                        mActivity.getWorkPeriodContinueFailCount++;
                        if (mActivity.getWorkPeriodContinueFailCount < 6)
                        {
                            mActivity.GetDeviceWorkPeriodContinue();

                        }
                        else
                        {
                            mActivity.getWorkPeriodContinueFailCount = 0;
                        }
                        break;
                    case 0x26:
                        // Allows one resend of the name.
                        mActivity.setNameFailCount += 1;
                        if (mActivity.setNameFailCount < 2)
                        {
                            mActivity.RepeatSetDeviceName();
                        }
                        else
                        {
                            mActivity.setNameFailCount = 0;
                        }
                        break;
                    default:
                        break;

                }
            }
        }

        /// <summary>
        /// Restarts a work-time read from sequence 0 for _currentGroupDevice. The flag lets it run
        /// once per GetWorkTime call, so repeated posts after a read with retries cause only one
        /// restart.
        /// </summary>
        private class ReSendGetWorkTime : Java.Lang.Object, Java.Lang.IRunnable
        {
            MainActivity mActivity;

            public ReSendGetWorkTime(MainActivity activity)
            {
                mActivity = activity;
            }

            public void Run()
            {
                if (mActivity._isGetWorkTimeSent == false)
                {
                    mActivity._isGetWorkTimeSent = true;
                    mActivity.packetLen = 0;
                    mActivity.receiveLen = 0;

                    byte[] sendto = new byte[1];

                    mActivity.m_service.SetContinuousLeScanEnabled(true);
                    mActivity.mWorkTimeSeq = 0;
                    sendto[0] = (byte)mActivity.mWorkTimeSeq;

                    mActivity.m_deviceId = mActivity._currentGroupDevice.DeviceId;

                    mActivity.lastCmdType = 0x20;

                    mActivity.m_transactionId = DeviceInfoProtocol.StartSendCmdData(mActivity.m_deviceId, 0x20, sendto);

                    mActivity.getWorkTimeStartFailCount = 0;
                    mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                    mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                }
            }
        }

        /// <summary>
        /// Work-period counterpart of ReSendGetWorkTime, limited to one run per GetWorkPeriod call.
        /// </summary>
        private class ReSendGetWorkPeriod : Java.Lang.Object, Java.Lang.IRunnable
        {
            MainActivity mActivity;

            public ReSendGetWorkPeriod(MainActivity activity)
            {
                mActivity = activity;
            }

            public void Run()
            {
                if (mActivity._isGetWorkPeriodSent == false)
                {
                    mActivity._isGetWorkPeriodSent = true;
                    mActivity.packetLen = 0;
                    mActivity.receiveLen = 0;

                    byte[] sendto = new byte[1];

                    mActivity.m_service.SetContinuousLeScanEnabled(true);
                    mActivity.mWorkPeriodSeq = 0;
                    sendto[0] = (byte)mActivity.mWorkPeriodSeq;

                    mActivity.m_deviceId = mActivity._currentGroupDevice.DeviceId;

                    mActivity.lastCmdType = 0x2c;

                    mActivity.m_transactionId = DeviceInfoProtocol.StartSendCmdData(mActivity.m_deviceId, 0x2c, sendto);

                    mActivity.getWorkPeriodStartFailCount = 0;
                    mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                    mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                }
            }
        }

        /// <summary>
        /// Drives DeviceInfoProtocol's packet sending. While SendNextPacket returns 1, the runnable
        /// posts itself again after 10 ms. Otherwise packetLen is cleared so reassembly starts
        /// fresh, and ReSendData is armed for 6 s.
        /// </summary>
        private class SendNextPacket : Java.Lang.Object, Java.Lang.IRunnable
        {
            MainActivity mActivity;

            public SendNextPacket(MainActivity activity)
            {
                mActivity = activity;
            }

            public void Run()
            {
                if (DeviceInfoProtocol.SendNextPacket() == 1)
                {
                    mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_sendNextPacket);
                    mActivity.m_meshHandler.PostDelayed(mActivity.m_sendNextPacket, 10);
                }
                else
                {
                    mActivity.packetLen = 0;
                    mActivity.m_meshHandler.RemoveCallbacks(mActivity.m_resendData);
                    mActivity.m_meshHandler.PostDelayed(mActivity.m_resendData, 6000);
                }
            }
        }

        /// <summary>
        /// Polls every known device id after a connection. Each wait loop runs up to 80 × 100 ms =
        /// 8 s for _bHasCommandReturn, which response handlers set when the request id matches and
        /// MessageTimeout sets together with _bIsTimeOut. Run is async void started by a thread, so
        /// the thread ends at the first await and the rest continues on pool threads.
        /// </summary>
        private class RunnableQuery
        {
            MainActivity mActivity;

            public RunnableQuery(MainActivity activity)
            {
                mActivity = activity;
            }

            public async void Run()
            {
                // Counts consecutive timeouts and resets on each answered device. At
                // _maxTimeOutToReleaseGUI (2) initialization is reported complete early, and at
                // _maxTimeOutToStopScan (10) the loop stops.
                int nbTimeOut = 0;                
                Thread worker = mActivity._workerThread;

                mActivity.m_bluetoothService.IsInitializationComplete = false;

                mActivity.m_bluetoothService.PopulateGroupIndexList();
                mActivity.m_bluetoothService.PopulateDeviceIndexList();
                // Copied because the power-state handler removes ids from the service's list
                // during the walk.
                List<int> deviceIndexList = new List<int>(mActivity.m_bluetoothService.GetDeviceIndexList());

                try
                {
                    foreach (int id in deviceIndexList)
                    {
                        // Stops when StopScanBLE cleared the flag or a newer worker thread
                        // replaced this one.
                        if (!mActivity._isWorkerThreadStarted || worker != mActivity._workerThread)
                        {
                            return;
                        }
                        if (nbTimeOut >= mActivity._maxTimeOutToReleaseGUI)
                        {
                            mActivity.m_bluetoothService.IsInitializationComplete = true;
                        }

                        if (nbTimeOut >= mActivity._maxTimeOutToStopScan)
                        {
                            break;
                        }

                        int iTimeCount = 0;
                        int iNbSend = 0;
                        mActivity._bHasCommandReturn = false;
                        mActivity._bIsTimeOut = false;

                        mActivity.m_transactionId = PowerModelApi.GetState(id);
                        while (!mActivity._bHasCommandReturn && iTimeCount < _maxSendNumber)
                        {
                            await Task.Delay(100);
                            iTimeCount++;
                        }

                        if (mActivity._bIsTimeOut || iTimeCount >= _maxSendNumber)
                        {
                            nbTimeOut++;
                        }
                        else
                        {
                            nbTimeOut = 0;
                            SingleDevice singleDevice = mActivity.m_bluetoothService.GetIlluminations(id);
                            if (singleDevice == null)
                            {
                                nbTimeOut++;
                            }
                            else
                            {
                                // For an answered device, the firmware, then group slot 0, then
                                // the MAC are each requested up to 3 times before the data is
                                // merged.
                                iTimeCount = 0;
                                iNbSend = 0;
                                mActivity._bHasCommandReturn = false;
                                mActivity._bIsTimeOut = false; 
                                do
                                {
                                    mActivity.m_transactionId = FirmwareModelApi.GetVersionInfo(id);
                                    while (!mActivity._bHasCommandReturn && iTimeCount < _maxSendNumber)
                                    {
                                        await Task.Delay(100);
                                        iTimeCount++;
                                    }
                                    // A reported version of 0.0 counts as a timeout, so the
                                    // request is sent again even though a reply arrived.
                                    if (singleDevice.MinorVersion == 0 && singleDevice.MajorVersion == 0)
                                    {
                                        mActivity._bIsTimeOut = true;
                                    }
                                    // A timeout clears the flags and counts a send. The loop ends
                                    // on a reply or at the third send. For example, two timeouts
                                    // then a reply leaves iNbSend at 2.
                                    if (mActivity._bIsTimeOut || iTimeCount >= _maxSendNumber)
                                    {
                                        mActivity._bIsTimeOut = false;
                                        mActivity._bHasCommandReturn = false;
                                        iTimeCount = 0;
                                        iNbSend++;
                                    }
                                }
                                while (!mActivity._bHasCommandReturn && iNbSend < 3);

                                mActivity.m_service.SetContinuousLeScanEnabled(true);

                                await GetModelGroupIndex(id, 0);

                                iTimeCount = 0;
                                iNbSend = 0;
                                mActivity._bHasCommandReturn = false;
                                mActivity._bIsTimeOut = false;                                 
                                do
                                {

                                    // Set before each MAC request so ParseData accepts the 0x15
                                    // reply, which sets _bHasCommandReturn.
                                    mActivity.lastCmdType = 0x14;

                                    mActivity.m_transactionId = DeviceInfoProtocol.getDeviceMac(id);
                                    while (!mActivity._bHasCommandReturn && iTimeCount < _maxSendNumber)
                                    {
                                        await Task.Delay(100);
                                        iTimeCount++;
                                    }
                                    if (mActivity._bIsTimeOut || iTimeCount >= _maxSendNumber)
                                    {
                                        mActivity._bIsTimeOut = false;
                                        mActivity._bHasCommandReturn = false;
                                        iTimeCount = 0;
                                        iNbSend++;
                                    }
                                }
                                while (!mActivity._bHasCommandReturn && iNbSend < 3);

                                mActivity.m_bluetoothService.MergeBluetoothData(singleDevice, false);
                            }
                        }
                    }
                    // Also reached after the 10-timeout break, so the interface is released in
                    // that case as well.
                    mActivity.m_bluetoothService.IsInitializationComplete = true;
                }
                catch (System.Exception exc)
                {
                    Console.WriteLine("Crash on RunQuery Thread");
                    Console.WriteLine(exc);
                }
            }
            /// <summary>
            /// Reads the group id in the given slot for model 19. MESSAGE_MESH_RESPONSE_GROUP sets
            /// the reply flag when its request id matches. At most 3 sends of up to 8 s each.
            /// </summary>
            private async Task GetModelGroupIndex(int id, int index)
            {
                int iTimeCount = 0;
                int iNbSend = 0;
                mActivity._bHasCommandReturn = false;
                mActivity._bIsTimeOut = false;
                do
                {
                    mActivity.m_transactionId = GroupModelApi.GetModelGroupId(id, 19, index);
                    while (!mActivity._bHasCommandReturn && iTimeCount < _maxSendNumber)
                    {
                        await Task.Delay(100);
                        iTimeCount++;
                    }
                    if (mActivity._bIsTimeOut || iTimeCount >= _maxSendNumber)
                    {
                        mActivity._bIsTimeOut = false;
                        mActivity._bHasCommandReturn = false;
                        iTimeCount = 0;
                        iNbSend++;
                    }
                }
                while (!mActivity._bHasCommandReturn && iNbSend < 3);
            }
        }

        private RunnableQuery _threadRunnableQuery;
        private bool _bHasCommandReturn = false;
        private bool _bIsTimeOut = false;
        /// <summary>
        /// Number of 100 ms polls per wait, which is 8 s.
        /// </summary>
        private const int _maxSendNumber = 80;

        /// <summary>
        /// Set by the GATT callback and polled by StartReset. StartReset clears them after each
        /// wait.
        /// </summary>
        private bool _isServicesDiscovered = false;
        private bool _isDisconnected = false;
        /// <summary>
        /// Device that work-time and work-period replies are reported against. The set and reset
        /// methods replace it, and ParseData clears it when a transfer ends.
        /// </summary>
        private GroupDevice _currentGroupDevice;
        private bool _isGetWorkTimeSent = false;
        private bool _isGetWorkPeriodSent = false;

        /// <summary>
        /// GATT callback for StartReset. It reaches the activity by casting Forms.Context, which
        /// holds this activity because OnCreate passed it to Forms.Init.
        /// </summary>
        private class BluetoothGattCallbackDroid : BluetoothGattCallback
        {
            private Context _context;
            private MainActivity _activity;

            public BluetoothGattCallbackDroid()
            {
                _context = global::Xamarin.Forms.Forms.Context;
                _activity = (MainActivity)_context;
            }

            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
            {
                base.OnConnectionStateChange(gatt, status, newState);
                // Service discovery starts once connected, and its callback sets the flag
                // StartReset waits for. A disconnect sets the other flag and closes the GATT
                // object.
                if (newState == ProfileState.Connected)
                {
                    // Discover services after a successful connection
                    gatt.DiscoverServices();
                }
                else if (newState == ProfileState.Disconnected)
                {
                    _activity._isDisconnected = true;
                    gatt.Close();
                }

            }

            public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
            {
                base.OnCharacteristicWrite(gatt, characteristic, status);
            }

            public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
            {
                base.OnCharacteristicChanged(gatt, characteristic);
            }

            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                base.OnServicesDiscovered(gatt, status);
                
                _activity._isServicesDiscovered = true;
            }

            public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
            {
                base.OnCharacteristicRead(gatt, characteristic, status);
            }

        }

        /// <summary>
        /// Set when the polling thread starts and cleared by StopScanBLE. RunnableQuery checks it
        /// before each device.
        /// </summary>
        private bool _isWorkerThreadStarted;
        /// <summary>
        /// Consecutive timeouts after which RunnableQuery reports initialization complete (2) or
        /// stops polling (10).
        /// </summary>
        private int _maxTimeOutToReleaseGUI = 2;
        private int _maxTimeOutToStopScan = 10;
        private Thread _workerThread;
    }
}
