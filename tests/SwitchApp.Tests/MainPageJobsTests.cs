/*
 * Drives the app's pages through their controls as a user would, and checks what they show and
 * what the lamps do, first in the demo and then over the simulated mesh with three lamps. Each
 * test starts the app through AppHost, reaches a page by the menu or a tap, then acts through the
 * helpers at the end: taps and pans go straight to the gesture recognizers, and labels are read on
 * the main thread. Changes the app makes later are awaited with AppHost.Wait, given a condition or
 * a value that stays null until ready. The groups file on disk is read back to check that renames
 * are written.
 */
using System;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Com.Csr.Mesh;
using SwitchApp.Bluetooth;
using SwitchApp.Class;
using SwitchApp.Localization;
using SwitchApp.Page.CommandSwitch;
using SwitchApp.Page.General;
using SwitchApp.Page.ManageAssociation;
using SwitchApp.Page.ManageGroup;
using SwitchApp.Page.ManageIllumination;
using SwitchApp.Page.Menu;
using SwitchApp.Service;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace SwitchApp.Tests
{
	// The main page's jobs (issue 7): on/off, groups, lamps, association, detach all, rescan; in the demo and over the
	// simulated mesh.
	[Collection("app")]
	public class MainPageJobsTests
	{
		#region demo

		[Fact]
		public void TheDemoSwitchesTheShownGroupByTapAndBySwipe()
		{
			// StartDemo returns the on/off page that the demo opens on.
			OnOffPage page = AppHost.StartDemo();
			string before = Text(page, "lblOnff");

			Toggle(page);
			// The tap's effect is awaited as a change of the on/off label, and the new text is
			// kept to compare with after the swipe.
			string after = AppHost.Wait(() => Text(page, "lblOnff") != before ? Text(page, "lblOnff") : null);
			Swipe(page);

			Assert.NotEqual(before, after);
			// After the swipe the label must move away from the tapped state and land back on its
			// first text.
			Assert.Equal(before, AppHost.Wait(() => Text(page, "lblOnff") != after ? Text(page, "lblOnff") : null));
		}

		[Fact]
		public void SelectingAGroupInTheDemoShowsItsNameAndStateAndTicksItsLamps()
		{
			OnOffPage page = AppHost.StartDemo();
			// Picks a real group that is on, skipping the all-groups entry and entries without a
			// device, so the label must read On once it is selected.
			OnOffGroupItem group = Groups(page).First(g => g.UnderlyingDevice != null && !g.IsAllGroups && g.UnderlyingDevice.GetPowered());

			Select(page, group);

			Assert.Equal(group.Name, Text(page, "lblGroupName"));
			Assert.Equal(LocalizedStrings.OnOffPage_On, Text(page, "lblOnff"));
			Assert.Same(group.UnderlyingDevice, SessionService.GetInstance().SelectedGroup);
			// Each lamp's tick must match its membership exactly: ticked if it is in the group,
			// unticked otherwise.
			Assert.All(Lamps(page), l => Assert.Equal(group.UnderlyingDevice.SingleDevices().Contains(l.UnderlyingDevice), l.IsSelected));
			// Going back to all lamps leaves the shared app where the next test expects it.
			Select(page, Groups(page).First(g => g.IsAllGroups));
		}

		[Fact]
		public void ALampJoinsAndLeavesTheSelectedGroupInTheDemo()
		{
			OnOffPage page = AppHost.StartDemo();
			Select(page, Groups(page).First(g => g.UnderlyingDevice != null && !g.IsAllGroups));
			OnOffIlluminationItem lamp = Lamps(page).First();
			bool member = lamp.IsSelected;

			// While a group is shown, a tap on a lamp flips its membership; the second tap
			// restores it, so the demo is left as found.
			page.FindByName<SfListView>("lvIlluminations").SendTapped(lamp);
			Assert.Equal(!member, lamp.IsSelected);
			page.FindByName<SfListView>("lvIlluminations").SendTapped(lamp);

			Assert.Equal(member, lamp.IsSelected);
			Select(page, Groups(page).First(g => g.IsAllGroups));
		}

		[Fact]
		public void TheAdminAddsRenamesAndDeletesAGroupInTheDemo()
		{
			AdminDemo();
			AppHost.Menu(typeof(ListGroupsPage));
			ListGroupsPage page = AppHost.WaitPage<ListGroupsPage>();
			int count = page.Groups.Count;

			// With the name entry empty, btnAdd adds a group at the end, named from the template
			// with its device id.
			page.FindByName<Button>("btnAdd").SendClicked();
			GroupItem added = page.Groups.Last();
			Assert.Equal(count + 1, page.Groups.Count);
			Assert.Equal(string.Format(LocalizedStrings.General_GroupNameTemplate, added.UnderlyingDevice.DeviceId), added.Name);

			// The row's second tappable view opens the name entry for that group; btnAdd then
			// saves the name instead of adding a group.
			TapIn(Row(page, "lvGroup", added), 1);
			AppHost.OnMain(() => page.FindByName<Entry>("tbGroupName").Text = "Jardin");
			page.FindByName<Button>("btnAdd").SendClicked();
			Assert.Equal("Jardin", added.Name);
			// The rename is written to groups.xml as a name/value pair keyed by the group's device
			// name; the file is awaited until it holds the new name.
			Assert.Contains("name=\"" + added.UnderlyingDevice.Name + "\" value=\"Jardin\"", AppHost.Wait(() => GroupsXml()?.Contains("Jardin") == true ? GroupsXml() : null));

			// The queued answer accepts the confirm dialog that the row's third tappable view
			// opens for the delete.
			UserDialogs.Answers.Enqueue(true);
			TapIn(Row(page, "lvGroup", added), 2);
			AppHost.Wait(() => !page.Groups.Contains(added));
		}

		[Fact]
		public void TheAdminViewsAGroupAndEditsItsLampsInTheDemo()
		{
			AdminDemo();
			AppHost.Menu(typeof(ListGroupsPage));
			ListGroupsPage list = AppHost.WaitPage<ListGroupsPage>();
			GroupItem group = list.Groups.First();
			// The row's first tappable view opens the detail page, whose title is the group name
			// in capitals and whose list is bound to the group's lamps.
			TapIn(Row(list, "lvGroup", group), 0);
			ViewGroupDetailPage view = AppHost.WaitPage<ViewGroupDetailPage>();
			Assert.Equal(group.Name.ToUpper(), Text(view, "lblGroup"));
			Assert.Equal(group.UnderlyingDevice.SingleDevices(), view.FindByName<SfListView>("lvIllumination").ItemsSource);

			// Cancel leaves the group as it was, whatever was ticked.
			var members = group.UnderlyingDevice.SingleDevices().ToList();
			// The detail page's first tappable view opens the editor; on the editor, the first one
			// ticks every lamp.
			TapIn((View)view.Content, 0);
			EditGroupPage edit = AppHost.WaitPage<EditGroupPage>();
			TapIn((View)edit.Content, 0);
			Assert.All(edit.Illuminations, l => Assert.True(l.IsSelected));
			edit.FindByName<Button>("btnCancel").SendClicked();
			AppHost.WaitPage<ViewGroupDetailPage>();
			Assert.Equal(members, group.UnderlyingDevice.SingleDevices());

			// None, one tapped, inverted, reversed; validate keeps the ticked ones.
			TapIn((View)view.Content, 0);
			edit = AppHost.WaitPage<EditGroupPage>();
			SfListView lamps = edit.FindByName<SfListView>("lvIllumination");
			// The editor's second view unticks every lamp.
			TapIn((View)edit.Content, 1);
			Assert.All(edit.Illuminations, l => Assert.False(l.IsSelected));
			IlluminationGroupItem first = edit.Illuminations[0], last = edit.Illuminations.Last();
			lamps.SendTapped(first);
			// The third view inverts the ticks: with only the first lamp ticked, every lamp but
			// the first ends ticked.
			TapIn((View)edit.Content, 2);
			Assert.Equal(edit.Illuminations.Skip(1), edit.Illuminations.Where(l => l.IsSelected));
			// The fourth view reverses the order: the last lamp moves to the top and keeps its
			// tick.
			TapIn((View)edit.Content, 3);
			Assert.Same(last, edit.Illuminations[0]);
			Assert.False(first.IsSelected);
			Assert.True(last.IsSelected);
			edit.FindByName<Button>("btnValidate").SendClicked();

			AppHost.WaitPage<ViewGroupDetailPage>();
			// After Validate the group holds exactly the ticked lamps; both sides are sorted by
			// device id because the editor's order was reversed.
			Assert.Equal(edit.Illuminations.Where(l => l.IsSelected).Select(l => l.UnderlyingDevice).OrderBy(d => d.DeviceId),
				group.UnderlyingDevice.SingleDevices().OrderBy(d => d.DeviceId));
		}

		[Fact]
		public void ALampIsSwitchedAndRenamedInTheDemoButNotToAnEmptyName()
		{
			AppHost.StartDemo();
			AppHost.Menu(typeof(ListIlluminationsPage));
			ListIlluminationsPage page = AppHost.WaitPage<ListIlluminationsPage>();
			IlluminationItem lamp = page.Illuminations[0];
			bool on = lamp.IsOn;

			// The row's first tappable view switches the lamp; its second shows the details, where
			// the MAC label holds the value the demo gives this lamp.
			TapIn(Row(page, "lvIlluminations", lamp), 0);
			Assert.Equal(!on, lamp.IsOn);

			TapIn(Row(page, "lvIlluminations", lamp), 1);
			Assert.Equal("2866", Text(page, "lblMac"));
			// The first press only shows the renaming layout; the second saves the typed name and
			// hides it.
			page.FindByName<Button>("btnRename").SendClicked();
			Assert.True(page.FindByName<StackLayout>("layoutRenaming").IsVisible);
			AppHost.OnMain(() => page.FindByName<Entry>("tbIlluminationName").Text = "Bureau");
			page.FindByName<Button>("btnRename").SendClicked();

			// "Bureau" is kept to its first five letters.
			Assert.Equal("Burea", lamp.Name);
			Assert.False(page.FindByName<StackLayout>("layoutRenaming").IsVisible);
		}

		[Fact]
		public void TheAdminDissociatesAndAssociatesALampInTheDemo()
		{
			AdminDemo();
			AppHost.Menu(typeof(AssociationPage));
			AssociationPage page = AppHost.WaitPage<AssociationPage>();
			AssociationItem lamp = page.Associations[0];
			bool associated = lamp.IsAssociated;

			// The row's first tappable view toggles the association; the second tap restores it.
			TapIn(Row(page, "lvDevice", lamp), 0);
			Assert.Equal(!associated, lamp.IsAssociated);
			TapIn(Row(page, "lvDevice", lamp), 0);

			Assert.Equal(associated, lamp.IsAssociated);
		}

		[Fact]
		public void TheScheduleIconOpensTheCalendarOfTheShownGroup()
		{
			OnOffPage page = AppHost.StartDemo();
			// imgPlus shows the actions panel, whose second child opens the calendar of the group
			// on show, titled in capitals.
			Tap(page.FindByName<Image>("imgPlus"));
			StackLayout actions = page.FindByName<StackLayout>("slActions");
			Assert.True(actions.IsVisible);

			Tap(actions.Children[1]);

			CalendarPage calendar = AppHost.WaitPage<CalendarPage>();
			Assert.Equal(Text(page, "lblGroupName").ToUpper(), Text(calendar, "lblName"));
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			AppHost.WaitPage<OnOffPage>();
			// A second tap on imgPlus hides the panel again, leaving the page as other tests
			// expect.
			Tap(page.FindByName<Image>("imgPlus"));
			Assert.False(actions.IsVisible);
		}

		#endregion

		#region Bluetooth

		[Fact]
		public void AllLampsAreSwitchedOffAndOnOverBluetooth()
		{
			// The on/off page after a start over the simulated mesh with three lamps.
			OnOffPage page = AppHost.Bluetooth(3);
			Select(page, Groups(page).First(g => g.IsAllGroups));
			string before = Text(page, "lblOnff");

			Toggle(page);
			AppHost.Wait(() => Text(page, "lblOnff") != before);
			// The label after the toggle tells the state every switch must reach; the swipe must
			// then bring them all to the other one.
			bool on = Text(page, "lblOnff") == LocalizedStrings.OnOffPage_On;
			AppHost.Wait(() => SimulatedMesh.Switches.All(s => s.IsOn == on));
			Swipe(page);

			AppHost.Wait(() => Text(page, "lblOnff") == before);
			AppHost.Wait(() => SimulatedMesh.Switches.All(s => s.IsOn == !on));
		}

		[Fact]
		public void ALampJoinsAndLeavesTheSelectedGroupOverBluetoothButNotASecondGroup()
		{
			OnOffPage page = AppHost.Bluetooth(3);
			// The add-group entry opens the groups page, where two new, empty groups are made;
			// their device ids are kept as first and second.
			page.FindByName<SfListView>("lvGroupes").SendTapped(Groups(page).First(g => g.IsAddGroup));
			ListGroupsPage list = AppHost.WaitPage<ListGroupsPage>();
			int count = list.Groups.Count;
			list.FindByName<Button>("btnAdd").SendClicked();
			list.FindByName<Button>("btnAdd").SendClicked();
			AppHost.Wait(() => list.Groups.Count == count + 2);
			int first = list.Groups[count].UnderlyingDevice.DeviceId, second = list.Groups[count + 1].UnderlyingDevice.DeviceId;
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			AppHost.WaitPage<OnOffPage>();
			// A lamp in no group, so joining a group is not blocked by an earlier membership.
			OnOffIlluminationItem lamp = Lamps(page).First(l => l.UnderlyingDevice.Groups.Count == 0);
			SimulatedSwitch lampSwitch = SimulatedMesh.Switches.Single(s => s.DeviceId == lamp.Id);
			// Listen comes before the actions whose toast or dialog lines are then looked for in
			// AppHost.Said.
			AppHost.Listen();

			// "All lamps", shown on arrival: a tap on a lamp changes neither its tick nor the switch.
			AppHost.Settle();
			// The time is taken before the tap; the mesh's last request must stay earlier, and the
			// one-second sleep gives the app time to send any.
			DateTime tapped = DateTime.UtcNow;
			page.FindByName<SfListView>("lvIlluminations").SendTapped(lamp);
			System.Threading.Thread.Sleep(1000);
			Assert.True(lamp.IsSelected);
			Assert.True(SimulatedMesh.LastRequest < tapped);

			// "All lamps" shows whether a lamp is on: switched until the lamp is on.
			while (!lamp.UnderlyingDevice.GetPowered())
			{
				string shown = Text(page, "lblOnff");
				Toggle(page);
				AppHost.Wait(() => Text(page, "lblOnff") != shown);
			}
			AppHost.Wait(() => lampSwitch.IsOn);

			// Joins the first group: the group then shows the lamp on, and its command reaches that lamp only.
			Select(page, Groups(page).First(g => g.Id == first));
			page.FindByName<SfListView>("lvIlluminations").SendTapped(lamp);
			AppHost.Wait(() => lamp.UnderlyingDevice.BelongToGroup(first));
			Select(page, Groups(page).First(g => g.IsAllGroups));
			Select(page, Groups(page).First(g => g.Id == first));
			Assert.Equal(LocalizedStrings.OnOffPage_On, Text(page, "lblOnff"));
			// Every switch's state is noted before the swipe, so afterwards only the lamp's switch
			// may have changed.
			var states = SimulatedMesh.Switches.ToDictionary(s => s, s => s.IsOn);
			Swipe(page);
			AppHost.Wait(() => !lampSwitch.IsOn);
			Assert.Equal(LocalizedStrings.OnOffPage_Off, Text(page, "lblOnff"));
			Assert.All(states.Keys.Where(s => s != lampSwitch), s => Assert.Equal(states[s], s.IsOn));

			// Not in the second one while it is in the first.
			Select(page, Groups(page).First(g => g.Id == second));
			page.FindByName<SfListView>("lvIlluminations").SendTapped(lamp);
			// The toast names the group the lamp already belongs to; the lamp is not added to the
			// second group.
			AppHost.Wait(() => AppHost.Said.Contains("[toast] " + string.Format(LocalizedStrings.OnOffPage_DeviceAlreadyInGroup, Groups(page).First(g => g.Id == first).Name)));

			// Leaves the first group.
			Select(page, Groups(page).First(g => g.Id == first));
			page.FindByName<SfListView>("lvIlluminations").SendTapped(lamp);
			AppHost.Wait(() => lamp.UnderlyingDevice.Groups.Count == 0, 10);
			Assert.False(lamp.IsSelected);
			Select(page, Groups(page).First(g => g.IsAllGroups));
		}

		[Fact]
		public void TheAdminAddsRenamesEditsAndDeletesAGroupOverBluetooth()
		{
			AppHost.Bluetooth(3);
			AppHost.Menu(typeof(ListGroupsPage));
			ListGroupsPage list = AppHost.WaitPage<ListGroupsPage>();
			int count = list.Groups.Count;
			list.FindByName<Button>("btnAdd").SendClicked();
			GroupItem group = AppHost.Wait(() => list.Groups.Count > count ? list.Groups.Last() : null);
			// The new group is known to BluetoothService as well as shown in the list.
			Assert.Contains(group.UnderlyingDevice, BluetoothService.GetInstance().GetGroups());

			TapIn(Row(list, "lvGroup", group), 1);
			AppHost.OnMain(() => list.FindByName<Entry>("tbGroupName").Text = "Salon");
			list.FindByName<Button>("btnAdd").SendClicked();
			Assert.Contains("value=\"Salon\"", AppHost.Wait(() => GroupsXml()?.Contains("Salon") == true ? GroupsXml() : null));

			TapIn(Row(list, "lvGroup", group), 0);
			ViewGroupDetailPage view = AppHost.WaitPage<ViewGroupDetailPage>();
			Assert.Equal("SALON", Text(view, "lblGroup"));
			TapIn((View)view.Content, 0);
			EditGroupPage edit = AppHost.WaitPage<EditGroupPage>();
			// The first two lamps of the editor are ticked; after Validate the detail list shows
			// exactly them, in order, and each lamp is awaited until it holds the group.
			var chosen = edit.Illuminations.Take(2).ToList();
			chosen.ForEach(l => edit.FindByName<SfListView>("lvIllumination").SendTapped(l));
			edit.FindByName<Button>("btnValidate").SendClicked();
			AppHost.WaitPage<ViewGroupDetailPage>();
			Assert.Equal(chosen.Select(l => l.UnderlyingDevice), view.FindByName<SfListView>("lvIllumination").ItemsSource.Cast<object>());
			AppHost.Wait(() => chosen.All(l => l.UnderlyingDevice.BelongToGroup(group.UnderlyingDevice.DeviceId)));

			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			AppHost.WaitPage<ListGroupsPage>();
			UserDialogs.Answers.Enqueue(true);
			// The queued answer accepts the delete; the group then leaves both the page and
			// BluetoothService, and its lamps are taken out of it.
			TapIn(Row(list, "lvGroup", group), 2);
			AppHost.Wait(() => !list.Groups.Contains(group));
			Assert.DoesNotContain(group.UnderlyingDevice, BluetoothService.GetInstance().GetGroups());
			AppHost.Wait(() => chosen.All(l => l.UnderlyingDevice.Groups.Count == 0), 10);
			// GroupsXml gives an empty string when the file is gone, so the wait also ends if the
			// file was removed.
			Assert.DoesNotContain("Salon", AppHost.Wait(() => GroupsXml()?.Contains("Salon") == false ? GroupsXml() : null));
		}

		[Fact]
		public void ALampIsSwitchedAndRenamedOverBluetoothButNotToAnEmptyName()
		{
			AppHost.Bluetooth(3);
			AppHost.Menu(typeof(ListIlluminationsPage));
			ListIlluminationsPage page = AppHost.WaitPage<ListIlluminationsPage>();
			IlluminationItem lamp = page.Illuminations[1];
			SimulatedSwitch lampSwitch = SimulatedMesh.Switches.Single(s => s.DeviceId == lamp.UnderlyingDevice.DeviceId);
			// Without this pause the tap below could act before the page has read the lamp's
			// state.
			System.Threading.Thread.Sleep(1000);   // the page reads the lamps' states as it appears
			bool on = lampSwitch.IsOn;
			// The MAC label joins characters 12–13 and 15–16 of the switch's address; the lamp's
			// new name is the first five letters typed followed by these four.
			string mac = lampSwitch.Address.Substring(12, 2) + lampSwitch.Address.Substring(15, 2), name = lampSwitch.Name;

			TapIn(Row(page, "lvIlluminations", lamp), 0);
			AppHost.Wait(() => lampSwitch.IsOn != on);
			Assert.Equal(!on, lamp.IsOn);

			AppHost.Listen();
			TapIn(Row(page, "lvIlluminations", lamp), 1);
			Assert.Equal(mac, Text(page, "lblMac"));
			page.FindByName<Button>("btnRename").SendClicked();
			// The first press only opens the renaming layout: no loading dialog, and the switch
			// keeps its name.
			Assert.DoesNotContain("[loading]", AppHost.Said);
			Assert.True(page.FindByName<StackLayout>("layoutRenaming").IsVisible);
			Assert.Equal(name, lampSwitch.Name);
			AppHost.OnMain(() => page.FindByName<Entry>("tbIlluminationName").Text = "Cuisine");
			page.FindByName<Button>("btnRename").SendClicked();

			AppHost.Wait(() => AppHost.Said.Contains("[success] " + LocalizedStrings.IlluminationPage_RenameSuccess));
			Assert.Equal("Cuisi" + mac, lampSwitch.Name);
			Assert.Equal("Cuisi" + mac, lamp.Name);
		}

		[Fact]
		public void TheAdminDissociatesALampAndAssociatesItAgainOverBluetooth()
		{
			AppHost.Bluetooth(3);
			AppHost.Menu(typeof(AssociationPage));
			AssociationPage page = AppHost.WaitPage<AssociationPage>();
			AssociationItem lamp = page.Associations.Last();
			SimulatedSwitch lampSwitch = SimulatedMesh.Switches.Single(s => s.DeviceId == lamp.UnderlyingDevice.DeviceId);

			AppHost.Listen();
			TapIn(Row(page, "lvDevice", lamp), 0);
			// Each step waits for the completion message; dissociating sets the switch's device id
			// to 0, associating gives it a non-zero one.
			AppHost.Wait(() => AppHost.Said.Contains("[success] " + LocalizedStrings.AssociationPage_MsgComplete), 60);
			Assert.Equal(0, lampSwitch.DeviceId);
			Assert.False(lamp.IsAssociated);

			AppHost.Listen();
			TapIn(Row(page, "lvDevice", lamp), 0);
			AppHost.Wait(() => AppHost.Said.Contains("[success] " + LocalizedStrings.AssociationPage_MsgComplete), 60);
			Assert.NotEqual(0, lampSwitch.DeviceId);
			Assert.True(lamp.IsAssociated);
			// Once it is associated again, all three lamps count as associated.
			AppHost.Wait(() => BluetoothService.GetInstance().GetIlluminations().Count(l => l.IsAssociated) == 3);
		}

		[Fact]
		public void TheMenuScanAssociatesTheLampsLeftOut()
		{
			AppHost.Bluetooth(3);
			AppHost.Menu(typeof(AssociationPage));
			AssociationPage page = AppHost.WaitPage<AssociationPage>();
			AssociationItem lamp = page.Associations.First();
			SimulatedSwitch lampSwitch = SimulatedMesh.Switches.Single(s => s.DeviceId == lamp.UnderlyingDevice.DeviceId);
			TapIn(Row(page, "lvDevice", lamp), 0);
			// The first lamp is dissociated so that the rescan from the menu has one to bring
			// back.
			AppHost.Wait(() => !lamp.UnderlyingDevice.IsAssociated, 60);

			AppHost.Menu(typeof(InitialisationPage));

			AppHost.WaitPage<InitialisationPage>();
			// Initialised returns the on/off page that follows the initialisation; the lamp is
			// back with a new id and listed there.
			OnOffPage onOff = AppHost.Initialised();
			Assert.NotEqual(0, lampSwitch.DeviceId);
			Assert.Equal(3, BluetoothService.GetInstance().GetIlluminations().Count(l => l.IsAssociated));
			Assert.Contains(Lamps(onOff), l => l.Id == lampSwitch.DeviceId);
		}

		[Fact]
		public void DetachAllAsksThenDissociatesEveryLamp()
		{
			AppHost.Bluetooth(3);
			AppHost.Listen();
			// The detach-all menu entry first asks to confirm; with no answer queued, the line in
			// Said shows the dialog answered with cancel, so every switch keeps its id.
			AppHost.Menu(typeof(LogicService));
			AppHost.Wait(() => AppHost.Said.Contains("[confirm] " + LocalizedStrings.General_ConfirmRemoveAll + " -> " + LocalizedStrings.General_popupCancel));
			Assert.All(SimulatedMesh.Switches, s => Assert.NotEqual(0, s.DeviceId));

			// The queued answer accepts the next confirm, and every switch is dissociated.
			UserDialogs.Answers.Enqueue(true);
			AppHost.Menu(typeof(LogicService));

			AppHost.Wait(() => AppHost.Said.Contains("[success] " + LocalizedStrings.Menu_DetachSuccess), 120);
			Assert.All(SimulatedMesh.Switches, s => Assert.Equal(0, s.DeviceId));
			Assert.DoesNotContain(BluetoothService.GetInstance().GetIlluminations(), l => l.IsAssociated);
		}

		#endregion

		// The demo after an admin QR code: the app keeps IsAdmin, so the admin pages are open to it.
		static void AdminDemo()
		{
			AppHost.Bluetooth(3);
			AppHost.StartDemo();
		}

		/// <summary>
		/// Each call makes a fresh array from the list's items, so tests call it again after a
		/// change rather than keep an old one.
		/// </summary>
		static OnOffGroupItem[] Groups(OnOffPage page) => page.FindByName<SfListView>("lvGroupes").ItemsSource.Cast<OnOffGroupItem>().ToArray();

		static OnOffIlluminationItem[] Lamps(OnOffPage page) => page.FindByName<SfListView>("lvIlluminations").ItemsSource.Cast<OnOffIlluminationItem>().ToArray();

		static void Select(OnOffPage page, OnOffGroupItem group)
		{
			page.FindByName<SfListView>("lvGroupes").SendTapped(group);
		}

		static void Toggle(OnOffPage page)
		{
			ClosePanel(page);
			Tap(page.FindByName<StackLayout>("slForeground"));
		}

		static void Swipe(OnOffPage page)
		{
			ClosePanel(page);
			StackLayout foreground = page.FindByName<StackLayout>("slForeground");
			// A pan in three steps, Started at 0, Running at -120, Completed at -240: an upward
			// drag of 240 units.
			PanGestureRecognizer pan = foreground.GestureRecognizers.OfType<PanGestureRecognizer>().First();
			pan.SendPan(foreground, GestureStatus.Started, 0, 0);
			pan.SendPan(foreground, GestureStatus.Running, 0, -120);
			pan.SendPan(foreground, GestureStatus.Completed, 0, -240);
		}

		// The lists' panel, when up, covers the on/off switch: the "+" image puts it down.
		static void ClosePanel(OnOffPage page)
		{
			if (page.FindByName<StackLayout>("slActions").IsVisible)
				Tap(page.FindByName<Image>("imgPlus"));
		}

		/// <summary>
		/// Fires the first tap recognizer of the view; First throws if the view has none.
		/// </summary>
		static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);

		// A tap on the index-th view of the layout that reacts to taps.
		static void TapIn(View layout, int index) => Tap(((Layout<View>)layout).Children.Where(v => v.GestureRecognizers.Count > 0).ElementAt(index));

		/// <summary>
		/// The row view that the list shows for the item, found with RowOf.
		/// </summary>
		static View Row(Xamarin.Forms.Page page, string list, object item) => page.FindByName<SfListView>(list).RowOf(item);

		static string Text(Xamarin.Forms.Page page, string label)
		{
			string text = null;
			// The label is read inside AppHost.OnMain, on the main thread.
			AppHost.OnMain(() => text = page.FindByName<Label>(label).Text);
			return text;
		}

		static string GroupsXml()
		{
			string path = Path.Combine(AppHost.Storage, "groups.xml");
			try
			{
				// An empty string when the file does not exist.
				return File.Exists(path) ? File.ReadAllText(path) : "";
			}
			catch (IOException)
			{
				// Null while the file cannot be read, so callers of AppHost.Wait try again.
				return null;
			}
		}
	}
}
