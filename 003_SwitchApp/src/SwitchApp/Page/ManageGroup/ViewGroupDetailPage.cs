/*
 * Shows a group's name in upper case and lists its member devices; the settings tap opens the edit
 * page for the same group and name.
 */
using System;

using Xamarin.Forms;
using SwitchApp.Devices;
using SwitchApp.Service;
using SwitchApp.Tools.Style;

namespace SwitchApp.Page.ManageGroup
{
	public partial class ViewGroupDetailPage : ContentPage
	{
		private GroupDevice groupDevice;
		private string m_name;

		public ViewGroupDetailPage(GroupDevice groupDevice, string name)
		{
			this.InitializeComponent();

			this.groupDevice = groupDevice;
			this.BindingContext = groupDevice;
			this.m_name = name;
            this.lblGroup.Text = m_name.ToUpper();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);
            // Resetting to null before assigning makes the list rebind even if SingleDevices
            // returns the same instance, so membership changes made on the edit page appear on
            // return.
            this.lvIllumination.ItemsSource = null;
            this.lvIllumination.ItemsSource = this.groupDevice.SingleDevices();
        }

		void tapSettings_Tapped(object sender, EventArgs e)
		{
			NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.EditGroup, this.groupDevice, this.m_name);
		}
	}
}
