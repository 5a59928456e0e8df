/*
 * Lists the session's groups and lets the user open, rename, delete or create them. User-chosen
 * display names are kept in groups.xml in local storage. The constructor builds a GroupItem per
 * session group, tracking the highest DeviceId in maxId, then reads groups.xml and applies saved
 * names by each group's device Name. A single entry field and button serve both adding and
 * renaming, switched by CurrentState. Renames and non-demo deletions rewrite groups.xml through
 * SaveGroupNames. Outside demo sessions, groups discovered over Bluetooth while the page is
 * visible are appended to Groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Acr.UserDialogs;

using SwitchApp.Tools.Style;
using SwitchApp.Service;
using SwitchApp.Class;
using SwitchApp.Devices;

using PCLStorage;

using SwitchApp.Bluetooth.Events;
using SwitchApp.Localization;

namespace SwitchApp.Page.ManageGroup
{
	public partial class ListGroupsPage : ContentPage
	{
        /// <summary>
        /// Group whose name is being edited. btnRenameTapped sets it and btnAdd_Clicked reads it
        /// while in RenameState.
        /// </summary>
        private GroupItem currentGroupItem;

        /// <summary>
        /// Decides whether btnAdd creates a new group or applies the text in tbGroupName as a
        /// rename.
        /// </summary>
        public enum State
        { 
            AddState,
            RenameState
        }

        private State currentState;
        /// <summary>
        /// Setting the state also relabels the header and the button, so assign this property
        /// rather than the field.
        /// </summary>
        public State CurrentState
        {
            get
            {
                return this.currentState;
            }
            set
            {
                this.currentState = value;
                
                if (this.currentState == State.AddState)
                {
                    this.lblAddGroup.Text = LocalizedStrings.GroupPage_AddGroup;
                    this.btnAdd.Text = LocalizedStrings.GroupPage_AddButton;
                }
                else if (this.currentState == State.RenameState)
                {
                    this.lblAddGroup.Text = LocalizedStrings.GroupPage_RenameGroup;
                    this.btnAdd.Text = LocalizedStrings.GroupPage_RenameButton;
                }
                
            }
        }

		public ObservableCollection<GroupItem> Groups = new ObservableCollection<GroupItem>();

        /// <summary>
        /// Highest group DeviceId seen so far; demo groups take the next value. For example, groups
        /// 1, 4 and 2 give maxId 4, so the next demo group gets id 5 and a name formatted with 5.
        /// </summary>
        int maxId = 0;

        /// <summary>
        /// Maps a group's device Name to its display name. It is loaded from groups.xml and rebuilt
        /// from Groups on every save.
        /// </summary>
        Dictionary<string, string> _groupName = new Dictionary<string, string>();

        public ListGroupsPage()
        {
            this.InitializeComponent();
			this.lvGroup.ItemsSource = Groups;

            Styler.GetInstance().MakeupButton(this.btnAdd, Styler.ButtonStyle.Blue);

            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);
            // Groups must be filled before the saved names are applied below, because that loop
            // only renames items already present.
            this.initGroupItems();

            IFolder rootFolder = FileSystem.Current.LocalStorage;
            // A constructor cannot await, so the asynchronous storage calls are waited on
            // synchronously with Result.
            var existence = rootFolder.CheckExistsAsync("groups.xml").Result;
            string xmlList = "";
            if(existence == ExistenceCheckResult.FileExists)
            {
            IFile f = rootFolder.GetFileAsync("groups.xml").Result;
            xmlList = FileExtensions.ReadAllTextAsync(f).Result;

                //test xml malformé
                XElement fileXml = null;
                try
                {
                    // Content that cannot be parsed is deleted and replaced by an empty root, so
                    // no saved names apply and the next save writes a fresh file.
                    fileXml = XElement.Parse(xmlList);
                }
                catch (Exception)
                {
                    f.DeleteAsync();
                    fileXml = new XElement("xmlItems");
                }

                // Each xmlItem's name and value attributes become one dictionary entry.
                // SaveGroupNames writes from a dictionary, so its own files hold unique names; a
                // repeated name would make ToDictionary throw.
                _groupName = fileXml
                    .Descendants("xmlItem")
                    .ToDictionary(x => (string)x.Attribute("name"), x => (string)x.Attribute("value"));

                foreach (GroupItem groupItem in Groups)
                {
                    // Saved names are matched by the underlying device's Name, not by DeviceId.
                    if (_groupName.ContainsKey(groupItem.UnderlyingDevice.Name)) groupItem.Name = _groupName[groupItem.UnderlyingDevice.Name];
                }
            }
        }

        private void initGroupItems()
        {
            var groups = SessionService.GetInstance().GetGroups();

			foreach (GroupDevice group in groups)
            {
                this.Groups.Add(new GroupItem(group));
                if (group.DeviceId > this.maxId)
                {
                    this.maxId = group.DeviceId;
                }
            }

            this.CurrentState = State.AddState;
        }

		void btnPlusTapped(object sender, EventArgs e)
		{
			// The tapped image's first gesture recognizer carries its GroupItem as
			// CommandParameter. The detail page receives the device and the current display name.
			GroupItem group = (GroupItem)((sender as Image).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter;

			NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.ViewGroupDetail, group.UnderlyingDevice, group.Name);
		}

        void btnRenameTapped(object sender, EventArgs e)
		{
			// A null parameter returns without changing anything. Otherwise the entry shows the
			// current name, takes focus, and the button switches to rename.
			GroupItem group = (GroupItem)((sender as Image).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter;
            if (group != null)
            {
                this.tbGroupName.IsVisible = true;
                this.currentGroupItem = group;
                this.tbGroupName.Text = this.currentGroupItem.Name;
            }
            else return;

            this.tbGroupName.Focus();
            CurrentState = State.RenameState;
        }

        void btnDeleteTapped(object sender, EventArgs e)
        {
            TapGestureRecognizer tap = (sender as Image).GestureRecognizers[0] as TapGestureRecognizer;
			GroupItem groupItem = (GroupItem)tap.CommandParameter;

            // Removal runs later, in OnAction, after the user answers. Demo deletions only remove
            // the item locally and leave groups.xml as it is. Real deletions first ask the
            // Bluetooth service and stop on failure, then remove the item and rewrite the saved
            // names.
            UserDialogs.Instance.Confirm(new ConfirmConfig()
            {
                OkText = LocalizedStrings.General_popupOk,
                CancelText = LocalizedStrings.General_popupCancel,
                Message = string.Format(LocalizedStrings.GroupPage_MsgConfirm, groupItem.Name),
                OnAction = (result) =>
                {
                    if (result)
                    {
                        if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
                        {
							if (this.Groups.Contains(groupItem))
							{
                            	this.Groups.Remove(groupItem);
							}

                        }
                        else
                        {
                            if (!Bluetooth.BluetoothService.GetInstance().RemoveGroup(groupItem.UnderlyingDevice))
                            {
                                UserDialogs.Instance.ShowError(LocalizedStrings.GroupPage_DeleteError, 2000);
                                return;
                            }
							
							if (this.Groups.Contains(groupItem))
							{
                            	this.Groups.Remove(groupItem);	
							}
							
							UserDialogs.Instance.ShowSuccess(LocalizedStrings.GroupPage_RemoveSuccess, 2000);
                            // The rewrite rebuilds the file from the remaining groups, dropping
                            // the deleted group's name.
                            SaveGroupNames();
                        }
                    }
                }
            });
		}

        async void btnAdd_Clicked(object sender, EventArgs e)
        {
            // In rename mode the button commits the entry text, hides the entry, returns to add
            // mode and saves; no group is created.
            if (CurrentState == State.RenameState)
            {
                this.currentGroupItem.Name = this.tbGroupName.Text;
                this.tbGroupName.IsVisible = false;
                CurrentState = State.AddState;
                await SaveGroupNames();
                return;
            }
            bool isDemo = SessionService.GetInstance().Type == SessionService.SessionType.Demo;
            // maxId is incremented before formatting, so a demo group's id and default name use
            // the same number. Outside demo the returned group is not added here; such items enter
            // Groups through ListGroupsPage_GroupDeviceDiscovered.
            GroupDevice group = isDemo ? new GroupDevice(++this.maxId, string.Format(LocalizedStrings.General_GroupNameTemplate, this.maxId))
                                       : Bluetooth.BluetoothService.GetInstance().CreateGroupDevice();
            if (group == null)
                UserDialogs.Instance.ShowError(LocalizedStrings.GroupPage_CreateError, 2000);
            else if (isDemo)
                this.Groups.Add(new GroupItem(group));
        }

        protected override void OnAppearing()
        {
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                SwitchApp.Bluetooth.BluetoothService.GetInstance().GroupDeviceDiscovered += ListGroupsPage_GroupDeviceDiscovered;
            }
            
            base.OnAppearing();
            NavigationService.GetInstance().SetMenuBackGroundColor(SwitchColor.BackgroundBlack);
        }

		void ListGroupsPage_GroupDeviceDiscovered(object sender, GroupDeviceDiscoveredEventArgs e)
		{
			// maxId is updated the same way as in initGroupItems.
			this.Groups.Add(new GroupItem(e.Group));
			if (e.Group.DeviceId > this.maxId)
			{
				this.maxId = e.Group.DeviceId;
			}
		}

        protected override void OnDisappearing()
        {
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                SwitchApp.Bluetooth.BluetoothService.GetInstance().GroupDeviceDiscovered -= ListGroupsPage_GroupDeviceDiscovered;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Replaces groups.xml entirely. The dictionary is rebuilt from the current Groups,
        /// skipping empty names, and written as xmlItems/xmlItem elements with name and value
        /// attributes, the format the constructor reads back.
        /// </summary>
        public async Task SaveGroupNames()
        {
            IFile file = await FileSystem.Current.LocalStorage.CreateFileAsync("groups.xml", CreationCollisionOption.ReplaceExisting);
            XmlSerializer ser = new XmlSerializer(typeof(xmlItem[]), new XmlRootAttribute() { ElementName = "items" });

            _groupName.Clear();
            foreach (GroupItem g in Groups)
            {
                if(g.Name!=string.Empty)_groupName.Add(g.UnderlyingDevice.Name, g.Name);
            }
            
            XElement xName = new XElement("xmlItems", _groupName.Select(x => new XElement("xmlItem", new XAttribute("name", x.Key), new XAttribute("value", x.Value))));
            await file.WriteAllTextAsync(xName.ToString());
        }

        async void ts()
        {
            await SaveGroupNames();
        }

        /// <summary>
        /// Name/value pair mapped to XML attributes; it is the element type of the XmlSerializer
        /// created in SaveGroupNames.
        /// </summary>
        public class xmlItem
        {
            [XmlAttribute]
            public string name;
            [XmlAttribute]
            public string value;
        }      
	}
}
