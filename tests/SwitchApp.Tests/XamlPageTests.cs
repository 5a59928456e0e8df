/*
 * Builds pages and popups from the project's XAML through AppHost.OnMain, then checks their French
 * texts, the confirmation popup's buttons and answer, and a time picker bound to its view model.
 * It shares the "app" xUnit collection, so it never runs in parallel with the start-up tests on
 * the same app.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SwitchApp.Class;
using SwitchApp.Control;
using SwitchApp.Devices;
using SwitchApp.Page.CommandSwitch;
using SwitchApp.Page.General;
using SwitchApp.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace SwitchApp.Tests
{
	// Pages built from the project's XAML, on the app's main thread.
	[Collection("app")]
	public class XamlPageTests
	{
		[Fact]
		public void ThePeriodPageShowsFrenchTextsAndItsResetAsksForAConfirmation()
		{
			PeriodPage page = null;
			// The page's title comes from the group passed in.
			AppHost.OnMain(() => page = new PeriodPage(new GroupDevice(1, "Groupe n°1")));
			Assert.Equal("Groupe n°1", page.Title);
			Assert.NotNull(page.FindByName<DatePicker>("StartDatePicker1"));
			// The French texts of {i18n:Translate}; the app's Styler writes buttons in capitals.
			Assert.Equal("RÉINITIALISER", page.FindByName<Button>("btnReset").Text);
			Assert.Equal("VALIDER", page.FindByName<Button>("btnValidate").Text);

			page.FindByName<Button>("btnReset").SendClicked();
			// The reset button doesn't reset at once; it opens a ConfirmPopup.
			ConfirmPopup popup = AppHost.WaitPage<ConfirmPopup>();
			Assert.Equal("Reinitialiser la période ?", popup.FindByName<Label>("lblTitle").Text);
			Assert.Equal("ANNULER", popup.FindByName<Button>("btnCancel").Text);

			// Cancelled: the popup closes and nothing is reset.
			popup.FindByName<Button>("btnCancel").SendClicked();
			// Wait's result is asserted, so a popup still open after the wait fails the test.
			Assert.True(AppHost.Wait(() => PopupNavigation.PopupStack.Count == 0));
		}

		[Fact]
		public void AConfirmationAnswersTrueWhenOkIsPressed()
		{
			Task<bool> answer = null;
			// Show returns a task that completes only when a button is pressed.
			AppHost.OnMain(() => answer = ConfirmPopup.Show("Supprimer tout ?", "Valider", "Annuler"));
			ConfirmPopup popup = AppHost.WaitPage<ConfirmPopup>();
			Assert.Equal("Supprimer tout ?", popup.FindByName<Label>("lblTitle").Text);
			// The "Valider" passed in is shown in capitals.
			Assert.Equal("VALIDER", popup.FindByName<Button>("btnOk").Text);

			popup.FindByName<Button>("btnOk").SendClicked();
			// The task is completed before Result is read, so reading it can't block the test
			// thread.
			Assert.True(AppHost.Wait(() => answer.IsCompleted));
			Assert.True(answer.Result);
			Assert.True(AppHost.Wait(() => PopupNavigation.PopupStack.Count == 0));
		}

		[Fact]
		public void TheDailyPickersFollowTheirViewModel()
		{
			DailyCalendarPage page = null;
			// The DailyCalendarPage's binding context is a DateTimeViewModel, cast below.
			AppHost.OnMain(() => page = new DailyCalendarPage(new GroupDevice(10, "Tous"), new ScheduleInfo()));
			var model = (DateTimeViewModel)page.BindingContext;
			CustomTimePicker start = page.FindByName<CustomTimePicker>("pcSt01");
			Assert.Equal("EFFACER TOUT", page.FindByName<Button>("btnClear").Text);
			// With an empty ScheduleInfo, the start picker shows "00" and "00".
			Assert.Equal(new object[] { "00", "00" }, (IEnumerable<object>)start.SelectedItem);

			// Index 1 with "08" and "30" sets the picker named pcSt01, as the next assertion
			// shows.
			AppHost.OnMain(() => model.SetTimePicker("08", "30", 1));
			Assert.Equal(new object[] { "08", "30" }, (IEnumerable<object>)start.SelectedItem);
		}
	}
}
