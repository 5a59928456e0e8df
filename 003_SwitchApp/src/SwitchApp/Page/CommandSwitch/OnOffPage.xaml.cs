/*
 * Shows whether the current lighting group is on or off and lets the user switch it by tapping or
 * sliding a coloured foreground panel. It also reveals group and illumination lists and navigates
 * to calendar, lightning and week pages. OnAppearing builds a fresh OnOffViewModel and subscribes
 * to BluetoothService discovery events, which OnDisappearing removes. refreshScreen copies the
 * view model's current group into screenState, the labels and the colours. The toggle animation
 * reads screenState and sends the toggle command through the view model. isForegroundGoingUp
 * records the panel position: animatePanel flips it, and taps are ignored while the lists are
 * revealed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Class;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Page.General;
using SwitchApp.Service;
using SwitchApp.Tools.Style;
using SwitchApp.ViewModel;
using PCLStorage;
using PCLStorage.Exceptions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using SwitchApp.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;

namespace SwitchApp.Page.CommandSwitch
{
    public partial class OnOffPage : ContentPage
    {

        /// <summary>
        /// Mirrors the current group's IsSwitchedOn and is set only by refreshScreen. The toggle
        /// animation picks its colours from it.
        /// </summary>
        private enum ScreenState {On, Off}
        /// <summary>
        /// True while the foreground panel rests over the lists. When false, onSlForegroundTapped
        /// returns at once, so no toggle happens while the lists are shown.
        /// </summary>
        private bool isForegroundGoingUp = true;
        private ScreenState screenState;
        /// <summary>
        /// Blocks a second calendar navigation from repeated taps and is cleared only in
        /// OnAppearing.
        /// </summary>
        private bool m_isCalendarTapped;
        /// <summary>
        /// Makes the check and set of m_isCalendarTapped a single step.
        /// </summary>
        private System.Threading.Mutex m_calendarMutex = new System.Threading.Mutex();

        public OnOffPage()
        {
            InitializeComponent();
            // Each header is built by the factory when the list asks for it, using the localized
            // title.
            lvGroupes.HeaderTemplate = new DataTemplate(() => { return getHeader(LocalizedStrings.OnOffPage_HeaderGroups); });
            lvIlluminations.HeaderTemplate = new DataTemplate(() => { return getHeader(LocalizedStrings.OnOffPage_HeaderIlluminations); });
            
        }

        #region Events

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            this.m_isCalendarTapped = false;
            // A new view model is created on every appearance. Every handler below casts
            // BindingContext to OnOffViewModel and depends on this assignment.
            BindingContext = new OnOffViewModel();
            // The all-groups entry disables illumination selection, and any other group allows
            // selecting several.
            lvIlluminations.SelectionMode = (BindingContext as OnOffViewModel).GetCurrentGroup().IsAllGroups ? Syncfusion.ListView.XForms.SelectionMode.None : Syncfusion.ListView.XForms.SelectionMode.Multiple;

            // Subscribing here and unsubscribing in OnDisappearing keeps the handlers attached
            // only while the page is shown, so they do not pile up across appearances.
            BluetoothService.GetInstance().SingleDeviceDiscovered += onSingleDeviceDiscovered;
            BluetoothService.GetInstance().GroupDeviceDiscovered += onGroupDeviceDiscovered;

            lvGroupes.WidthRequest = App.ScreenWidth;
            lvIlluminations.WidthRequest = App.ScreenWidth;

            Styler.GetInstance().MakeupLabel(lblGroupName, Styler.LabelStyle.SizeLarge | Styler.LabelStyle.ColorWhite);
            Styler.GetInstance().MakeupLabel(lblOnff, Styler.LabelStyle.FamilyNunitoExtraLight | Styler.LabelStyle.SizeLarge | Styler.LabelStyle.ColorWhite);
            Styler.GetInstance().MakeupLabel(lblSubtitle, Styler.LabelStyle.FamilyNunitoRegular | Styler.LabelStyle.SizeLarge);

            // With a base of 15 the sizes come to 22.5 for the group name, 150 for the on/off text
            // and 30 for the subtitle.
            double s = 15;
            lblGroupName.FontSize = s * 1.5;
            lblOnff.FontSize = s * 10;
            lblSubtitle.FontSize = s * 2;

            // Labels are styled before this call, so it only sets texts, colours and the subtitle
            // colour on top.
            refreshScreen();

            if (IsFirstLaunch())
            {
                FirstLaunchPage lFirstLaunchPage = new FirstLaunchPage();
                Navigation.PushPopupAsync(lFirstLaunchPage);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            BluetoothService.GetInstance().SingleDeviceDiscovered -= onSingleDeviceDiscovered;
            BluetoothService.GetInstance().GroupDeviceDiscovered -= onGroupDeviceDiscovered;
        }

        /// <summary>
        /// Treats a missing marker file in local storage as a first launch and creates the file, so
        /// later checks find it and return false. The existence check blocks on Result.
        /// </summary>
        private bool IsFirstLaunch()
        {
            try
            {
                IFolder lLaunchFolder = FileSystem.Current.LocalStorage;
                if (lLaunchFolder.CheckExistsAsync("launch.xml").Result != ExistenceCheckResult.FileExists)
                {
                    lLaunchFolder.CreateFileAsync("launch.xml", CreationCollisionOption.ReplaceExisting);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }
            // Reached only when the check throws, so a storage failure counts as a first launch.
            return true;
        }

        private void onGroupDeviceDiscovered(object sender, GroupDeviceDiscoveredEventArgs e)
        {
            (BindingContext as OnOffViewModel).OnGroupDeviceDiscovered(e.Group);
        }

        private void onSingleDeviceDiscovered(object sender, SingleDeviceDiscoveredEventArgs e)
        {
            (BindingContext as OnOffViewModel).OnSingleDeviceDiscovered(e.Device);
        }

        private void onImgPlusTapped(object sender, EventArgs e)
        {
            animatePanel();
        }

        /// <summary>
        /// Runs the toggle as a repeating 250 ms animation. The first pass brightens the current
        /// background, and the toggle command is sent only while lFadeOut is still true. The next
        /// pass darkens from white into the new state's colour, and lEnded then stops the repeats.
        /// </summary>
        private void onSlForegroundTapped(object sender, EventArgs e)
        {
            if (!isForegroundGoingUp)
                return;


            double lFadeOutLumIn = SwitchColor.BackgroundGreen.Luminosity;
            double lFadeOutLumOut = SwitchColor.BackgroundRed.Luminosity;
            bool lFadeOut = true;
            bool lEnded = false;
            Animation lFadeOutAnimation = new Animation(_pVal =>
            {
                if (lEnded) return;
                if (lFadeOut)
                {
                    // Each tick adds _pVal times (1 − a reference luminosity) to the colour's
                    // current luminosity. Because it builds on the colour set by the previous
                    // tick, the increases add up.
                    double lFadeOutLum = screenState == ScreenState.Off ? 1 - lFadeOutLumIn : 1 - lFadeOutLumOut;
                    slForeground.BackgroundColor = slForeground.BackgroundColor.AddLuminosity(_pVal * lFadeOutLum);
                    NavigationService.GetInstance().SetMenuBackGroundColor(slForeground.BackgroundColor);
                }
                else
                {
                    double lFadeInLum = screenState == ScreenState.Off ? 1 - lFadeOutLumOut : 1 - lFadeOutLumIn;
                    // Luminosity runs from 1 at _pVal 0 down to the reference luminosity at _pVal
                    // 1. For example, with a reference of 0.4 it is 0.7 at _pVal 0.5.
                    slForeground.BackgroundColor = screenState == ScreenState.Off ? Color.FromHsla(SwitchColor.BackgroundRed.Hue, SwitchColor.BackgroundRed.Saturation, 1 - (_pVal * lFadeInLum)) :
                                                                                    Color.FromHsla(SwitchColor.BackgroundGreen.Hue, SwitchColor.BackgroundGreen.Saturation, 1 - (_pVal * lFadeInLum));
                    NavigationService.GetInstance().SetMenuBackGroundColor(slForeground.BackgroundColor);
                }
            });
            // The first completion switches to the fade-in pass, and a later one sets lEnded so
            // repeat returns false.
            slForeground.Animate("changeColor", lFadeOutAnimation, rate: 16, length: 250, easing: Easing.CubicIn, finished: (_pVal, _pBool) =>
            {
                if (lFadeOut)
                {
                    lFadeOut = false;
                    return;
                }
                if (lEnded) return;
                lEnded = true;
                return;
            }, repeat: () =>
            {
                if (!lEnded && lFadeOut)
                {
                    // refreshScreen runs only when the view model reports the command as sent. It
                    // updates screenState, which the fade-in pass then uses.
                    if ((BindingContext as OnOffViewModel).SendToggleLightCommand())
                        refreshScreen();
                    lblSubtitle.FadeTo(1, 400, Easing.CubicIn);
                }

                return !lEnded;
            });
            // Fades the subtitle out alongside the first pass, and the repeat callback fades it
            // back in.
            lblSubtitle.FadeTo(0, 250, easing: Easing.CubicIn);
        }

        /// <summary>
        /// Only a finished pan counts, so one slide equals one tap. The null event args are never
        /// read by the tap handler.
        /// </summary>
        private void onSlForegroundSlide(object sender, PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Completed)
                onSlForegroundTapped(sender, null);
        }

        /// <summary>
        /// For the OFF_COMMAND_GROUP device, the illuminations that belong to no group are passed
        /// to the firmware check; every other group gets an empty list. The result chooses the
        /// Calendar or the Lightning page.
        /// </summary>
        private void onImgCalendarTapped(object sender, EventArgs e)
        {
            m_calendarMutex.WaitOne();
            if (!m_isCalendarTapped)
            {
                m_isCalendarTapped = true;
                OnOffGroupItem lCurrentGroup = (BindingContext as OnOffViewModel).GetCurrentGroup();
                List<SingleDevice> lIlluminations = new List<SingleDevice>();
                if (lCurrentGroup.UnderlyingDevice.DeviceId == DeviceId.OFF_COMMAND_GROUP)
                {
                    lIlluminations = SessionService.GetInstance().GetIlluminations().FindAll(d => d.Groups.Count == 0);
                }

                if (lCurrentGroup.UnderlyingDevice.IsNewestFirmware(lIlluminations))
                    NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.Calendar, lCurrentGroup.UnderlyingDevice);
                else
                    NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.Lightning, lCurrentGroup.UnderlyingDevice);
            }
            // Released on both paths. The flag stays set until the page appears again.
            m_calendarMutex.ReleaseMutex();
        }

        private void onImgScheduleTapped(object sender, EventArgs e)
        {
            NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.Week, (BindingContext as OnOffViewModel).GetCurrentGroup().UnderlyingDevice);
        }

        /// <summary>
        /// A pure deselection adds nothing and is ignored. The session's SelectedGroup follows the
        /// chosen item and is null when the item has no device.
        /// </summary>
        private void onGroupSelected(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0)
                return;

            var lGroup = (OnOffGroupItem)e.AddedItems[0];
            (BindingContext as OnOffViewModel).SetCurrentGroup(lGroup);


            if (lGroup.UnderlyingDevice != null)
                SessionService.GetInstance().SelectedGroup = lGroup.UnderlyingDevice;
            else
                SessionService.GetInstance().SelectedGroup = null;

            lvIlluminations.SelectionMode = lGroup.IsAllGroups ? Syncfusion.ListView.XForms.SelectionMode.None : Syncfusion.ListView.XForms.SelectionMode.Multiple;
            // Re-renders the illumination rows so the new selection mode and group membership
            // show.
            lvIlluminations.RefreshView();

            refreshScreen();
        }

        /// <summary>
        /// Forwards the one changed item, preferring an added item over a removed one, so the view
        /// model toggles that illumination's membership in the group.
        /// </summary>
        private void onIlluminationSelected(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0 && e.RemovedItems.Count <= 0)
                return;

            (BindingContext as OnOffViewModel).ToggleIllumnationGroup(e.AddedItems.Count >= 1 ? (OnOffIlluminationItem)e.AddedItems[0] : (OnOffIlluminationItem)e.RemovedItems[0]);
        }

        #endregion

        #region Graphical Methods

        /// <summary>
        /// Builds a header with a centred, styled label that fills the list width.
        /// </summary>
        private Xamarin.Forms.VisualElement getHeader(string text)
        {
            Xamarin.Forms.StackLayout lStack = new Xamarin.Forms.StackLayout();
            lStack.VerticalOptions = LayoutOptions.FillAndExpand;
            lStack.HorizontalOptions = LayoutOptions.FillAndExpand;

            Xamarin.Forms.Label lLabel = new Xamarin.Forms.Label { Text = text, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };
            Styler.GetInstance().MakeupLabel(lLabel, Styler.LabelStyle.FamilyOpenSansSemiBold | Styler.LabelStyle.SizeLarge | Styler.LabelStyle.ColorBlack);

            lStack.Children.Add(lLabel);
            return lStack;
        }

        /// <summary>
        /// Each call slides the foreground up by the list view's height, or back to 0, and rotates
        /// the plus icon a further 45 degrees. The group name moves down by 68% of that height, so
        /// a height of 400 gives −400 and +272.
        /// </summary>
        private void animatePanel()
        {
            slForeground.TranslateTo(0, this.isForegroundGoingUp ? -svGroupesIlluminations.Height : 0, 300, Easing.CubicOut);
            imgPlus.RotateTo(imgPlus.Rotation + 45, 200, Easing.CubicOut);

            lblOnff.FadeTo(isForegroundGoingUp ? 0 : 1, 200, Easing.CubicOut);
            // Visibility changes immediately, while the fades run over 200 ms.
            lblOnff.IsVisible = !isForegroundGoingUp;

            lblSubtitle.FadeTo(isForegroundGoingUp ? 0 : 1, 200, Easing.CubicOut);
            lblSubtitle.IsVisible = !isForegroundGoingUp;

            slActions.IsVisible = this.isForegroundGoingUp;
            spGroupNameContainer.TranslateTo(0, isForegroundGoingUp ? svGroupesIlluminations.Height * 0.68 : 0, 200, Easing.CubicOut);
            // Flipped last, because every line above reads the old position.
            isForegroundGoingUp = !isForegroundGoingUp;
        }

        /// <summary>
        /// Skips a null current group and the add-group entry, leaving the previous texts and
        /// colours in place.
        /// </summary>
        private void refreshScreen()
        {
            OnOffGroupItem lGroup = (BindingContext as OnOffViewModel).GetCurrentGroup();


            if (lGroup == null)
                return;
            if (lGroup.IsAddGroup)
                return;

            this.screenState = lGroup.IsSwitchedOn ? ScreenState.On : ScreenState.Off;

            lblGroupName.Text = lGroup.Name;
            switch (this.screenState)
            {
                case ScreenState.On:
                    NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundGreen);
                    lblOnff.Text = LocalizedStrings.OnOffPage_On;
                    lblSubtitle.Text = LocalizedStrings.OnOffPage_OnSubtitle;
                    Styler.GetInstance().MakeupLabel(lblSubtitle, Styler.LabelStyle.ColorDarkGreen);
                    slForeground.BackgroundColor = SwitchColor.BackgroundGreen;
                    break;
                case ScreenState.Off:
                    NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundRed);
                    lblOnff.Text = LocalizedStrings.OnOffPage_Off;
                    lblSubtitle.Text = LocalizedStrings.OnOffPage_OffSubtitle;
                    Styler.GetInstance().MakeupLabel(lblSubtitle, Styler.LabelStyle.ColorDarkRed);
                    slForeground.BackgroundColor = SwitchColor.BackgroundRed;
                    break;
            }

            // Only the all-groups entry gets a white border around the group name.
            if (lGroup.IsAllGroups)
            {
                spGroupNameContainer.BorderColor = SwitchColor.FramingWhite;
            }
            else
            {
                spGroupNameContainer.BorderColor = Color.Transparent;
            }
        }

        #endregion
    }
}
