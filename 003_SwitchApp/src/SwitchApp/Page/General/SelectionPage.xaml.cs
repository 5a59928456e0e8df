/*
 * Offers three ways to start the app and acts on the one the user taps. SelectionViewModel builds
 * a fixed list of three entries, each with an icon, a localized label and an Id. SelectionPage
 * sets that list as its BindingContext. When an item is tapped, its Id is switched on. Id 0 tries
 * to resume with a saved profile and otherwise falls back to QR code scanning. Id 1 goes to QR
 * code scanning directly. Id 2 starts a demo session on the main page.
 */
using PCLStorage;
using SwitchApp.Class;
using SwitchApp.Constant;
using SwitchApp.Localization;
using SwitchApp.Service;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace SwitchApp.Page.General
{
    /// <summary>
    /// Defines the <see cref="SelectionType" />
    /// </summary>
    public class SelectionType
    {
        #region Properties

        /// <summary>
        /// Gets or sets the ImageName
        /// </summary>
        public string ImageName { get; set; }

        /// <summary>
        /// Gets or sets the StrValue
        /// </summary>
        public string StrValue { get; set; }

        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        public int Id { get; set; }

        #endregion
    }

    /// <summary>
    /// Defines the <see cref="SelectionViewModel" />
    /// </summary>
    public class SelectionViewModel : INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// The Ids given here, 0 to 2, are the values the tap handler switches on, so they must
        /// stay in step with its cases.
        /// </summary>
        public SelectionViewModel()
        {
            this.UserChoice = new System.Collections.ObjectModel.ObservableCollection<SelectionType>();

            this.UserChoice.Add(new SelectionType { Id = 0, ImageName = "reseau.png", StrValue = LocalizedStrings.SelectionPage_ConnectToNetwork });
            this.UserChoice.Add(new SelectionType { Id = 1, ImageName = "QRCODE.png", StrValue = LocalizedStrings.SelectionPage_ConnectToAnother });
            this.UserChoice.Add(new SelectionType { Id = 2, ImageName = "demo.png", StrValue = LocalizedStrings.SelectionPage_ConnectToDemo });

            RaisePropertyChanged("UserChoice");

        }

        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// Defines the PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The RaisePropertyChanged
        /// </summary>
        /// <param name="propertyName">The propertyName<see cref="string"/></param>
        protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot cause a null reference.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the UserChoice
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<SelectionType> UserChoice { get; set; }

        #endregion
    }

    /// <summary>
    /// Defines the <see cref="SelectionPage" />
    /// </summary>
    public partial class SelectionPage : ContentPage
    {
        #region Attributes

        /// <summary>
        /// The same instance is set as the page's BindingContext.
        /// </summary>
        private SelectionViewModel m_selectionViewModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionPage"/> class.
        /// </summary>
        public SelectionPage()
        {
            //create page
            this.InitializeComponent();

            //create viewmodel
            this.m_selectionViewModel = new SelectionViewModel();

            //bind data & view
            BindingContext = this.m_selectionViewModel;

        }
        #endregion

        #region Methods

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// The ItemsListView_OnItemTapped
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="Syncfusion.ListView.XForms.ItemTappedEventArgs"/></param>
        async private void ItemsListView_OnItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            SelectionType selectionType = e.ItemData as SelectionType;

            // Any Id other than 0, 1 or 2 matches no case, and the tap does nothing.
            switch (selectionType.Id)
            {
                case 0:

                    IFolder rootFolder = FileSystem.Current.LocalStorage;

                    // A profile file in local storage means the user has connected before; without
                    // one, the user must scan a QR code.
                    if (await rootFolder.CheckExistsAsync(Constants.ProfileFileName) == ExistenceCheckResult.FileExists)
                    {
                        IFile storageFile = await rootFolder.GetFileAsync(Constants.ProfileFileName);
                        string jsonObject = await storageFile.ReadAllTextAsync();

                        Profile profile = null;
                        // If the stored text is not valid JSON, the exception is swallowed and
                        // profile stays null. The text "null" also gives null, so both cases take
                        // the else branch.
                        try
                        {
                            profile = JsonConvert.DeserializeObject<Profile>(jsonObject);
                        }
                        catch (JsonException)
                        {
                        }

                        if (profile != null)
                        {
                            // The session singleton takes the saved admin flag and network, and is
                            // marked Regular, before the menu is updated and the user is navigated
                            // away.
                            SessionService.GetInstance().IsAdmin = profile.IsAdmin;
                            SessionService.GetInstance().Network = profile.Network;
                            SessionService.GetInstance().Type = SessionService.SessionType.Regular;

                            NavigationService.GetInstance().UpdateMenu();

                            NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.Initialisation);
                        }
                        else
                        {
                            // The unreadable profile is deleted, so a later tap on this entry goes
                            // straight to the no-file branch instead of failing on the same file
                            // again.
                            await storageFile.DeleteAsync();

                            NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.QrCode);
                        }
                    }
                    else
                    {
                        NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.QrCode);
                    }

                    break;

                case 1:
                    NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.QrCode);
                    break;

                case 2:
                    // Demo mode reads no profile and goes straight to the main page; IsAdmin and
                    // Network in the session are left unchanged.
                    SessionService.GetInstance().Type = SessionService.SessionType.Demo;
                    NavigationService.GetInstance().NavigateTo(NavigationService.NavigablePage.Main);
                    break;
            }
        }

        #endregion
    }
}
