/*
 * Lets the user choose which associated illuminations belong to a group, then applies that choice.
 * The constructor and every OnAppearing rebuild the Illuminations collection from the session and
 * preselect the group's current members in the list. Each selection action (all, none, inverse,
 * sort, manual change) then calls refreshSelection, so the items' colours and IsSelected flags
 * follow lvIllumination.SelectedItems. In demo sessions Validate writes the selection straight
 * into the group; otherwise it sends it through the Bluetooth service. It then waits and navigates
 * back. Outside demo sessions, illuminations discovered while the page is visible are appended to
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Acr.UserDialogs;
using System.Collections.ObjectModel;

using SwitchApp.Devices;
using SwitchApp.Service;
using SwitchApp.Tools.Style;
using SwitchApp.Class;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Localization;

namespace SwitchApp.Page.ManageGroup
{
	public partial class EditGroupPage : ContentPage
    {
		/// <summary>
		/// Group being edited. It is also the binding context, the source of current members, and
		/// the DeviceId used to filter candidates.
		/// </summary>
		private GroupDevice groupDevice;

		/// <summary>
		/// Items bound to lvIllumination. tapSort_Tapped replaces this with a new instance, so a
		/// reference taken earlier stops seeing later changes.
		/// </summary>
		public ObservableCollection<IlluminationGroupItem> Illuminations = new ObservableCollection<IlluminationGroupItem>();

		public EditGroupPage(GroupDevice groupDevice, string name)
		{
			this.InitializeComponent();

            // The arrow character fills the format placeholder of the localized sort label.
            this.lblSort.Text = string.Format(LocalizedStrings.GroupEditPage_SortButton, "↔");

            this.lblGroup.Text = name.ToUpper();

            this.groupDevice = groupDevice;
			this.BindingContext = groupDevice;

            Styler.GetInstance().MakeupButton(this.btnValidate, Styler.ButtonStyle.Blue);
            Styler.GetInstance().MakeupButton(this.btnCancel, Styler.ButtonStyle.Black);

            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);

            this.initItemsSource();
		}

		private void initItemsSource()
		{
			// Clearing first keeps repeated calls from stacking duplicate rows; the constructor
			// runs this and OnAppearing runs it again, so the first display builds the list twice.
			Illuminations.Clear();
            lvIllumination.ItemsSource = Illuminations;

			// Candidates are associated illuminations that either have no group, or whose first
			// group entry's Value equals this group's DeviceId. For example, a device whose first
			// entry has Value 7 is listed only while editing group 7.
			List<SingleDevice> illus = SessionService.GetInstance().GetIlluminations().FindAll(item => item.IsAssociated && (item.Groups.Count <= 0 || (item.Groups.Count >= 1 && item.Groups.First().Value == groupDevice.DeviceId)));
			
			if (illus != null)
				illus = illus.OrderBy(a => a.Name).ToList();

			foreach (SingleDevice illumination in illus)
			{
				IlluminationGroupItem illuminationItem = new IlluminationGroupItem(illumination);
                Illuminations.Add(illuminationItem);

				// An illumination already in the group is preselected when it compares equal with
				// == to one of the group's devices.
				foreach (SingleDevice device in groupDevice.SingleDevices())
				{
                    if (device == illumination)
                    {
                        this.lvIllumination.SelectedItems.Add(illuminationItem);
                    }				
				}
			}

            // Colours are applied once, after all preselections are made.
            this.refreshSelection();
		}

        /// <summary>
        /// Two passes: every item is first reset to the unselected grey/black look, then each item
        /// in SelectedItems gets blue/white and IsSelected true. The visuals are recomputed from
        /// the list's selection rather than tracked change by change.
        /// </summary>
        private void refreshSelection()
        {
			foreach (IlluminationGroupItem item in this.Illuminations)
			{
                item.BackgroundColor = SwitchColor.BackgroundGray;
                item.TextColor = SwitchColor.TextBlack;
                item.IsSelected = false;
			}

			foreach (IlluminationGroupItem item in this.lvIllumination.SelectedItems)
            {
                item.BackgroundColor = SwitchColor.BackgroundBlue;
                item.TextColor = SwitchColor.TextWhite;
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Rebuilding on each appearance shows the session's current illuminations when the user
        /// returns from another page.
        /// </summary>
        protected override void OnAppearing()
        {
            initItemsSource();

            // Only non-demo sessions subscribe; OnDisappearing detaches under the same test, so
            // attaches and detaches stay paired.
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                SwitchApp.Bluetooth.BluetoothService.GetInstance().SingleDeviceDiscovered += EditGroupPage_SingleDeviceDiscovered;
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                SwitchApp.Bluetooth.BluetoothService.GetInstance().SingleDeviceDiscovered -= EditGroupPage_SingleDeviceDiscovered;
            }
            
            base.OnDisappearing();
        }

		void tapSelect_Tapped(object sender, EventArgs e)
		{
			this.lvIllumination.SelectAll();
            this.refreshSelection();
        }

        void tapUnselect_Tapped(object sender, EventArgs e)
        {
            this.lvIllumination.SelectedItems.Clear();
            this.refreshSelection();
        }

        /// <summary>
        /// The current selection is copied before SelectedItems is cleared; without the copy,
        /// Contains would always be false and every item would end up selected. With 5 items and 2
        /// selected, the other 3 end up selected.
        /// </summary>
        void tapInverse_Tapped(object sender, EventArgs e)
		{
            List<IlluminationGroupItem> selecteds = new List<IlluminationGroupItem>();

			foreach (IlluminationGroupItem item in this.lvIllumination.SelectedItems)
			{
				selecteds.Add(item);
			}

			this.lvIllumination.SelectedItems.Clear();

			foreach (IlluminationGroupItem item in this.Illuminations)
			{
				if (!selecteds.Contains(item))
				{
					this.lvIllumination.SelectedItems.Add(item);
				}
			}

            this.refreshSelection();
        }

        /// <summary>
        /// The selection is captured before a reversed collection is swapped in as ItemsSource,
        /// then re-added afterwards. The same item objects move to the new collection, so they
        /// still match.
        /// </summary>
        void tapSort_Tapped(object sender, EventArgs e)
        {
			var selected = this.lvIllumination.SelectedItems.ToList();
            Illuminations = new ObservableCollection<IlluminationGroupItem>(Illuminations.Reverse());
            lvIllumination.ItemsSource = Illuminations;

            foreach (object item in selected)
			{
                this.lvIllumination.SelectedItems.Add(item);
			}

            this.refreshSelection();
        }

        /// <summary>
        /// Covers selection changes made by tapping rows, which do not go through the tap handlers
        /// above.
        /// </summary>
        void onSelectionChanged(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
		{
			refreshSelection();
		}

		/// <summary>
		/// In demo sessions the group's membership is replaced in memory by the selected devices.
		/// Otherwise the whole selected list goes to UpdateDeviceGroup; a false result shows an
		/// error and keeps the page open, skipping the loading wait.
		/// </summary>
		async void btnValidate_Clicked(object sender, EventArgs e)
		{
            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                this.groupDevice.RemoveAllDevices();

                foreach (IlluminationGroupItem item in this.lvIllumination.SelectedItems)
                {
                    this.groupDevice.AddDevice(item.UnderlyingDevice);
                }
            }
            else
            {
                if (!Bluetooth.BluetoothService.GetInstance().UpdateDeviceGroup(this.lvIllumination.SelectedItems.Select(item => (item as IlluminationGroupItem).UnderlyingDevice).ToList(),
                                                                                this.groupDevice))
                {
                    UserDialogs.Instance.ShowError("An Error ocurred: this group returned an error!", 2000);
                    return;
                }
            }

            // The fixed 4000 ms loading overlay runs in both modes before navigating back.
            UserDialogs.Instance.ShowLoading(LocalizedStrings.GroupEditPage_ChangeConfig);
            await Task.Delay(4000);
            UserDialogs.Instance.HideLoading();
			
			NavigationService.GetInstance().NavigateBack();
		}

		void btnCancel_Clicked(object sender, EventArgs e)
		{
			NavigationService.GetInstance().NavigateBack();
		}

		/// <summary>
		/// Discovered devices are appended after the sorted items, unsorted and without filtering,
		/// and they are not preselected.
		/// </summary>
		void EditGroupPage_SingleDeviceDiscovered(object sender, SingleDeviceDiscoveredEventArgs e)
		{
			this.Illuminations.Add(new IlluminationGroupItem(e.Device));
		}
    }
}
