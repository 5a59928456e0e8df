/*
 * Shows a warning screen: its validate button shows the week calendar inside the main page, and
 * its cancel button returns to the previous page, both through the shared NavigationService
 * instance.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SwitchApp.Service;

namespace SwitchApp.Page.General {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class WarningPage : ContentPage {

    // Constructeur
    public WarningPage() {
      // Loads the layout declared in the page's XAML.
      InitializeComponent();
    }
    // Action sur le bouton valider
    void btnValidate_Clicked(object sender, EventArgs e) {
      NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.WeekCal);
    }
    // Retour à la page précédente
    void btnCancel_Clicked(object sender, EventArgs e) {
      NavigationService.GetInstance().NavigateBack();
    }
  }
}
