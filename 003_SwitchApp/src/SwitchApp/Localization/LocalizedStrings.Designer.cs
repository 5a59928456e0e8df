namespace SwitchApp.Localization {
    using System.Reflection;
    
    
    /// <summary>
    ///   Une classe typée de ressource de haut niveau, etc.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizedStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizedStrings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SwitchApp.Localization.LocalizedStrings", typeof(LocalizedStrings).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource typée fortement.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur à l&apos;association.
        /// </summary>
        internal static string AssociationPage_AddError {
            get {
                return ResourceManager.GetString("AssociationPage_AddError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à firmware .
        /// </summary>
        internal static string AssociationPage_Firmware {
            get {
                return ResourceManager.GetString("AssociationPage_Firmware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;initialisation n&apos;a pas été effectuée..
        /// </summary>
        internal static string AssociationPage_InitNotReady {
            get {
                return ResourceManager.GetString("AssociationPage_InitNotReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Association via le bridge en cours ....
        /// </summary>
        internal static string AssociationPage_MsgAssociatingDevice {
            get {
                return ResourceManager.GetString("AssociationPage_MsgAssociatingDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Complété avec succès..
        /// </summary>
        internal static string AssociationPage_MsgComplete {
            get {
                return ResourceManager.GetString("AssociationPage_MsgComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dissociation via le bridge en cours....
        /// </summary>
        internal static string AssociationPage_MsgDetachingDevice {
            get {
                return ResourceManager.GetString("AssociationPage_MsgDetachingDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à (Oups.. une erreur telle que..).
        /// </summary>
        internal static string AssociationPage_MsgError {
            get {
                return ResourceManager.GetString("AssociationPage_MsgError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur à la dissociation.
        /// </summary>
        internal static string AssociationPage_RemoveError {
            get {
                return ResourceManager.GetString("AssociationPage_RemoveError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion au bluetooth complete.
        /// </summary>
        internal static string BluetoothService_ConnectionDone {
            get {
                return ResourceManager.GetString("BluetoothService_ConnectionDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion au bluetooth perdu.
        /// </summary>
        internal static string BluetoothService_ConnectionLost {
            get {
                return ResourceManager.GetString("BluetoothService_ConnectionLost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Planifier.
        /// </summary>
        internal static string CalendarPage_AddSchedule {
            get {
                return ResourceManager.GetString("CalendarPage_AddSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Selectionner la date de début.
        /// </summary>
        internal static string CalendarPage_BeginSchedule {
            get {
                return ResourceManager.GetString("CalendarPage_BeginSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélectionner la date de fin.
        /// </summary>
        internal static string CalendarPage_EndSchedule {
            get {
                return ResourceManager.GetString("CalendarPage_EndSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V.
        /// </summary>
        internal static string CalendarPage_lblFridayShort {
            get {
                return ResourceManager.GetString("CalendarPage_lblFridayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L.
        /// </summary>
        internal static string CalendarPage_lblMondayShort {
            get {
                return ResourceManager.GetString("CalendarPage_lblMondayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S.
        /// </summary>
        internal static string CalendarPage_lblSaturdayShort {
            get {
                return ResourceManager.GetString("CalendarPage_lblSaturdayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Programmation.
        /// </summary>
        internal static string CalendarPage_lblSchedule {
            get {
                return ResourceManager.GetString("CalendarPage_lblSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à D.
        /// </summary>
        internal static string CalendarPage_lblSundayShort {
            get {
                return ResourceManager.GetString("CalendarPage_lblSundayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à J.
        /// </summary>
        internal static string CalendarPage_lblThursdayShort {
            get {
                return ResourceManager.GetString("CalendarPage_lblThursdayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à M.
        /// </summary>
        internal static string CalendarPage_lblTuesdayShort {
            get {
                return ResourceManager.GetString("CalendarPage_lblTuesdayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à M.
        /// </summary>
        internal static string CalendarPage_lblWednesdayShort {
            get {
                return ResourceManager.GetString("CalendarPage_lblWednesdayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisisez la date de fin pour la programmation calendaire.
        /// </summary>
        internal static string CalendarPage_MessageEndDate {
            get {
                return ResourceManager.GetString("CalendarPage_MessageEndDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Récupération des données .... 
        ///Veuillez patientez ....
        ///.
        /// </summary>
        internal static string CalendarPage_MessageRetrievingData {
            get {
                return ResourceManager.GetString("CalendarPage_MessageRetrievingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisisez la date de début pour la programmation calendaire.
        /// </summary>
        internal static string CalendarPage_MessageStartDate {
            get {
                return ResourceManager.GetString("CalendarPage_MessageStartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Attention, les programmations existantes seront écrasées.
        ///Continuer ?.
        /// </summary>
        internal static string CalendarPage_SchedulesWarning {
            get {
                return ResourceManager.GetString("CalendarPage_SchedulesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Programmation en cours ....
        ///Veuillez patienter ....
        ///.
        /// </summary>
        internal static string CalendarPage_SettingSchedule {
            get {
                return ResourceManager.GetString("CalendarPage_SettingSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Calendaire.
        /// </summary>
        internal static string CalendarPage_Title {
            get {
                return ResourceManager.GetString("CalendarPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur de l&apos;application. Envoi du rapport d&apos;erreur en cours..
        /// </summary>
        internal static string Crash_ErrorMessage {
            get {
                return ResourceManager.GetString("Crash_ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Effacer tout.
        /// </summary>
        internal static string DailyPage_ClearButton {
            get {
                return ResourceManager.GetString("DailyPage_ClearButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        internal static string DailyPage_DeleteButton {
            get {
                return ResourceManager.GetString("DailyPage_DeleteButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période 1.
        /// </summary>
        internal static string DailyPage_TimePeriod1 {
            get {
                return ResourceManager.GetString("DailyPage_TimePeriod1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période 2.
        /// </summary>
        internal static string DailyPage_TimePeriod2 {
            get {
                return ResourceManager.GetString("DailyPage_TimePeriod2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Quotidiens.
        /// </summary>
        internal static string DailyPage_Title {
            get {
                return ResourceManager.GetString("DailyPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider.
        /// </summary>
        internal static string DailyPage_ValidateButton {
            get {
                return ResourceManager.GetString("DailyPage_ValidateButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Network &amp; System est déjà pré-configuré, vous allez pouvoir programmer lextinction/allumage planifié et les allumages spéciaux.
        ///et piloter ponctuellement lallumage..
        /// </summary>
        internal static string FirstLaunchPage_Content {
            get {
                return ResourceManager.GetString("FirstLaunchPage_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à J&apos;ai compris
        ///.
        /// </summary>
        internal static string FirstLaunchPage_OkButton {
            get {
                return ResourceManager.GetString("FirstLaunchPage_OkButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez selectioner un planning :.
        /// </summary>
        internal static string General_ChooseSchedule {
            get {
                return ResourceManager.GetString("General_ChooseSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cette opération va retiré tout les reglages que vous avez apportez à ces luminaires . Continuer ?.
        /// </summary>
        internal static string General_ConfirmRemoveAll {
            get {
                return ResourceManager.GetString("General_ConfirmRemoveAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fin.
        /// </summary>
        internal static string General_End_Label {
            get {
                return ResourceManager.GetString("General_End_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Groupe n°.
        /// </summary>
        internal static string General_GroupNameTemplate {
            get {
                return ResourceManager.GetString("General_GroupNameTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Minuit.
        /// </summary>
        internal static string General_Midnight {
            get {
                return ResourceManager.GetString("General_Midnight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        internal static string General_popupCancel {
            get {
                return ResourceManager.GetString("General_popupCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider.
        /// </summary>
        internal static string General_popupOk {
            get {
                return ResourceManager.GetString("General_popupOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suppression en cours ....
        ///Veuillez patienter ....
        ///.
        /// </summary>
        internal static string General_RemoveInProgess {
            get {
                return ResourceManager.GetString("General_RemoveInProgess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Début.
        /// </summary>
        internal static string General_Start_Label {
            get {
                return ResourceManager.GetString("General_Start_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veillez re-essayer d&apos;envoyer à nouveau la données plus tard.
        /// </summary>
        internal static string General_TryAgainLater {
            get {
                return ResourceManager.GetString("General_TryAgainLater", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        internal static string GroupEditPage_CancelButton {
            get {
                return ResourceManager.GetString("GroupEditPage_CancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Configurer les groupes.
        /// </summary>
        internal static string GroupEditPage_ChangeConfig {
            get {
                return ResourceManager.GetString("GroupEditPage_ChangeConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ignorer.
        /// </summary>
        internal static string GroupEditPage_IgnoreButton {
            get {
                return ResourceManager.GetString("GroupEditPage_IgnoreButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Inverser la sélection.
        /// </summary>
        internal static string GroupEditPage_InverseSelectionButton {
            get {
                return ResourceManager.GetString("GroupEditPage_InverseSelectionButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélectionner tous les luminaires.
        /// </summary>
        internal static string GroupEditPage_SelectAllButton {
            get {
                return ResourceManager.GetString("GroupEditPage_SelectAllButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trier.
        /// </summary>
        internal static string GroupEditPage_SortButton {
            get {
                return ResourceManager.GetString("GroupEditPage_SortButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déselectionner tous les luminaires.
        /// </summary>
        internal static string GroupEditPage_UnselectAllButton {
            get {
                return ResourceManager.GetString("GroupEditPage_UnselectAllButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider les changements.
        /// </summary>
        internal static string GroupEditPage_ValidateButton {
            get {
                return ResourceManager.GetString("GroupEditPage_ValidateButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter un groupe.
        /// </summary>
        internal static string GroupPage_AddButton {
            get {
                return ResourceManager.GetString("GroupPage_AddButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter un groupe.
        /// </summary>
        internal static string GroupPage_AddGroup {
            get {
                return ResourceManager.GetString("GroupPage_AddGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur est survenue lors de la création du groupe.
        ///Veuillez rafraichir et reéssayer à nouveau.
        /// </summary>
        internal static string GroupPage_CreateError {
            get {
                return ResourceManager.GetString("GroupPage_CreateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur est survenue lors de la suppression du groupe.
        ///Veuillez rafraichir et reéssayer à nouveau.
        /// </summary>
        internal static string GroupPage_DeleteError {
            get {
                return ResourceManager.GetString("GroupPage_DeleteError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voulez-vous vraiment supprimer ce groupe ?.
        /// </summary>
        internal static string GroupPage_MsgConfirm {
            get {
                return ResourceManager.GetString("GroupPage_MsgConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du groupe.
        /// </summary>
        internal static string GroupPage_PlaceholderName {
            get {
                return ResourceManager.GetString("GroupPage_PlaceholderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le groupe a été supprimé.
        /// </summary>
        internal static string GroupPage_RemoveSuccess {
            get {
                return ResourceManager.GetString("GroupPage_RemoveSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renommer le groupe.
        /// </summary>
        internal static string GroupPage_RenameButton {
            get {
                return ResourceManager.GetString("GroupPage_RenameButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renommer un groupe.
        /// </summary>
        internal static string GroupPage_RenameGroup {
            get {
                return ResourceManager.GetString("GroupPage_RenameGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Groupes existants.
        /// </summary>
        internal static string IlluminationPage_ExisitingGroups {
            get {
                return ResourceManager.GetString("IlluminationPage_ExisitingGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réinitialisation des périodes en cours ....
        ///Veuillez patienter ....
        ///.
        /// </summary>
        internal static string IlluminationPage_PeriodResettingInProgress {
            get {
                return ResourceManager.GetString("IlluminationPage_PeriodResettingInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du luminaire.
        /// </summary>
        internal static string IlluminationPage_PlaceholderName {
            get {
                return ResourceManager.GetString("IlluminationPage_PlaceholderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renommer un luminaire.
        /// </summary>
        internal static string IlluminationPage_RenameDevice {
            get {
                return ResourceManager.GetString("IlluminationPage_RenameDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur est survenue lors du renommage du luminaire.
        ///Veuillez rafraichir et reéssayer à nouveau.
        /// </summary>
        internal static string IlluminationPage_RenameError {
            get {
                return ResourceManager.GetString("IlluminationPage_RenameError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renommage en cours ....
        ///Veuillez patienter ....
        ///.
        /// </summary>
        internal static string IlluminationPage_RenameInProgress {
            get {
                return ResourceManager.GetString("IlluminationPage_RenameInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le luminaire a été renommé.
        /// </summary>
        internal static string IlluminationPage_RenameSuccess {
            get {
                return ResourceManager.GetString("IlluminationPage_RenameSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur est survenue lors du piloatge de lallumge.
        ///Veuillez rafraichir et reéssayer à nouveau.
        /// </summary>
        internal static string IlluminationPage_SetLightError {
            get {
                return ResourceManager.GetString("IlluminationPage_SetLightError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supervised Network &amp; System V1.1.5.
        /// </summary>
        internal static string InformationPage_Version {
            get {
                return ResourceManager.GetString("InformationPage_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à luminaire(s) en ligne.
        /// </summary>
        internal static string InitialisationPage_Associated {
            get {
                return ResourceManager.GetString("InitialisationPage_Associated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Initialisation en cours....
        ///Veuillez patienter ....
        ///.
        /// </summary>
        internal static string InitialisationPage_AssociationInProgress {
            get {
                return ResourceManager.GetString("InitialisationPage_AssociationInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune appareil
        ///n&apos;a été trouvé.
        ///Veuillez rafraichir la page ou revenir plus tard..
        /// </summary>
        internal static string InitialisationPage_NoDeviceFound {
            get {
                return ResourceManager.GetString("InitialisationPage_NoDeviceFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à luminaire(s) au total.
        /// </summary>
        internal static string InitialisationPage_Total {
            get {
                return ResourceManager.GetString("InitialisationPage_Total", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Quotidien.
        /// </summary>
        internal static string LightningPage_Daily_Label {
            get {
                return ResourceManager.GetString("LightningPage_Daily_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Echec du chargement des données.
        /// </summary>
        internal static string LightningPage_ErrorLoading {
            get {
                return ResourceManager.GetString("LightningPage_ErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ignorer.
        /// </summary>
        internal static string LightningPage_IgnoreButton {
            get {
                return ResourceManager.GetString("LightningPage_IgnoreButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Récupération des données .... 
        ///Veuillez patientez ....
        ///.
        /// </summary>
        internal static string LightningPage_MessageRetrievingData {
            get {
                return ResourceManager.GetString("LightningPage_MessageRetrievingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Spécial.
        /// </summary>
        internal static string LightningPage_Special_Label {
            get {
                return ResourceManager.GetString("LightningPage_Special_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Extinction / Allumage.
        /// </summary>
        internal static string LightningPage_Title {
            get {
                return ResourceManager.GetString("LightningPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider.
        /// </summary>
        internal static string LightningPage_ValidateButton {
            get {
                return ResourceManager.GetString("LightningPage_ValidateButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Calendaire.
        /// </summary>
        internal static string LightningPage_Week_Label {
            get {
                return ResourceManager.GetString("LightningPage_Week_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dissociation effectuée avec succès.
        /// </summary>
        internal static string Menu_DetachSuccess {
            get {
                return ResourceManager.GetString("Menu_DetachSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Associer un luminaire.
        /// </summary>
        internal static string MenuPage_MenuItemAssociation {
            get {
                return ResourceManager.GetString("MenuPage_MenuItemAssociation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dissocier des luminaires.
        /// </summary>
        internal static string MenuPage_MenuItemDetachDevices {
            get {
                return ResourceManager.GetString("MenuPage_MenuItemDetachDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gérer les groupes.
        /// </summary>
        internal static string MenuPage_MenuItemGroupes {
            get {
                return ResourceManager.GetString("MenuPage_MenuItemGroupes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Piloter les luminaires.
        /// </summary>
        internal static string MenuPage_MenuItemIlluminations {
            get {
                return ResourceManager.GetString("MenuPage_MenuItemIlluminations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Initialisation.
        /// </summary>
        internal static string MenuPage_MenuItemInitialisation {
            get {
                return ResourceManager.GetString("MenuPage_MenuItemInitialisation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lancer un scan.
        /// </summary>
        internal static string MenuPage_MenuItemScan {
            get {
                return ResourceManager.GetString("MenuPage_MenuItemScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Menu principal.
        /// </summary>
        internal static string MenuPage_Title {
            get {
                return ResourceManager.GetString("MenuPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous les luminaires connectés.
        /// </summary>
        internal static string OnOffPage_AllGroups {
            get {
                return ResourceManager.GetString("OnOffPage_AllGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion en cours ....
        ///Veuillez patienter ....
        ///.
        /// </summary>
        internal static string OnOffPage_ConnectingMessage {
            get {
                return ResourceManager.GetString("OnOffPage_ConnectingMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ce luminaire est déjà dans ce groupe.
        /// </summary>
        internal static string OnOffPage_DeviceAlreadyInGroup {
            get {
                return ResourceManager.GetString("OnOffPage_DeviceAlreadyInGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Groupes :.
        /// </summary>
        internal static string OnOffPage_HeaderGroups {
            get {
                return ResourceManager.GetString("OnOffPage_HeaderGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Luminaires :.
        /// </summary>
        internal static string OnOffPage_HeaderIlluminations {
            get {
                return ResourceManager.GetString("OnOffPage_HeaderIlluminations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Off.
        /// </summary>
        internal static string OnOffPage_Off {
            get {
                return ResourceManager.GetString("OnOffPage_Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à (éteindre)
        ///.
        /// </summary>
        internal static string OnOffPage_OffSubtitle {
            get {
                return ResourceManager.GetString("OnOffPage_OffSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à On.
        /// </summary>
        internal static string OnOffPage_On {
            get {
                return ResourceManager.GetString("OnOffPage_On", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à (allumer).
        /// </summary>
        internal static string OnOffPage_OnSubtitle {
            get {
                return ResourceManager.GetString("OnOffPage_OnSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Récupération des informations ....
        ///Veuillez patienter ....
        ///.
        /// </summary>
        internal static string OnOffPage_RequestingInfo {
            get {
                return ResourceManager.GetString("OnOffPage_RequestingInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        internal static string PeriodPage_Cancel {
            get {
                return ResourceManager.GetString("PeriodPage_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reinitialiser la période ?.
        /// </summary>
        internal static string PeriodPage_ConfirmPopup {
            get {
                return ResourceManager.GetString("PeriodPage_ConfirmPopup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fin.
        /// </summary>
        internal static string PeriodPage_End {
            get {
                return ResourceManager.GetString("PeriodPage_End", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Extinction.
        /// </summary>
        internal static string PeriodPage_Extinction {
            get {
                return ResourceManager.GetString("PeriodPage_Extinction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ignorer.
        /// </summary>
        internal static string PeriodPage_Ignore {
            get {
                return ResourceManager.GetString("PeriodPage_Ignore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Echec du chargement des données.
        /// </summary>
        internal static string PeriodPage_LoadingFailed {
            get {
                return ResourceManager.GetString("PeriodPage_LoadingFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Récupération des données .... 
        ///Veuillez patientez ....
        ///.
        /// </summary>
        internal static string PeriodPage_MessageRetrievingData {
            get {
                return ResourceManager.GetString("PeriodPage_MessageRetrievingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réinitialiser.
        /// </summary>
        internal static string PeriodPage_Reset {
            get {
                return ResourceManager.GetString("PeriodPage_Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Début.
        /// </summary>
        internal static string PeriodPage_Start {
            get {
                return ResourceManager.GetString("PeriodPage_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Planification de la période.
        /// </summary>
        internal static string PeriodPage_Title {
            get {
                return ResourceManager.GetString("PeriodPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider.
        /// </summary>
        internal static string PeriodPage_Validate {
            get {
                return ResourceManager.GetString("PeriodPage_Validate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez scanner un QRCode contenant les informations pour initialiser un Bridge..
        /// </summary>
        internal static string QrCodePage_BadCode {
            get {
                return ResourceManager.GetString("QrCodePage_BadCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Se connecter à un point dacces en mode Demo.
        /// </summary>
        internal static string QrCodePage_DemoText {
            get {
                return ResourceManager.GetString("QrCodePage_DemoText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Scanner ci-dessous le code QR présent sur le boitier Network &amp; System ce qui permettra dinitialiser la connexion entre votre appareil et les luminaires Led..
        /// </summary>
        internal static string QrCodePage_FirstLine {
            get {
                return ResourceManager.GetString("QrCodePage_FirstLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ce code quil a fallu scanner a permis de connecter votre appareil au bridge Bluetooth dont le SSID se trouve ci-dessous..
        /// </summary>
        internal static string QrCodePage_SecondLine {
            get {
                return ResourceManager.GetString("QrCodePage_SecondLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Se connecter à un autre point d&apos;accés.
        /// </summary>
        internal static string SelectionPage_ConnectToAnother {
            get {
                return ResourceManager.GetString("SelectionPage_ConnectToAnother", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Démarrer en mode DEMO.
        /// </summary>
        internal static string SelectionPage_ConnectToDemo {
            get {
                return ResourceManager.GetString("SelectionPage_ConnectToDemo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Se connecter au bridge Network &amp; System.
        /// </summary>
        internal static string SelectionPage_ConnectToNetwork {
            get {
                return ResourceManager.GetString("SelectionPage_ConnectToNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur s&apos;est produite lors de l&apos;envoi de la nouvelle version de la programmation.
        ///Veuillez-vous rapprocher de lInstallateur..
        /// </summary>
        internal static string SpecialPage_CommandFailed {
            get {
                return ResourceManager.GetString("SpecialPage_CommandFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Effacer tous les spéciaux.
        /// </summary>
        internal static string SpecialPage_DeleteAll {
            get {
                return ResourceManager.GetString("SpecialPage_DeleteAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        internal static string SpecialPage_DeleteButton {
            get {
                return ResourceManager.GetString("SpecialPage_DeleteButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Raffraichir toutes les données.
        /// </summary>
        internal static string SpecialPage_ResetData {
            get {
                return ResourceManager.GetString("SpecialPage_ResetData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Envoi de la programmation en cours ....
        ///Veuillez patienter ....
        ///.
        /// </summary>
        internal static string SpecialPage_SettingData {
            get {
                return ResourceManager.GetString("SpecialPage_SettingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Calendaire spéciale.
        /// </summary>
        internal static string SpecialPage_Title {
            get {
                return ResourceManager.GetString("SpecialPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider.
        /// </summary>
        internal static string SpecialPage_ValidateButton {
            get {
                return ResourceManager.GetString("SpecialPage_ValidateButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Echec lors de l&apos;association du luminaire au bridge..
        /// </summary>
        internal static string SuperAdminPage_AssociationFailed {
            get {
                return ResourceManager.GetString("SuperAdminPage_AssociationFailed", resourceCulture);
            }
        }
        
        internal static string SuperAdminPage_BluetoothError {
            get {
                return ResourceManager.GetString("SuperAdminPage_BluetoothError", resourceCulture);
            }
        }
        
        internal static string SuperAdminPage_BridgeConnection {
            get {
                return ResourceManager.GetString("SuperAdminPage_BridgeConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Échec de la connexion au bridge..
        /// </summary>
        internal static string SuperAdminPage_ConnectionFailed {
            get {
                return ResourceManager.GetString("SuperAdminPage_ConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Association de luminaire.
        /// </summary>
        internal static string SuperAdminPage_DeviceAssociation {
            get {
                return ResourceManager.GetString("SuperAdminPage_DeviceAssociation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Luminaire renommé..
        /// </summary>
        internal static string SuperAdminPage_DeviceRename {
            get {
                return ResourceManager.GetString("SuperAdminPage_DeviceRename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Échec de la déconnexion du bridge..
        /// </summary>
        internal static string SuperAdminPage_DisconnectionFailed {
            get {
                return ResourceManager.GetString("SuperAdminPage_DisconnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Découverte échouée..
        /// </summary>
        internal static string SuperAdminPage_DiscoveryFailed {
            get {
                return ResourceManager.GetString("SuperAdminPage_DiscoveryFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Échec de la dissociation du luminaire au bridge..
        /// </summary>
        internal static string SuperAdminPage_DissociationFailed {
            get {
                return ResourceManager.GetString("SuperAdminPage_DissociationFailed", resourceCulture);
            }
        }
        
        internal static string SuperAdminPage_InitiateSequence {
            get {
                return ResourceManager.GetString("SuperAdminPage_InitiateSequence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Libérer le luminaire..
        /// </summary>
        internal static string SuperAdminPage_ReleaseDevice {
            get {
                return ResourceManager.GetString("SuperAdminPage_ReleaseDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Échec du renommage..
        /// </summary>
        internal static string SuperAdminPage_RenameFailed {
            get {
                return ResourceManager.GetString("SuperAdminPage_RenameFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reset luminaire..
        /// </summary>
        internal static string SuperAdminPage_ResetDevice {
            get {
                return ResourceManager.GetString("SuperAdminPage_ResetDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Selectionner.
        /// </summary>
        internal static string SuperAdminPage_Select {
            get {
                return ResourceManager.GetString("SuperAdminPage_Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Échec de récupération d&apos;un unique dispositif..
        /// </summary>
        internal static string SuperAdminPage_SingleDeviceFetchFailed {
            get {
                return ResourceManager.GetString("SuperAdminPage_SingleDeviceFetchFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Succès.
        /// </summary>
        internal static string SuperAdminPage_Success {
            get {
                return ResourceManager.GetString("SuperAdminPage_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        internal static string TimePicker_Cancel {
            get {
                return ResourceManager.GetString("TimePicker_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider.
        /// </summary>
        internal static string TimePicker_Ok {
            get {
                return ResourceManager.GetString("TimePicker_Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        internal static string WarningPage_CancelButton {
            get {
                return ResourceManager.GetString("WarningPage_CancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les périodes planifiées seront effacées, Continuer ?.
        /// </summary>
        internal static string WarningPage_content {
            get {
                return ResourceManager.GetString("WarningPage_content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les périodes planifiées seront effacées, Continuer ?.
        /// </summary>
        internal static string WarningPage_content_week {
            get {
                return ResourceManager.GetString("WarningPage_content_week", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider.
        /// </summary>
        internal static string WarningPage_ValidateButton {
            get {
                return ResourceManager.GetString("WarningPage_ValidateButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tout effacer.
        /// </summary>
        internal static string WeekPage_Clear {
            get {
                return ResourceManager.GetString("WeekPage_Clear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Effacer tout.
        /// </summary>
        internal static string WeekPage_ClearButton {
            get {
                return ResourceManager.GetString("WeekPage_ClearButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suite.
        /// </summary>
        internal static string WeekPage_ContinueButton {
            get {
                return ResourceManager.GetString("WeekPage_ContinueButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        internal static string WeekPage_Delete {
            get {
                return ResourceManager.GetString("WeekPage_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fin.
        /// </summary>
        internal static string WeekPage_End {
            get {
                return ResourceManager.GetString("WeekPage_End", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez sélectioner une date de fin pour votre programmation calendaire.
        /// </summary>
        internal static string WeekPage_EndSchedule {
            get {
                return ResourceManager.GetString("WeekPage_EndSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur.
        /// </summary>
        internal static string WeekPage_Error {
            get {
                return ResourceManager.GetString("WeekPage_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à  Ajoutez jusqu&apos;a cinq périodes par plannings et par date programmée..
        /// </summary>
        internal static string WeekPage_Message {
            get {
                return ResourceManager.GetString("WeekPage_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune date n&apos;a été saisi !.
        /// </summary>
        internal static string WeekPage_NoDates {
            get {
                return ResourceManager.GetString("WeekPage_NoDates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun(e)..
        /// </summary>
        internal static string WeekPage_None {
            get {
                return ResourceManager.GetString("WeekPage_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        internal static string WeekPage_Remove {
            get {
                return ResourceManager.GetString("WeekPage_Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Appuyez sur le bouton suite pour valider vos dates..
        /// </summary>
        internal static string WeekPage_RetrievingDates {
            get {
                return ResourceManager.GetString("WeekPage_RetrievingDates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Programmation.
        /// </summary>
        internal static string WeekPage_Schedule {
            get {
                return ResourceManager.GetString("WeekPage_Schedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Programmation en cours ....
        ///Veuillez patienter ....
        ///.
        /// </summary>
        internal static string WeekPage_SettingData {
            get {
                return ResourceManager.GetString("WeekPage_SettingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Début.
        /// </summary>
        internal static string WeekPage_Start {
            get {
                return ResourceManager.GetString("WeekPage_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez sélectioner une date de début pour votre programmation calendaire.
        /// </summary>
        internal static string WeekPage_StartSchedule {
            get {
                return ResourceManager.GetString("WeekPage_StartSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Succès.
        /// </summary>
        internal static string WeekPage_Success {
            get {
                return ResourceManager.GetString("WeekPage_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hebdomadaire.
        /// </summary>
        internal static string WeekPage_Title {
            get {
                return ResourceManager.GetString("WeekPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider.
        /// </summary>
        internal static string WeekPage_Validate {
            get {
                return ResourceManager.GetString("WeekPage_Validate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valider.
        /// </summary>
        internal static string WeekPage_ValidateButton {
            get {
                return ResourceManager.GetString("WeekPage_ValidateButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous pouvez Gérer les luminaires du WeekEnd..
        /// </summary>
        internal static string WeekPage_WeekendTab_Title {
            get {
                return ResourceManager.GetString("WeekPage_WeekendTab_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Week-End.
        /// </summary>
        internal static string WeekPage_WeekendTab_Title2 {
            get {
                return ResourceManager.GetString("WeekPage_WeekendTab_Title2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous pouvez programmer vos semaines standards..
        /// </summary>
        internal static string WeekPage_WeekTab_Title {
            get {
                return ResourceManager.GetString("WeekPage_WeekTab_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Semaine..
        /// </summary>
        internal static string WeekPage_WeekTab_Title2 {
            get {
                return ResourceManager.GetString("WeekPage_WeekTab_Title2", resourceCulture);
            }
        }
    }
}
