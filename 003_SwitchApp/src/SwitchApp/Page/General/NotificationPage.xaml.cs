/*
 * Popup confirmation dialog shown before moving to a calendar page. The constructor keeps the
 * group, schedule and target page and picks the message. Validate then navigates to that page
 * inside the main page, while Cancel does not navigate. Both buttons then raise onHiding, and the
 * popup never closes itself.
 */
using Rg.Plugins.Popup.Pages;
using SwitchApp.Class;
using SwitchApp.Devices;
using SwitchApp.Service;
using static SwitchApp.Service.NavigationService;
using SwitchApp.Tools.Style;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SwitchApp.Page.General
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : PopupPage
    {
        private GroupDevice customGroup;
        private ScheduleInfo _scheduleInfo;
        private NavigablePage _page;
        public event EventHandler onHiding;

        public NotificationPage(GroupDevice group, ScheduleInfo scheduleInfo, NavigablePage page)
        {
            InitializeComponent();
            customGroup = group;
            _scheduleInfo = scheduleInfo;
            _page = page;

            Styler.GetInstance().MakeupButton(btnValidate, Styler.ButtonStyle.Blue);
            Styler.GetInstance().MakeupButton(btnCancel, Styler.ButtonStyle.Black);

            // Only WeekCal and DailyCal set a message; for Cal or any other page the label keeps
            // the text defined in the XAML.
            switch (_page)
            {
                case NavigablePage.WeekCal:
                    lblContent.Text = Localization.LocalizedStrings.WarningPage_content;
                    break;
                case NavigablePage.DailyCal:
                    lblContent.Text = Localization.LocalizedStrings.WarningPage_content_week;
                    break;
            }
        }


        // ### Action events

        private void btnValidate_Clicked(object sender, EventArgs e)
        {
            // Cal is opened without schedule info; a page value outside these three cases
            // navigates nowhere but still raises onHiding.
            switch (_page)
            {
                case NavigablePage.DailyCal:
                    NavigationService.GetInstance().NavigateWithinMainPage(NavigablePage.DailyCal, customGroup, _scheduleInfo);
                    break;
                case NavigablePage.Cal:
                    NavigationService.GetInstance().NavigateWithinMainPage(NavigablePage.Cal, customGroup);
                    break;
                case NavigablePage.WeekCal:
                    NavigationService.GetInstance().NavigateWithinMainPage(NavigablePage.WeekCal, customGroup, _scheduleInfo);
                    break;
            }
            // onHiding is invoked directly, so a handler must be attached before either button is
            // pressed.
            onHiding(this, new EventArgs());
        }

        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            onHiding(this, new EventArgs());
        }
    }
}
