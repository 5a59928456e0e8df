/*
 * Reads a network code from a scanned QR code, validates it and sets up the session before moving
 * on. OnAppearing builds a fresh scanner view and subscribes a handler that parses each result
 * into an 8-character network, a checksum and an optional role mark after ';'. It checks the
 * checksum with CalculateChecksum, resets and then sets the admin flags, and writes the session's
 * network, type and initial scan mode. Superadmins go straight to their page, while others get a
 * JSON profile saved to local storage first and then go to the initialisation page. OnDisappearing
 * tears the scanner down, so the torch button must tolerate a null view.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SwitchApp.Bluetooth;
using SwitchApp.Class;
using SwitchApp.Constant;
using SwitchApp.Localization;
using SwitchApp.Service;
using SwitchApp.Tools.Style;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using PCLStorage;
using Newtonsoft.Json;
using System.Text;

namespace SwitchApp.Page.General
{
    public partial class ScanQrCodePage : ContentPage
    {
        /// <summary>
        /// Created in each OnAppearing and set back to null in OnDisappearing, so it is only
        /// non-null while the page is shown.
        /// </summary>
        ZXingScannerView zxingView;
        /// <summary>
        /// Compared for an exact match against everything after the first ';' in the scanned text.
        /// </summary>
        private const string MARK_ADMIN = "admin";
        private const string MARK_SUPERADMIN = "superadmin";
        public ScanQrCodePage()
        {
            InitializeComponent();
            Styler.GetInstance()
                  .MakeupLabel(lblFirstLine, Styler.LabelStyle.FamilyNunitoSemiBold | Styler.LabelStyle.SizeMedium | Styler.LabelStyle.ColorWhite);
            Styler.GetInstance()
                  .MakeupLabel(lblSecondLine, Styler.LabelStyle.FamilyNunitoLight | Styler.LabelStyle.SizeMedium | Styler.LabelStyle.ColorWhite);
            Styler.GetInstance()
                  .MakeupButton(btnFlash, Styler.ButtonStyle.Blue);
        }

        /// <summary>
        /// Methode à appeler à l'apparition de la page de QrCode
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            //Mettre la couleur de fonds de l'application en noir
            NavigationService.GetInstance()
                         .SetMenuBackGroundColor(SwitchColor.BackgroundBlack);
            //Instancier les paramètres du zxing
            zxingView = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            //Evenements capturés dans le zxing
            zxingView.OnScanResult += (result) =>
            {
                // Empty or missing results are ignored silently and the scanner keeps running.
                if (result != null && result.Text != string.Empty)
                {
                    string resultQRCode = result.Text;
                    //Vérifie que le qrcode lu contient le bon nombre de caractère pour être un qrcode Tellenor
                    if (resultQRCode.Length < 9)
                    {
                        // Error dialogs are posted to the main thread, and scanning is not
                        // stopped, so the user can simply scan another code.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            UserDialogs.Instance.ShowError(LocalizedStrings.QrCodePage_BadCode, 2000);
                            await Task.Delay(1000);
                        });
                        return;
                    }
                    // The first 8 characters are the network; the character at index 8 is skipped
                    // and the checksum starts at index 9.
                    string resultNetwork = resultQRCode.Substring(0, 8);
                    //Récupérer le checksum
                    string resultChecksum = string.Empty;
                    if (resultQRCode.Contains(";"))
                    {
                        // The checksum runs from index 9 up to the first ';'. If ';' sits before
                        // index 9, Math.Max makes the length 0, so the checksum is empty and the
                        // comparison below rejects it.
                        resultChecksum = resultQRCode.Substring(9, Math.Max(0, resultQRCode.IndexOf(";") - 9));
                    }
                    else
                    {
                        // A code of exactly 9 characters yields an empty checksum here and is
                        // rejected, since CalculateChecksum always returns two characters.
                        resultChecksum = resultQRCode.Substring(9);
                    }
                    //Vérifer les données
                    if (CalculateChecksum(resultNetwork) != resultChecksum)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            UserDialogs.Instance.ShowError(LocalizedStrings.QrCodePage_BadCode, 2000);
                            await Task.Delay(1000);
                        });
                        return;
                    }

                    //Initialiser les variables de rôle
                    SessionService.GetInstance().IsAdmin = false;
                    // Both role flags are cleared before parsing, so a role from an earlier scan
                    // cannot carry over to a code without a mark.
                    BluetoothService.GetInstance().IsSuperAdmin = false;
                    SessionService.GetInstance().IsSuperAdmin = false;

                    //Pour vérifier que le qrcode est admin ou superadmin
                    if (resultQRCode.Contains(";"))
                    {
                        int markAdminPos = resultQRCode.IndexOf(";");
                        // For example, text ending in ";admin" sets only the admin flag, while
                        // ";Admin" or ";admin " sets neither.
                        string mark = resultQRCode.Substring((markAdminPos + 1));
                        if (mark == MARK_ADMIN)
                        {
                            SessionService.GetInstance().IsAdmin = true;
                            NavigationService.GetInstance().UpdateMenu();
                        }
                        if (mark == MARK_SUPERADMIN)
                        {
                            SessionService.GetInstance().IsSuperAdmin = true;
                            BluetoothService.GetInstance().IsSuperAdmin = true;
                        }
                    }

                    // The stored network is the scanned 8 characters with "S" appended.
                    SessionService.GetInstance().Network = resultNetwork + "S";
                    SessionService.GetInstance().Type = SessionService.SessionType.Regular;
                    // With this flag set, InitialisationPage resets the network on appearing
                    // instead of associating right away.
                    SessionService.GetInstance().ScanInitMode = true;
                    // Stopping the scanner before navigating keeps further results from re-running
                    // this handler.
                    if (zxingView != null)
                    {
                        zxingView.IsTorchOn = false;
                        zxingView.IsScanning = false;
                    }
                    //Passer à la première page après la page de scan
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
                            {
        
                                // Superadmins skip writing the profile file and go directly to the
                                // superadmin page.
                                if (SessionService.GetInstance().IsSuperAdmin == true)
                                {
                                    NavigationService.GetInstance()
                                     .NavigateTo(NavigationService.NavigablePage.SuperAdmin);
                                    return;
                                }

                                // The profile keeps the admin flag, the network and the current
                                // local time.
                                Profile profile = new Profile()
                                {   
                                    IsAdmin = SessionService.GetInstance().IsAdmin,
                                    Network = SessionService.GetInstance().Network,
                                    LastDateTime = DateTime.Now,
                                };
                                IFolder rootFolder = FileSystem.Current.LocalStorage;
                                string content = JsonConvert.SerializeObject(profile);
                                // ReplaceExisting overwrites any earlier profile, so only the last
                                // scanned code is kept.
                                await (await rootFolder.CreateFileAsync(Constants.ProfileFileName, CreationCollisionOption.ReplaceExisting)).WriteAllTextAsync(content);
                                NavigationService.GetInstance()
                                             .NavigateTo(NavigationService.NavigablePage.Initialisation);
                            }
                            else
                                NavigationService.GetInstance()
                                             .NavigateBack();
                        }
                        catch (Exception)
                        {
                            // If saving or navigation throws, scanning is turned back on so
                            // another attempt can be made.
                            UserDialogs.Instance.ShowError(LocalizedStrings.General_TryAgainLater, 2000);
                            if (zxingView != null)
                                zxingView.IsScanning = true;
                        }
                    });
                }
            };
            //Ajouter le zxing aux widgets de la page
            slScanner.Children.Add(zxingView);
            zxingView.IsEnabled = true;
            zxingView.IsScanning = true;
        }

        /// <summary>
        /// Methode pour calculer le checksum du qrcode
        /// </summary>
        /// <returns>la valeur du checksum.</returns>
        /// <param name="dataToCalculate">la valeur du réseau du corps du qrcode.</param>
        private string CalculateChecksum(string dataToCalculate)
        {
            // Sums the UTF-8 bytes, keeps the low 8 bits and formats them as two uppercase hex
            // digits. For example, "ABCDEFGH" gives bytes 65 to 72, which sum to 548; 548 & 0xFF
            // is 36, so the result is "24".
            byte[] encodedString = Encoding.UTF8.GetBytes(dataToCalculate);
            int _checksum = 0;
            foreach (byte ch in encodedString)
            {
                _checksum += ch;
            }
            // The mask keeps the result between 0 and 255, so "X2" always gives exactly two
            // characters.
            _checksum = (_checksum & 0xFF);
            return _checksum.ToString("X2");
        }

        /// <summary>
        /// Methode à appeler à la disparition de la page de QrCode
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The torch and scanning are switched off before the view is removed and the reference
            // dropped; OnAppearing builds a new view next time.
            zxingView.IsTorchOn = false;
            zxingView.IsScanning = false;
            zxingView.IsEnabled = false;
            slScanner.Children.Remove(zxingView);
            zxingView = null;
        }

        /// <summary>
        /// Methode appelée au clic sur le bouton flash, méthode active ou désactive le flash.
        /// </summary>
        /// <param name="sender">Expéditeur de l'événement</param>
        /// <param name="e">Arguments de l'événement </param>
        void onBtnFlashClicked(object sender, EventArgs e)
        {
            // The check is needed because the view is null whenever the page is not shown.
            if (zxingView != null)
            {
                zxingView.IsTorchOn = !zxingView.IsTorchOn;
            }
        }
    }
}
