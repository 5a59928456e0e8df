/*
 * Shows associated lights with on/off toggling and renaming, and labels them with group names
 * loaded from a local groups.xml file. The constructor loads the file and the device list. Outside
 * demo mode, OnAppearing hooks the discovery, rename and state events and requests fresh light
 * states, and OnDisappearing unhooks them. Tapping a row's icon selects it and opens a rename
 * panel. The rename button sends the command and polls the loading flag that the name-change
 * handler clears. Demo sessions change only the displayed values.
 */
using Acr.UserDialogs;
using PCLStorage;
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
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace SwitchApp.Page.ManageIllumination
{
    public partial class ListIlluminationsPage : ContentPage
    {
        /// <summary>
        /// Set as the list view's source in initIlluminationsList; the initial load adds only
        /// associated devices.
        /// </summary>
        public ObservableCollection<IlluminationItem> Illuminations = new ObservableCollection<IlluminationItem>();
        /// <summary>
        /// Set when a row's rename icon is tapped and read by btnRename_Clicked.
        /// </summary>
        private IlluminationItem currentIllumination;
        /// <summary>
        /// 20 polls of 500 ms, about 10 seconds, before a rename counts as failed.
        /// </summary>
        private int maxTimeOutCount = 20;
        private bool loading = false;
        private bool renameSuccess = false;
        /// <summary>
        /// Group names read from groups.xml, keyed by the name attribute and handed to every
        /// IlluminationItem.
        /// </summary>
        private Dictionary<string, string> _groupName = new Dictionary<string, string>();

        public ListIlluminationsPage()
        {
            InitializeComponent();

            initIlluminationsList();

            Styler.GetInstance().MakeupButton(btnRename, Styler.ButtonStyle.Blue);

            NavigationService.GetInstance().SetMenuBackGroundColor(Tools.Style.SwitchColor.BackgroundBlack);


        }

        private void initIlluminationsList()
        {
            // Blocks on the async storage calls with .Result because it runs from the constructor.
            bool exists = FileSystem.Current.LocalStorage.CheckExistsAsync("groups.xml").Result
                  == ExistenceCheckResult.FileExists;
            string resultStringSave = "";
            if (exists == true)
            {
                var fileNameSave = FileSystem.Current.LocalStorage.GetFileAsync("groups.xml").Result;

                resultStringSave = fileNameSave.ReadAllTextAsync().Result;
                
                XElement xmlData;
                try
                {
                    // Unparseable content causes the file to be deleted and an empty root to be
                    // used, so the dictionary ends up empty instead of the page failing.
                    xmlData = XElement.Parse(resultStringSave);
                }
                catch(Exception ex)
                {
                    fileNameSave.DeleteAsync();
                    xmlData = new XElement("xmlItems");
                }
                // Each xmlItem element becomes one entry; two elements with the same name
                // attribute make ToDictionary throw.
                _groupName = xmlData.Descendants("xmlItem").ToDictionary(x => (string)x.Attribute("name"),
                   x => (string)x.Attribute("value"));
            }
            lvIlluminations.ItemsSource = Illuminations;
            foreach (SingleDevice device in SessionService.GetInstance().GetIlluminations().FindAll(d=>d.IsAssociated))
            {
                Illuminations.Add(new IlluminationItem(device, _groupName));
            }

        }
        void onTextChanged(object sender, TextChangedEventArgs e)
        {
            // Caps the entry at five characters by dropping the last character once a sixth is
            // typed, so "abcdef" becomes "abcde". Setting Text raises this event again with the
            // shorter value, which then passes the check.
            if ((e.NewTextValue).Length > 5)
            {
                ((Entry)sender).Text = e.NewTextValue.Remove(e.NewTextValue.Count() - 1);
            }
        }

        private void onSendToggleLightCommand(object sender, EventArgs e)
        {
            var itemClicked = (((Label)sender).GestureRecognizers.First() as TapGestureRecognizer).CommandParameter as IlluminationItem;

            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                itemClicked.IsOn = !itemClicked.IsOn;
                return;
            }

            // The on state is flipped locally only when the command was sent. Later state reports
            // update it through onSingleDeviceChanged.
            if (BluetoothService.GetInstance().ChangeDeviceLightPower(itemClicked.UnderlyingDevice))
            {
                itemClicked.IsOn = !itemClicked.IsOn;
            }
            else
            {
                UserDialogs.Instance.ShowError(LocalizedStrings.IlluminationPage_SetLightError, 2000);
            }
            
        }

        private async void btnRename_Clicked(object sender, EventArgs e)
        {
            // Nothing happens without a typed name and a selected row.
            if (tbIlluminationName.Text == null || tbIlluminationName.Text == "" || currentIllumination == null)
            {
                return;
            }

            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                currentIllumination.Name = tbIlluminationName.Text;
            }
            else if (SessionService.GetInstance().Type == SessionService.SessionType.Regular)
            {
                if (BluetoothService.GetInstance().ChangeDeviceName(currentIllumination.UnderlyingDevice, tbIlluminationName.Text))
                {
                    UserDialogs.Instance.ShowLoading(LocalizedStrings.IlluminationPage_RenameInProgress);
                    loading = true;
                    // Stays true unless onSingleDeviceNameChanged reports a failed command or the
                    // wait runs out.
                    renameSuccess = true;

                    //overaall timeout
                    int timeout = 0;
                    do
                    {
                        await Task.Delay(500);
                        timeout++;
                    } while (loading && timeout < maxTimeOutCount);
                    if (timeout >= maxTimeOutCount && loading == true)
                    {
                        renameSuccess = false;
                    }

                    if (renameSuccess)
                    {
                        UserDialogs.Instance.ShowSuccess(LocalizedStrings.IlluminationPage_RenameSuccess, 2000);
                        currentIllumination.Name = currentIllumination.UnderlyingDevice.Name;
                    }
                    else
                    {
                        UserDialogs.Instance.ShowError(LocalizedStrings.IlluminationPage_RenameError, 2000);
                    }
                }
                else
                {
                    UserDialogs.Instance.ShowError(LocalizedStrings.IlluminationPage_RenameError, 2000);
                }
            }
            // Runs after every outcome, including session types other than Demo and Regular, which
            // skip renaming.
            layoutRenaming.IsVisible = false;
            tbIlluminationName.Text = string.Empty;
        }

        private void btnGroupToRenameTapped(Object sender, EventArgs e)
        {
            var itemClicked = (IlluminationItem)(((TapGestureRecognizer)(((Image)sender).GestureRecognizers.ElementAt(0))).CommandParameter);

            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                tbIlluminationName.Text = "";
                currentIllumination = itemClicked;
                // The last two pairs of a colon-separated MAC form the label, so
                // "AA:BB:CC:DD:EE:FF" shows "EEFF".
                var special = itemClicked.UnderlyingDevice.MacAddress.Substring(12, 2);
                var special2 = itemClicked.UnderlyingDevice.MacAddress.Substring(15, 2);
                lblMac.Text = special + special2;

                layoutRenaming.IsVisible = true;
                tbIlluminationName.Focus();

                return;
            }

            if (itemClicked != null)
            {
                currentIllumination = itemClicked;

                tbIlluminationName.Text = "";
                if (!string.IsNullOrEmpty(currentIllumination.UnderlyingDevice.MacAddress))
                {
                    var special = currentIllumination.UnderlyingDevice.MacAddress.Substring(12, 2);
                    var special2 = currentIllumination.UnderlyingDevice.MacAddress.Substring(15, 2);
                    lblMac.Text = special + special2;
                }
                else
                {
                    // Without a MAC, the last four characters of the current name are shown, so
                    // "Kitchen1234" shows "1234". Shorter names show nothing.
                    lblMac.Text = currentIllumination.Name.Length >= 4 ? currentIllumination.Name.Substring(currentIllumination.Name.Length - 4, 4) : string.Empty;
                }
            }
            else
            {
                tbIlluminationName.Text = "";
            }
            // The rename panel opens even when no item was resolved, with an empty entry.
            layoutRenaming.IsVisible = true;
            tbIlluminationName.Focus();

        }

        protected override void OnAppearing()
        {
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                BluetoothService.GetInstance().SingleDeviceDiscovered += ListIlluminationsPage_SingleDeviceDiscovered;
                // This name-change subscription lasts while the page is shown; it does not detach
                // itself after one reply.
                BluetoothService.GetInstance().SingleDeviceNameChanged += onSingleDeviceNameChanged;
                BluetoothService.GetInstance().SingleDeviceChanged += onSingleDeviceChanged;
                // Requests every light's state, so the on/off indicators refresh through
                // onSingleDeviceChanged.
                BluetoothService.GetInstance().RefreshAllLightState();
            }

            // Hides a rename panel left open when the page was last shown.
            layoutRenaming.IsVisible = false;

            base.OnAppearing();
        }

        private void onSingleDeviceNameChanged(object sender, SingleDeviceNameChangedEventArgs e)
        {
            this.loading = false;
            this.renameSuccess = e.IsCmdOk;
        }

        private void onSingleDeviceChanged(object sender, SingleDeviceChangedEventArgs e)
        {
            foreach (IlluminationItem item in this.Illuminations.ToList())
            {
                // Every row with the matching id is updated, with no break. A device id of -1
                // never matches.
                if (item.UnderlyingDevice.DeviceId == e.Device.DeviceId && e.Device.DeviceId != -1 && item.UnderlyingDevice.DeviceId != -1)
                {
                    item.IsOn = e.Device.GetPowered();
                }
            }
            lvIlluminations.RefreshView();
        }

        private void ListIlluminationsPage_SingleDeviceDiscovered(object sender, SingleDeviceDiscoveredEventArgs e)
        {
            // Rows are deduplicated by DeviceId, so rediscovering a device adds no second row.
            // Discovered devices are not filtered by IsAssociated, unlike the initial load.
            if (!this.Illuminations.ToList().Any(item => item.UnderlyingDevice.DeviceId == e.Device.DeviceId))
            {
                Illuminations.Add(new IlluminationItem(e.Device, _groupName));
            }
        }

        protected override void OnDisappearing()
        {
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                BluetoothService.GetInstance().SingleDeviceDiscovered -= ListIlluminationsPage_SingleDeviceDiscovered;
                BluetoothService.GetInstance().SingleDeviceNameChanged -= onSingleDeviceNameChanged;
                BluetoothService.GetInstance().SingleDeviceChanged -= onSingleDeviceChanged;
            }

            base.OnDisappearing();
        }
    }
}
