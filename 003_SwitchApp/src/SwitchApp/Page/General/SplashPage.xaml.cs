using System;
using System.Threading.Tasks;
using SwitchApp.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SwitchApp.Page.General
{
    public partial class SplashPage : ContentPage
    {
        /// <summary>
        /// Constructeur contenu partagé
        /// </summary>
        public SplashPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Methode à appeler à l'apparition de la page
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            //Afficher les logos et jouer l'animation.
            playAnim();
        }

        /// <summary>
        /// Methode pour effectuer l'animation de la page
        /// </summary>
        async void playAnim()
        {
            await imgLoader.FadeTo(1, 100, Easing.CubicInOut);
            // The source changes only after the first fade, giving "switch_splash_10.png".
            imgLoader.Source = string.Format("switch_splash_{0}.png", 10);
            // Both logos fade in together, and the wait lasts until the slower of the two 500 ms
            // fades finishes.
            await Task.WhenAll(
                   imgLogoTellenor.FadeTo(1, 500, Easing.CubicInOut),
                   slLogoSwitch.FadeTo(1, 500, Easing.CubicInOut)
                );
            // Keeps the logos on screen 500 ms before leaving.
            await Task.Delay(500);
            //Aller à la page de selection des lieux
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Navigation is posted to the main thread, so it runs after the fades complete and
                // the delay ends, whichever thread the awaits resumed on.
                NavigationService.GetInstance()
                                 .NavigateTo(NavigationService.NavigablePage.Selection);
            });
        }
    }
}
