using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SwitchApp.Bluetooth;
using SwitchApp.Bluetooth.Events;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Service;
using SwitchApp.Tools.Style;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace SwitchApp.Page.General
{
    public partial class InitialisationPage : ContentPage
    {
        /// <summary>
        /// Keeps StartAnim's lamp animation looping outside demo. associationLogic clears it when
        /// it finishes or gives up, which ends the loop.
        /// </summary>
        bool loading = false;
        /// <summary>
        /// Last progress from onAssociationProgress. The polling loop in associationLogic waits for
        /// it to reach 100 and resets it to 0 after each device.
        /// </summary>
        int associationPercent;
        /// <summary>
        /// Device this page is associating. While it stays null, onDeviceAssociated counts the
        /// associations it is told about.
        /// </summary>
        SingleDevice currentAssociatingDevice;
        /// <summary>
        /// Number of associations counted by onDeviceAssociated.
        /// </summary>
        int device_count;

        /// <summary>
        /// Constructeur de page d'initialisation
        /// </summary>
        public InitialisationPage()
        {
            InitializeComponent();
            Styler.GetInstance()
                  .MakeupLabel(lblMessage, Styler.LabelStyle.FamilyNunitoSemiBold | Styler.LabelStyle.SizeLarge | Styler.LabelStyle.ColorWhite);
            Styler.GetInstance()
                  .MakeupLabel(lblTotalText, Styler.LabelStyle.FamilyNunitoRegular | Styler.LabelStyle.SizeMedium | Styler.LabelStyle.ColorWhite);
            Styler.GetInstance()
                  .MakeupLabel(lblTotalValue, Styler.LabelStyle.FamilyNunitoSemiBold | Styler.LabelStyle.SizeLarge | Styler.LabelStyle.ColorWhite);
            Styler.GetInstance()
                  .MakeupLabel(lblAssociated, Styler.LabelStyle.FamilyNunitoLight | Styler.LabelStyle.SizeLarge | Styler.LabelStyle.ColorWhite);
            Styler.GetInstance()
                  .MakeupLabel(lblDeviceCount, Styler.LabelStyle.FamilyNunitoRegular | Styler.LabelStyle.SizeMedium | Styler.LabelStyle.ColorWhite);
            //Apparence initial des diverses parties du layout
            lblAssociated.FontSize = 50;
            imgGlass.IsVisible = true;
            lblAssociated.IsVisible = false;
            lblTotalText.IsVisible = false;
            lblTotalValue.IsVisible = false;
            lblDeviceCount.IsVisible = false;
            lblMessage.Text = LocalizedStrings.OnOffPage_ConnectingMessage.ToUpper();
            //Attendre d'être connecté au service BT proxy si pas déjà le cas
            BluetoothService bluetoothService = BluetoothService.GetInstance();
            // Demo sessions use no Bluetooth. It is stopped, and only the animation runs before
            // navigating to Main.
            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                bluetoothService.StopBluetooth();
                StartAnim();
                return;
            }
            if (SessionService.GetInstance().Type != SwitchApp.Service.SessionService.SessionType.Demo)
            {
                // The handler unsubscribes itself on the first event, so this connection step runs
                // only once per page.
                BluetoothService.GetInstance().MeshServiceConnected += onMeshServiceConnected;
                StartAnim();
            }
        }

        /// <summary>
        /// Methode a appelé à l'apparition de la page d'initialisation
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            //S'abonner aux événements du bluetooth
            BluetoothService.GetInstance().AssociationProgress += onAssociationProgress;
            BluetoothService.GetInstance().SingleDeviceAssociated += onDeviceAssociated;
            //Si indique qu'il s'agit d'un scan initial alors reset le réseau avant de l'association
            if (SessionService.GetInstance().ScanInitMode)
            {
                // In scan-init mode association does not start here. It is left to
                // onInitializationComplete, which follows the mesh connection.
                BluetoothService.GetInstance().Reset(SessionService.GetInstance().Network);
            }
            else
            {
                // Outside scan-init mode association starts at once, without waiting for the mesh
                // service events.
                associationLogic();
            }
        }

        /// <summary>
        /// Methode à appeler à la disparition de la page d'initialisation
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            //Click dans l'advertisement page avant la fin de l'association
            BluetoothService.GetInstance().SingleDeviceAssociated -= onDeviceAssociated;
            BluetoothService.GetInstance().AssociationProgress -= onAssociationProgress;
            // Removing a handler that is not attached has no effect. This line therefore also
            // holds after onMeshServiceConnected has removed itself.
            BluetoothService.GetInstance().MeshServiceConnected -= onMeshServiceConnected;
            GroupDevice all = new GroupDevice(0, "");
            // Runs on every exit from the page, including when association was cut short.
            BluetoothService.GetInstance().SynchronizeGroupSystemTime(all);
        }

        /// <summary>
        /// Methode permettant de démarrer une animation de la lampe à l'apparition de la page
        /// </summary>
        async void StartAnim()
        {
            // Outside demo, loading holds the loop open. In demo the loop stops after 5 cycles of
            // 600 ms each, about 3 s.
            loading = SessionService.GetInstance().Type != SessionService.SessionType.Demo;
            int compteur = 0;
            do
            {
                await Task.WhenAll(
                    imgLamp.FadeTo(0.25, 300, Easing.Linear),
                    slGlass.FadeTo(0.25, 300, Easing.Linear)
                    );
                await Task.WhenAll(
                    imgLamp.FadeTo(1, 300, Easing.Linear),
                    slGlass.FadeTo(1, 300, Easing.Linear)
                    );
                compteur += 1;

            } while (loading || (SessionService.GetInstance().Type == SessionService.SessionType.Demo && compteur < 5));
            // Only demo navigates from here. Otherwise associationLogic does the navigation.
            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
                NavigationService.GetInstance()
                             .NavigateTo(NavigationService.NavigablePage.Main);
        }

        /// <summary>
        /// Methode appelé lors de la connexion au service bluetooth
        /// </summary>
        /// <param name="sender">Expéditeur de l'événement</param>
        /// <param name="e">Arguments de l'événement </param>
        void onMeshServiceConnected(object sender, MeshServiceConnectedEventArgs e)
        {
            BluetoothService.GetInstance().MeshServiceConnected -= onMeshServiceConnected;
            // Association starts only after initialization completes. This handler also removes
            // itself after the first call.
            BluetoothService.GetInstance().InitializationComplete += onInitializationComplete;
            lblMessage.Text = LocalizedStrings.OnOffPage_RequestingInfo.ToUpper();
        }

        /// <summary>
        /// Methode appelé lors de l'ithialisation du bluetooth
        /// </summary>
        /// <param name="sender">Expéditeur de l'événement</param>
        /// <param name="e">Arguments de l'événement </param>
        void onInitializationComplete(object sender, EventArgs e)
        {
            BluetoothService.GetInstance().InitializationComplete -= onInitializationComplete;
            associationLogic();
        }

        /// <summary>
        ///  Methode contenant la logique d'association des iluminations etc
        /// </summary>
        void associationLogic()
        {
            int totalDevices = SessionService.GetInstance().GetIlluminations().Count;
            // Count of illuminations already marked associated, or 0 when there are none.
            int nbAssociatedDevices = SessionService.GetInstance().GetIlluminations().Exists((item) => item.IsAssociated) ?
                SessionService.GetInstance().GetIlluminations().FindAll((item) => item.IsAssociated).Count : 0;
            //Si on a déja des associé on ne cherche pas les autres
            if (SwitchApp.Service.SessionService.GetInstance().ScanInitMode && nbAssociatedDevices > 0)
            {
                // Scan-init with at least one associated device shows the counts for 1 s, then
                // goes to Main without associating the rest.
                loading = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    lblTotalValue.Text = totalDevices.ToString();
                    lblAssociated.Text = nbAssociatedDevices.ToString();
                    await Task.Delay(1000);
                    NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.Main);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    lblTotalValue.Text = totalDevices.ToString();
                    lblAssociated.Text = nbAssociatedDevices.ToString();
                    //Modifier le layout
                    imgGlass.IsVisible = false;
                    lblAssociated.IsVisible = true;
                    lblTotalText.IsVisible = true;
                    lblTotalValue.IsVisible = true;
                    lblDeviceCount.IsVisible = false;
                    //Si on est en scan initiale ou qu'il reste des iluminations à associer
                    if ((SessionService.GetInstance().ScanInitMode && (totalDevices - nbAssociatedDevices) > 0) || SessionService.GetInstance().ScanInitMode == false)
                    {
                        // The enclosing test fails only in scan-init when nothing is left to
                        // associate. Since none are associated here, that means totalDevices is 0,
                        // and the page goes to Main with no message. A regular session with no
                        // devices shows the no-device message instead.
                        List<SingleDevice> others = SessionService.GetInstance().GetIlluminations().FindAll(item => item.IsAssociated == false);
                        //S'il y a des iluminations disponible à associer                    
                        if (others.Count > 0)
                        {
                            foreach (SingleDevice item in others)
                            {
                                try
                                {
                                    // Set before AssociateDevice so that progress events display
                                    // this device's name.
                                    currentAssociatingDevice = item;
                                    refreshMessage();
                                    //Associer l'illumination
                                    BluetoothService.GetInstance().AssociateDevice(item);
                                    int delaySpan = 0;
                                    do
                                    {
                                        // Polls every 500 ms until progress reaches 100 or the
                                        // wait passes 30000 ms. That is at most 61 polls, about
                                        // 30.5 s.
                                        delaySpan += 500;
                                        await Task.Delay(500);
                                    } while (associationPercent < 100 && delaySpan <= 30000);
                                    // Cleared so the next device does not start from the previous
                                    // 100.
                                    associationPercent = 0;
                                    //Gestion de l'échec/succès d'association
                                    if (delaySpan >= 30000)
                                    {
                                        UserDialogs.Instance.ShowError(LocalizedStrings.General_TryAgainLater, 2000);
                                        await Task.Delay(1000);
                                        // A timeout on one device abandons all remaining devices
                                        // and ends the page.
                                        loading = false;
                                        NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.Main);
                                        return;
                                    }
                                    //Mettre a jour cpt
                                    lblAssociated.Text = (++nbAssociatedDevices).ToString();
                                }
                                catch (Exception)
                                {
                                    // A device that throws is skipped. The counter is not
                                    // incremented, and the loop moves on to the next device.
                                    associationPercent = 0;
                                }
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.ShowSuccess(LocalizedStrings.InitialisationPage_NoDeviceFound, 2000);
                            await Task.Delay(1000);
                        }
                    }
                    loading = false;
                    NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.Main);
                });
            }
        }

        /// <summary>
        /// Mettre à jour le pourcentage de l'association sous forme de texte
        /// </summary>
        /// <param name="sender">Expéditeur de l'événement</param>
        /// <param name="e">Arguments de l'événement </param>
        void onAssociationProgress(object sender, AssociationProgressEventArgs e)
        {
            // Written from the event and read by the polling loop in associationLogic.
            associationPercent = e.Progress;
            refreshMessage();
        }

        /// <summary>
        /// Message affichant le pourcentage associé (pourcentage reçu par onAssociationProgress)
        /// </summary>
        void refreshMessage()
        {
            // Nothing is shown before a device has been chosen for association.
            if (currentAssociatingDevice != null)
            {
                lblMessage.Text = string.Format(LocalizedStrings.InitialisationPage_AssociationInProgress.ToUpper(),
                                                currentAssociatingDevice.Name,
                                                associationPercent);
            }
        }

        /// <summary>
        /// Methode appelé lors de l'association d'une device bluetooth
        /// </summary>
        /// <param name="sender">Expéditeur de l'événement</param>
        /// <param name="e">Arguments de l'événement </param>
        void onDeviceAssociated(object sender, SingleDeviceAssociatedEventArgs e)
        {
            // Counts only associations reported while this page is not associating a device
            // itself. It also switches the display to that count.
            if (currentAssociatingDevice == null)
            {
                lblTotalValue.IsVisible = false;
                lblTotalText.IsVisible = false;
                lblDeviceCount.IsVisible = true;
                device_count++;
                lblDeviceCount.Text = LocalizedStrings.InitialisationPage_Associated + "\n" + device_count.ToString();
            }
        }
    }
}
