/*
 * Shows a help image chosen by the page that asked for help, on a black menu background. The
 * constructor maps the caller's page type to an index and picks French or English from the current
 * culture. It then builds a file name of the form help_{index}_{language}.png from the two.
 */
using System;
using SwitchApp.Localization;
using SwitchApp.Service;
using SwitchApp.Page.CommandSwitch;
using SwitchApp.Page.ManageGroup;
using SwitchApp.Page.ManageAssociation;
using SwitchApp.Page.ManageIllumination;
using SwitchApp.Tools.Style;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SwitchApp.Page.General
{
    public partial class InformationPage
    {
        public InformationPage(Type type, object page)
        {
            InitializeComponent();

            // If the type matches none of the checks below, this default stays, so unknown pages
            // get the same image as OnOffPage.
            string index = "01";
            // Any language whose two-letter code does not contain "fr" falls back to English; for
            // example, German with ListIlluminationsPage gives help_03_en.png.
            string country = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower().Contains("fr") ? "fr" : "en";
            string fileStr = "help_{0}_{1}.png";

            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);

            // typeof equality is exact, so a subclass of one of these pages does not match and
            // keeps the default index.
            if (type == typeof(OnOffPage))
            {
                index = "01";
            }
            if (type == typeof(AssociationPage))
            {
                index = "02";
            }
            if (type == typeof(ListIlluminationsPage))
            {
                index = "03";
            }
            if (type == typeof(ViewGroupDetailPage))
            {
                index = "04";
            }
            if (type == typeof(EditGroupPage))
            {
                index = "05";
            }            
            if (type == typeof(CalendarPage))
            {
                index = "07";
            }
            if (type == typeof(ScanQrCodePage))
            {
                index = "08";
            }
            if (type == typeof(InitialisationPage))
            {
                index = "09";
            }
            if (type == typeof(ListGroupsPage))
            {
                index = "11";
            }
            if (type == typeof(PeriodPage))
            {
                index = "05_2";
            }
            if (type == typeof(LightingPage))
            {
                index = "05_3";
            }
            if (type == typeof(DailyCalendarPage))
            {
                index = "06_2";
            }
            if (type == typeof(WeekCalendarTabbedPage))
            {
                // The page argument must be the WeekCalendarTabbedPage instance itself, because it
                // is cast to find the selected tab: the first tab gives 06_3, any other tab 06_4.
                if(((WeekCalendarTabbedPage)page).IsFirstTabSelected())
                {
                    index = "06_3";
                }
                else
                {
                    index = "06_4";
                }
            }
            if (type == typeof(SpecialCalendarPage))
            {
                index = "07_2";
            }

            // The string converts implicitly to a file ImageSource; for example, CalendarPage
            // under a French culture loads help_07_fr.png.
            imgHelp.Source = String.Format(fileStr, index, country);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The color is set again on each appearance, so it is black again after returning from
            // another page that changed it.
            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);
        }
    }
}
