/*
 * Drives the app's schedule pages end to end, either in a demo session or against the simulated
 * mesh, then checks the bytes each simulated switch holds. Helpers open a group from the main
 * page, go through the period page to the mode page, pick a mode, then set pickers, sliders or
 * dialogs and press validate. Waits are driven by the console lines the app writes: a mark taken
 * from said.Count before an action makes each wait count only the lines written after it. Groups
 * makes sure two groups of lamps exist and clears the schedules of the groups asked for before a
 * test writes its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Acr.UserDialogs;
using Com.Csr.Mesh;
using SwitchApp.Bluetooth;
using SwitchApp.Class;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Page.CommandSwitch;
using SwitchApp.Page.General;
using SwitchApp.Service;
using Syncfusion.ListView.XForms;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfPicker.XForms;
using Syncfusion.SfRangeSlider.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using XFShapeView;
using Xunit;

namespace SwitchApp.Tests
{
	// The schedule jobs: operating period, schedule mode, daily, week/weekend, special days, the combined calendar.
	[Collection("app")]
	public class ScheduleJobsTests
	{
		/// <summary>
		/// Static, so every test shares one line counter; a mark is an absolute position in
		/// AppHost.Lines, not a position within one test.
		/// </summary>
		static readonly Said said = new Said();

		[Fact]
		public void DemoPeriodIsValidatedAndTheMainPageComesBack()
		{
			OnOffPage onOff = AppHost.StartDemo();
			PeriodPage period = OpenPeriod(onOff, DemoGroup);
			// In a demo session validating the period goes back to the very same main page
			// instance, not to the mode page.
			SetPeriod(period, new DateTime(2030, 3, 1), new DateTime(2030, 10, 31));

			Assert.Same(onOff, AppHost.WaitPage<OnOffPage>());
		}

		[Fact]
		public void DemoModeChoiceNeedsAChoiceThenTheDailyPageValidates()
		{
			LightingPage lighting = OpenLighting(AppHost.StartDemo(), DemoGroup);
			// With no mode chosen, validating leaves the mode page shown.
			Click(lighting, "btnValidate");
			Assert.Same(lighting, AppHost.Shown);

			DailyCalendarPage daily = Choose<DailyCalendarPage>(lighting, 0);
			Slide(daily, "rangeSlider1", -2, 1);
			Click(daily, "btnValidate");

			Assert.Same(lighting, AppHost.WaitPage<LightingPage>());
		}

		[Fact]
		public void DemoWeekPageGoesOnToTheWeekendTabThenValidates()
		{
			LightingPage lighting = OpenLighting(AppHost.StartDemo(), DemoGroup);
			WeekCalendarTabbedPage week = Choose<WeekCalendarTabbedPage>(lighting, 1);
			ButtonOf(week, LocalizedStrings.WeekPage_ContinueButton).SendClicked();
			// Continue moves the tabbed page to its second tab; the check runs on the main thread
			// because it reads page state.
			AppHost.OnMain(() => Assert.False(week.IsFirstTabSelected()));

			ButtonOf(week, LocalizedStrings.WeekPage_ValidateButton).SendClicked();
			Assert.Same(lighting, AppHost.WaitPage<LightingPage>());
		}

		[Fact]
		public void DemoSpecialDaysValidateAndDeleteAll()
		{
			LightingPage lighting = OpenLighting(AppHost.StartDemo(), DemoGroup);
			SpecialCalendarPage special = Choose<SpecialCalendarPage>(lighting, 2);
			// The date is 20 days ahead so that it lies in the future for the calendar.
			Views(special).OfType<SfCalendar>().Single().SendTapped(DateTime.Today.AddDays(20));
			Views(special).OfType<SfRangeSlider>().First().SendRange(-1, 3);
			ButtonOf(special, LocalizedStrings.SpecialPage_ValidateButton).SendClicked();
			AppHost.WaitPage<LightingPage>();

			// The page is opened again from the mode page so that delete acts on the saved special
			// days.
			special = Choose<SpecialCalendarPage>(lighting, 2);
			ButtonOf(special, LocalizedStrings.SpecialPage_DeleteButton).SendClicked();
			Assert.Same(lighting, AppHost.WaitPage<LightingPage>());
		}

		// A period is deleted before any date is chosen, and beside a half-set one; the calendar answers again after the help page.
		[Fact]
		public void DemoSpecialDaysPeriodsAreDeletedAndTheCalendarAnswersAfterHelp()
		{
			SpecialCalendarPage special = Choose<SpecialCalendarPage>(OpenLighting(AppHost.StartDemo(), DemoGroup), 2);
			// The first image with this source is the delete control of the first range.
			Image delete1 = Views(special).OfType<Image>().First(i => i.Source.ToString() == "switch_bt_croix_supp.png");
			SfCalendar calendar = Views(special).OfType<SfCalendar>().Single();
			SfRangeSlider slider = Views(special).OfType<SfRangeSlider>().First();
			DateTime day = DateTime.Today.AddDays(20);
			// Deleting before any date has been chosen must not break the page.
			Tap(delete1);
			calendar.SendTapped(day);
			slider.SendRange(-1, 3);
			Pick(Views(special).OfType<SfPicker>().ElementAt(3), "12", "00");
			Tap(delete1);
			// Four picker labels joined by spaces: after the delete the first three are empty and
			// the fourth keeps 12:00, hence three leading spaces.
			AppHost.OnMain(() => Assert.Equal("   12:00", string.Join(" ", Views(special).OfType<SfPicker>().Select(p => LabelOf(p).Text))));

			// Following the slider mapping used in these tests, -2 to 4 stands for 22:00 to 04:00.
			slider.SendRange(-2, 4);
			((MasterDetailPage)Application.Current.MainPage).ToolbarItems[1].SendClicked();
			// Toolbar item 1 opens the help page.
			AppHost.WaitPage<InformationPage>();
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			// Going back must bring up the same special days page instance, with its calendar
			// still answering taps.
			Assert.Same(special, AppHost.WaitPage<SpecialCalendarPage>());
			calendar.SendTapped(day);
			// The first range shows the slider's 22:00–04:00 and the second range's labels are
			// empty.
			AppHost.OnMain(() => Assert.Equal("22:00 04:00  ", string.Join(" ", Views(special).OfType<SfPicker>().Select(p => LabelOf(p).Text))));
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
		}

		[Fact]
		public void DemoCalendarPageValidates()
		{
			OnOffPage onOff = AppHost.StartDemo();
			Click(OpenCalendar(onOff, DemoGroup), "btnValidate");

			Assert.Same(onOff, AppHost.WaitPage<OnOffPage>());
		}

		// A groups file that does not parse is deleted; the pages go on with the default names and their time pickers answer.
		[Fact]
		public void CalendarDailyAndSpecialDaysPagesWorkAfterAnUnreadableGroupsFile()
		{
			OnOffPage onOff = AppHost.StartDemo();
			// The groups file sits in the app storage. It is cut off in the middle of an attribute
			// so that it cannot parse, and the test waits until the app deletes it.
			string groups = Path.Combine(AppHost.Storage, "groups.xml");
			File.WriteAllText(groups, "<xmlItems><xmlItem name=");
			CalendarPage calendar = OpenCalendar(onOff, DemoGroup);
			AppHost.Wait(() => !File.Exists(groups));
			// With the groups file gone, the first row shows the empty time placeholder.
			AppHost.OnMain(() => Assert.Equal("--:-- - --:--", RowText(calendar)));

			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			LightingPage lighting = OpenLighting(AppHost.WaitPage<OnOffPage>(), DemoGroup);
			// The broken file is written again before each page because each page is expected to
			// delete it.
			File.WriteAllText(groups, "<xmlItems><xmlItem name=");
			DailyCalendarPage daily = Choose<DailyCalendarPage>(lighting, 0);
			Pick(daily, "St01", "07", "00");
			AppHost.Wait(() => !File.Exists(groups));
			AppHost.OnMain(() => Assert.Equal("07:00", Times(daily, "btSt01")));

			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			File.WriteAllText(groups, "<xmlItems><xmlItem name=");
			SpecialCalendarPage special = Choose<SpecialCalendarPage>(AppHost.WaitPage<LightingPage>(), 2);
			SfPicker start = Views(special).OfType<SfPicker>().First();
			Pick(start, "08", "00");
			AppHost.Wait(() => !File.Exists(groups));
			AppHost.OnMain(() => Assert.Equal("08:00", LabelOf(start).Text));
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
		}

		// No page of the app asks for it: NavigablePage.Parameter shows the page as it is, a greeting.
		[Fact]
		public void ParameterPageShowsItsGreeting()
		{
			AppHost.StartDemo();
			// The page is reached by navigating straight to it, since no button leads there.
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.Parameter));

			Assert.Contains(Views(AppHost.WaitPage<ParameterPage>()).OfType<Label>(), l => l.Text == "Welcome to Xamarin.Forms!");
		}

		[Fact]
		public void PeriodIsWrittenOnTheGroupsLampsReadBackThenReset()
		{
			// No flags are passed, so neither group has its schedules reset here.
			var (first, second) = Groups();
			DateTime start = new DateTime(DateTime.Today.Year + 1, 6, 30), end = new DateTime(DateTime.Today.Year + 1, 6, 1);
			PeriodPage period = OpenPeriod(AppHost.Bluetooth(), first);
			// Taken before validating so that Loaded counts only the loading lines of the mode
			// page opened by this validation.
			int mark = said.Count;
			SetPeriod(period, new DateTime(start.Year, 3, 1), new DateTime(start.Year, 10, 31));
			Loaded(AppHost.WaitPage<LightingPage>(), mark);

			// A period is stored as start month, start day, end month, end day; only the first
			// group's lamps get it.
			Assert.All(Switches(first), s => Assert.Equal(new byte[] { 3, 1, 10, 31 }, s.Periods.Single()));
			Assert.All(Switches(second), s => Assert.Empty(s.Periods));

			// Corrected from the mode page: the same page validated again sends that period once, then the mode page reads.
			mark = said.Count;
			// Going back from the mode page must return to the same period page, which reads the
			// lamps again.
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			Assert.Same(period, AppHost.WaitPage<PeriodPage>());
			Loaded(period, mark);
			mark = said.Count;
			SetPeriod(period, start, end);
			Loaded(AppHost.WaitPage<LightingPage>(), mark);
			Assert.All(Switches(first), s => Assert.Equal(new byte[] { 6, 30, 6, 1 }, s.Periods.Single()));
			// No error line may appear between the second validation and the mode page's reload.
			Assert.Equal(0, said.Since(mark, "[error]"));
			period = OpenPeriod(AppHost.Bluetooth(), first);
			// The reopened page must show the second period's month and day in both pickers.
			AppHost.OnMain(() => Assert.Equal((start.Month, start.Day, end.Month, end.Day), (Date(period, "StartDatePicker1").Month,
				Date(period, "StartDatePicker1").Day, Date(period, "EndDatePicker1").Month, Date(period, "EndDatePicker1").Day)));

			mark = said.Count;
			// Reset asks for confirmation first, then clears the period on the lamps.
			Click(period, "btnReset");
			Click(AppHost.WaitPage<ConfirmPopup>(), "btnOk");
			Loaded(AppHost.WaitPage<LightingPage>(), mark);
			Assert.All(Switches(first), s => Assert.Empty(s.Periods));
		}

		[Fact]
		public void APeriodFromThe29thOfFebruaryIsReadBack()
		{
			var (first, _) = Groups();
			// Any four consecutive years hold a leap year, so First always finds one among the
			// next four.
			int leap = Enumerable.Range(DateTime.Today.Year + 1, 4).First(DateTime.IsLeapYear);
			SetPeriod(OpenPeriod(AppHost.Bluetooth(), first), new DateTime(leap, 2, 29), new DateTime(leap, 10, 31));
			// The mark is taken only after the mode page is shown, so only the loading lines
			// written after that point count.
			Loaded(AppHost.WaitPage<LightingPage>(), said.Count);

			int mark = said.Count;
			PeriodPage period = OpenPeriod(AppHost.Bluetooth(), first);
			// Reading back a period that starts on a leap day must log neither a fatal exception
			// nor an error.
			Assert.Equal(0, said.Since(mark, "FATAL EXCEPTION") + said.Since(mark, "[error]"));
			AppHost.OnMain(() => Assert.Equal((10, 31), (Date(period, "EndDatePicker1").Month, Date(period, "EndDatePicker1").Day)));
		}

		[Fact]
		public void DailyScheduleIsWrittenAndReadBack()
		{
			// Only the first group is cleared, so its lamps start with no schedule.
			var (first, _) = Groups(first: true);
			DailyCalendarPage daily = Choose<DailyCalendarPage>(OpenLighting(AppHost.Bluetooth(), first), 0);
			Pick(daily, "St01", "07", "00");
			Pick(daily, "En01", "09", "30");
			// Slider values are hours around midnight: -6 to -1 stands for 18:00 to 23:00, as the
			// written bytes show.
			Slide(daily, "rangeSlider2", -6, -1);
			LightingPage lighting = Validate(daily, "btnValidate");

			// A daily schedule is one record: month 0, date byte 0x7f, then the two ranges as hour
			// and minute bytes.
			Assert.All(Switches(first), s => Assert.Equal(new byte[] { 0, 0x7f, 7, 0, 9, 30, 18, 0, 23, 0 }, s.Schedules.Single()));
			// After validation the mode page selects mode 0, which shows it read the daily
			// schedule back.
			Assert.Equal(0, Selected(lighting));
			daily = Choose<DailyCalendarPage>(lighting, 0);
			// The reopened daily page shows all four times read from the lamps.
			AppHost.OnMain(() => Assert.Equal("07:00 09:30 18:00 23:00", Times(daily, "btSt01", "btEn01", "btSt02", "btEn02")));
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
		}

		[Fact]
		public void WeekAndWeekendAreWrittenReadBackAndAnotherModeAsksFirst()
		{
			var (_, second) = Groups(second: true);
			WeekCalendarTabbedPage week = Choose<WeekCalendarTabbedPage>(OpenLighting(AppHost.Bluetooth(), second), 1);
			Pick(week, "St01", "06", "30");
			Pick(week, "En01", "08", "00");
			ButtonOf(week, LocalizedStrings.WeekPage_ContinueButton).SendClicked();
			// On the weekend tab, -4 to 2 stands for 20:00 to 02:00.
			Slide(week, "rangeSlider3", -4, 2);
			LightingPage lighting = Validate(week, null);

			// Week and weekend are two records that differ in their second byte. The bytes are
			// shown in hex, so 1E is 30 and 14 is 20: 06:30–08:00 and 20:00–02:00.
			Assert.Equal(new[] { "00-1F-06-1E-08-00-00-00-00-00", "00-60-14-00-02-00-00-00-00-00" }, Switches(second).Single().Schedules.Select(e => BitConverter.ToString(e)));
			Assert.Equal(1, Selected(lighting));
			// Choosing another mode while a week schedule is set shows a notification page first.
			// Cancel returns to the mode page, while validate goes on to the daily page.
			Click(Choose<NotificationPage>(lighting, 0), "btnCancel");
			Assert.Same(lighting, AppHost.WaitPage<LightingPage>());
			Click(Choose<NotificationPage>(lighting, 0), "btnValidate");
			AppHost.WaitPage<DailyCalendarPage>();
			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			week = Choose<WeekCalendarTabbedPage>(AppHost.WaitPage<LightingPage>(), 1);
			// The label of the week's second range is empty, since only its first range was set.
			AppHost.OnMain(() => Assert.Equal("06:30 08:00  20:00 02:00", Times(week, "btSt01", "btEn01", "btSt02", "btSt03", "btEn03")));
		}

		[Fact]
		public void SpecialDaysAreWrittenReadBackUnchangedThenDeleted()
		{
			var (first, _) = Groups(first: true);
			DateTime day1 = DateTime.Today.AddDays(20), day2 = DateTime.Today.AddDays(45);
			SpecialCalendarPage special = Choose<SpecialCalendarPage>(OpenLighting(AppHost.Bluetooth(), first), 2);
			SfCalendar calendar = Views(special).OfType<SfCalendar>().Single();
			calendar.SendTapped(day1);
			Views(special).OfType<SfRangeSlider>().First().SendRange(-1, 3);
			calendar.SendTapped(day2);
			// Pickers 2 and 3 belong to the second range of the day tapped last.
			Pick(Views(special).OfType<SfPicker>().ElementAt(2), "10", "00");
			Pick(Views(special).OfType<SfPicker>().ElementAt(3), "12", "30");
			LightingPage lighting = Validate(special, LocalizedStrings.SpecialPage_ValidateButton);

			// Each special day is one record: month and day of the date, then the eight time bytes
			// of its two ranges.
			string[] written = { Entry(day1, 23, 0, 3, 0, 0, 0, 0, 0), Entry(day2, 0, 0, 0, 0, 10, 0, 12, 30) };
			Assert.All(Switches(first), s => Assert.Equal(written, s.Schedules.Select(e => BitConverter.ToString(e))));
			Assert.Equal(2, Selected(lighting));
			special = Choose<SpecialCalendarPage>(lighting, 2);
			Views(special).OfType<SfCalendar>().Single().SendTapped(day1);
			// Tapping the first day again shows its range read back from the lamps and an empty
			// second range.
			AppHost.OnMain(() => Assert.Equal("23:00 03:00  ", string.Join(" ", Views(special).OfType<SfPicker>().Select(p => LabelOf(p).Text))));

			int mark = said.Count;
			ButtonOf(special, LocalizedStrings.SpecialPage_ValidateButton).SendClicked();
			// Validating an unchanged set of special days sends nothing, so no loading line
			// appears and the page stays shown.
			Assert.Equal(0, said.Since(mark, "[loading] " + LocalizedStrings.CalendarPage_SettingSchedule));
			Assert.Same(special, AppHost.Shown);

			ButtonOf(special, LocalizedStrings.SpecialPage_DeleteButton).SendClicked();
			Click(AppHost.WaitPage<ConfirmPopup>(), "btnOk");
			// The deletion is confirmed by its success line, waited for up to 30 seconds.
			AppHost.Wait(() => said.Since(mark, "[success] " + LocalizedStrings.WeekPage_Delete) > 0, 30, "deleted");
			Loaded(AppHost.WaitPage<LightingPage>(), said.Count);
			Assert.All(Switches(first), s => Assert.Empty(s.Schedules));
		}

		// Days the lamps kept from a leap year (February 29) and a start at 22:30: the special days page shows them, the week
		// schedule keeps them.
		[Fact]
		public void LeapDayAndHalfPastTimesOfSpecialDaysAreShownAndKeptByTheWeekSchedule()
		{
			var (first, _) = Groups(first: true);
			DateTime day = DateTime.Today.AddDays(20);
			// The lamps are given a leap-day special day and a day at 22:30–02:00 directly,
			// without going through the pages.
			var kept = new Dictionary<DateTime, TimeSpan[]> { { new DateTime(2028, 2, 29), new[] { new TimeSpan(8, 0, 0), new TimeSpan(9, 0, 0), TimeSpan.Zero, TimeSpan.Zero } },
				{ day, new[] { new TimeSpan(22, 30, 0), new TimeSpan(2, 0, 0), TimeSpan.Zero, TimeSpan.Zero } } };
			// Settle runs before calling the service directly, and the schedules are then written
			// on the main thread.
			AppHost.Settle();
			// The week dictionary is empty, so only the two special days are written.
			AppHost.OnMain(() => BluetoothService.GetInstance().SetDeviceWorkTimeAllModes(first, kept, new Dictionary<int, TimeSpan[]>()));
			AppHost.Wait(() => Switches(first).All(s => s.Schedules.Count == 2), 30, "the special days");
			LightingPage lighting = OpenLighting(AppHost.Bluetooth(), first);
			SpecialCalendarPage special = Choose<SpecialCalendarPage>(lighting, 2);
			Views(special).OfType<SfCalendar>().Single().SendTapped(day);
			SfRangeSlider slider = Views(special).OfType<SfRangeSlider>().First();
			// A half hour shows on the slider as .5: 22:30 reads as -1.5 and 02:00 as 2.0.
			AppHost.OnMain(() => Assert.Equal((-1.5, 2.0), (slider.RangeStart, slider.RangeEnd)));

			AppHost.OnMain(() => NavigationService.GetInstance().NavigateBack());
			// Special days are set, so choosing the week mode passes through the notification page
			// first.
			Click(Choose<NotificationPage>(AppHost.WaitPage<LightingPage>(), 1), "btnValidate");
			WeekCalendarTabbedPage week = AppHost.WaitPage<WeekCalendarTabbedPage>();
			Pick(week, "St01", "06", "00");
			Pick(week, "En01", "08", "00");
			ButtonOf(week, LocalizedStrings.WeekPage_ContinueButton).SendClicked();
			Validate(week, null);
			// The new week record comes first, and the weekend was not set, so no weekend record
			// appears. The kept days follow unchanged; 02-1D is month 2, day 29 in hex.
			string[] written = { "00-1F-06-00-08-00-00-00-00-00", "02-1D-08-00-09-00-00-00-00-00", Entry(day, 22, 30, 2, 0, 0, 0, 0, 0) };
			Assert.All(Switches(first), s => Assert.Equal(written, s.Schedules.Select(e => BitConverter.ToString(e))));
		}

		// The lamps did not answer: validated again once they do, the same special days are sent.
		[Fact]
		public void SpecialDaysAreValidatedAgainAfterTheLampsDidNotAnswer()
		{
			var (first, second) = Groups(first: true, second: true);
			// The group chosen is whichever one does not hold the first simulated switch.
			GroupDevice group = Switches(first).Contains(SimulatedMesh.Switches[0]) ? second : first;
			SimulatedSwitch lamp = Switches(group).First();
			DateTime day = DateTime.Today.AddDays(20);
			SpecialCalendarPage special = Choose<SpecialCalendarPage>(OpenLighting(AppHost.Bluetooth(), group), 2);
			Views(special).OfType<SfCalendar>().Single().SendTapped(day);
			Views(special).OfType<SfRangeSlider>().First().SendRange(-1, 3);
			int mark = said.Count;
			try
			{
				foreach (SimulatedSwitch s in Switches(group))
					s.Powered = false;
				ButtonOf(special, LocalizedStrings.SpecialPage_ValidateButton).SendClicked();
				AppHost.Wait(() => said.Since(mark, "[error] " + LocalizedStrings.SpecialPage_CommandFailed) > 0, 90, "the failure");
			}
			finally
			{
				// Power comes back in finally, so the later tests find powered lamps even if the
				// wait above throws.
				foreach (SimulatedSwitch s in Switches(group))
					s.Powered = true;
			}

			Validate(special, LocalizedStrings.SpecialPage_ValidateButton);
			// The lamp must hold exactly one record, the same day sent by the second validation.
			Assert.Equal(new[] { Entry(day, 23, 0, 3, 0, 0, 0, 0, 0) }, lamp.Schedules.Select(e => BitConverter.ToString(e)));
		}

		[Fact]
		public void CalendarPageWritesADateAndWeekRangesFromItsTimePromptsAndReadsTheDateBack()
		{
			var (_, second) = Groups(second: true);
			DateTime day = DateTime.Today.AddDays(10);
			CalendarPage calendar = OpenCalendar(AppHost.Bluetooth(), g => g.DeviceId == second.DeviceId);
			int mark = said.Count;
			Click(calendar, "btnValidate");
			// Validating with nothing set shows exactly one warning toast.
			Assert.Equal(1, said.Since(mark, "[toast] " + LocalizedStrings.CalendarPage_SchedulesWarning));

			calendar.FindByName<SfCalendar>("calendar").SendTapped(day);
			// Following SetRange, the first row gets 08:00–11:00 for the tapped day.
			SetRange(calendar, new TimeSpan(8, 0, 0), new TimeSpan(11, 0, 0));
			// Another date with its second range alone.
			calendar.FindByName<SfCalendar>("calendar").SendTapped(day.AddDays(2));
			// Row 1 is the second range, so this date's record has zeros for its first range.
			SetRange(calendar, new TimeSpan(18, 0, 0), new TimeSpan(19, 0, 0), 1);
			// Week days, then the weekend (ticked by their labels): each range holds the days ticked for it.
			foreach (string weekDay in new[] { "svMonday", "svTuesday", "svWednesday", "svThursday", "svFriday" })
				Tap((View)calendar.FindByName<ShapeView>(weekDay).Content);
			SetRange(calendar, new TimeSpan(5, 0, 0), new TimeSpan(7, 0, 0));
			Tap((View)calendar.FindByName<ShapeView>("svSaturday").Content);
			Tap((View)calendar.FindByName<ShapeView>("svSunday").Content);
			SetRange(calendar, new TimeSpan(9, 0, 0), new TimeSpan(10, 0, 0));
			Click(calendar, "btnValidate");
			AppHost.WaitPage<OnOffPage>();

			// The four records may arrive in any order, so both lists are sorted before being
			// compared.
			AppHost.Wait(() => Switches(second).Single().Schedules.Count == 4, 30, "the schedules written");
			// Week and weekend records carry 05:00–07:00 and 09:00–10:00 (0A is 10 in hex).
			string[] written = { Entry(day, 8, 0, 11, 0, 0, 0, 0, 0), Entry(day.AddDays(2), 0, 0, 0, 0, 18, 0, 19, 0), "00-1F-05-00-07-00-00-00-00-00", "00-60-09-00-0A-00-00-00-00-00" };
			Assert.Equal(written.OrderBy(e => e), Switches(second).Single().Schedules.Select(e => BitConverter.ToString(e)).OrderBy(e => e));
			calendar = OpenCalendar(AppHost.Bluetooth(), g => g.DeviceId == second.DeviceId);
			calendar.FindByName<SfCalendar>("calendar").SendTapped(day);
			// Reopening the calendar and tapping the date shows its range read back.
			AppHost.OnMain(() => Assert.Equal("08:00 - 11:00", RowText(calendar)));
		}

		// Lamps holding a special day on 29 February (set in a leap year): the calendar reads it in any year.
		[Fact]
		public void ASpecialDayOnThe29thOfFebruaryIsRead()
		{
			var (_, second) = Groups(second: true);
			AppHost.Settle();
			var special = new Dictionary<DateTime, TimeSpan[]> { [new DateTime(2028, 2, 29)] = new[] { new TimeSpan(8, 0, 0), new TimeSpan(9, 0, 0), TimeSpan.Zero, TimeSpan.Zero } };
			AppHost.OnMain(() => BluetoothService.GetInstance().SetDeviceWorkTimeSpecialDaysMode(second, special));
			AppHost.Wait(() => Switches(second).Single().Schedules.Count == 1, 30, "the special day");
			// Settle runs again so the calendar opens only once the write has ended.
			AppHost.Settle();
			int mark = said.Count;
			OpenCalendar(AppHost.Bluetooth(), g => g.DeviceId == second.DeviceId);

			// Opening the calendar over a leap-day record must not log a fatal exception.
			Assert.Equal(0, said.Since(mark, "FATAL EXCEPTION"));
		}

		// The user sets a range (the first by default) with its two time dialogs.
		static void SetRange(CalendarPage calendar, TimeSpan begin, TimeSpan end, int row = 0)
		{
			// The two time dialogs take their answers from this queue in order, so begin is queued
			// before end.
			UserDialogs.Answers.Enqueue(begin);
			UserDialogs.Answers.Enqueue(end);
			Tap(Views(Row(calendar, row)).OfType<ShapeView>().Single());
			// Waits up to 10 seconds for the row to show both times as "hh:mm - hh:mm", for
			// example "08:00 - 11:00".
			AppHost.Wait(() => RowText(calendar, row) == begin.ToString(@"hh\:mm") + " - " + end.ToString(@"hh\:mm"), 10, "the times");
		}

		static View Row(CalendarPage calendar, int row)
		{
			var list = calendar.FindByName<SfListView>("lvSchedules");
			// The row view is found from the list item at that index of the schedule list.
			return list.RowOf(list.ItemsSource.Cast<object>().ElementAt(row));
		}

		/// <summary>
		/// Joins the labels inside the row's ShapeViews; with times set it reads, for example,
		/// "08:00 - 11:00".
		/// </summary>
		static string RowText(CalendarPage calendar, int row = 0) => string.Join(" ", Views(Row(calendar, row)).OfType<ShapeView>().SelectMany(Views).OfType<Label>().Select(l => l.Text));

		// The user picks a group of the main page and taps one of its icons (0 calendar, 1 schedule).
		static void OpenGroup(OnOffPage onOff, Func<GroupDevice, bool> group, int icon)
		{
			var groups = onOff.FindByName<SfListView>("lvGroupes");
			// Group items without an underlying device are skipped before the predicate is
			// applied.
			AppHost.OnMain(() => groups.SendTapped(groups.ItemsSource.Cast<OnOffGroupItem>().First(g => g.UnderlyingDevice != null && group(g.UnderlyingDevice))));
			// The icon index picks the child of the action bar, so 0 leads to the period page and
			// 1 to the calendar.
			Tap(onOff.FindByName<StackLayout>("slActions").Children[icon]);
		}

		static PeriodPage OpenPeriod(OnOffPage onOff, Func<GroupDevice, bool> group)
		{
			int mark = said.Count;
			OpenGroup(onOff, group, 0);
			return Loaded(AppHost.WaitPage<PeriodPage>(), mark);
		}

		static PeriodPage OpenPeriod(OnOffPage onOff, GroupDevice group) => OpenPeriod(onOff, g => g.DeviceId == group.DeviceId);

		static LightingPage OpenLighting(OnOffPage onOff, Func<GroupDevice, bool> group)
		{
			// Cancel on the period page goes on to the mode page, so every path to the mode page
			// passes through the period page.
			Click(OpenPeriod(onOff, group), "btnCancel");
			// The mark is taken after the mode page is shown, so only the loading lines it writes
			// afterwards count.
			return Loaded(AppHost.WaitPage<LightingPage>(), said.Count);
		}

		static LightingPage OpenLighting(OnOffPage onOff, GroupDevice group) => OpenLighting(onOff, g => g.DeviceId == group.DeviceId);

		static CalendarPage OpenCalendar(OnOffPage onOff, Func<GroupDevice, bool> group)
		{
			int mark = said.Count;
			OpenGroup(onOff, group, 1);
			return Loaded(AppHost.WaitPage<CalendarPage>(), mark);
		}

		// A demo group whose lamps all have the newest firmware (the calendar icon then opens the period page).
		static bool DemoGroup(GroupDevice group) => group.DeviceId != DeviceId.OFF_COMMAND_GROUP && group.IsNewestFirmware(new List<SingleDevice>());

		// Waits until the page has loaded what the lamps hold: its loading dialog is hidden (none in demo); the mode page
		// hides it twice, when the lamps' answers end and when its watchdog stops.
		static T Loaded<T>(T page, int mark) where T : Xamarin.Forms.Page
		{
			// In a demo session no loading dialog is shown, so there is nothing to wait for. The
			// mode page needs two hidden lines and every other page one, each within 60 seconds.
			if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
				AppHost.Wait(() => said.Since(mark, "[loading] hidden") >= (page is LightingPage ? 2 : 1), 60, "the end of loading");
			return page;
		}

		static void SetPeriod(PeriodPage period, DateTime start, DateTime end)
		{
			// Dates are set on the main thread because the pickers are bound to the page.
			AppHost.OnMain(() => period.FindByName<DatePicker>("StartDatePicker1").Date = start);
			AppHost.OnMain(() => period.FindByName<DatePicker>("EndDatePicker1").Date = end);
			Click(period, "btnValidate");
		}

		// The user chooses a mode (0 daily, 1 week, 2 special days) and validates.
		static T Choose<T>(LightingPage lighting, int mode) where T : Xamarin.Forms.Page
		{
			var list = lighting.FindByName<SfListView>("ItemsListView");
			// Modes are matched by the Id of their LightningType item, not by their position in
			// the list.
			AppHost.OnMain(() => list.SendTapped(list.ItemsSource.Cast<LightningType>().First(t => t.Id == mode)));
			Click(lighting, "btnValidate");
			return AppHost.WaitPage<T>();
		}

		/// <summary>
		/// The Id of the mode selected on the mode page, or null when no item is selected.
		/// </summary>
		static int? Selected(LightingPage lighting) => AppHost.Wait(() => (lighting.FindByName<SfListView>("ItemsListView").SelectedItem as LightningType)?.Id);

		// A schedule page's validate: its "Success", then the mode page again, which reads the lamps again.
		static LightingPage Validate(Xamarin.Forms.Page page, string button)
		{
			int mark = said.Count;
			(button == null ? ButtonOf(page, LocalizedStrings.WeekPage_ValidateButton) : page.FindByName<Button>(button) ?? ButtonOf(page, button)).SendClicked();
			// Waits up to 60 seconds for a success line written after the mark.
			AppHost.Wait(() => said.Since(mark, "[success]") > 0, 60, "success");
			return Loaded(AppHost.WaitPage<LightingPage>(), said.Count);
		}

		/// <summary>
		/// A time's picker is named "pc" plus the time key, while its label elsewhere is "bt" plus
		/// the same key.
		/// </summary>
		static void Pick(Xamarin.Forms.Page page, string time, string hour, string minute) => Pick(page.FindByName<SfPicker>("pc" + time), hour, minute);

		// The user taps a time (the label beside its picker), picks it and presses OK.
		static void Pick(SfPicker picker, string hour, string minute)
		{
			Tap(LabelOf(picker));
			picker.SendPick(hour, minute);
			((Grid)picker.FooterView).Children.OfType<Button>().Single(b => b.Text == LocalizedStrings.TimePicker_Ok.ToUpper()).SendClicked();
		}

		/// <summary>
		/// The time label shares the picker's parent Grid, and there must be exactly one label in
		/// it.
		/// </summary>
		static Label LabelOf(SfPicker picker) => ((Grid)picker.Parent).Children.OfType<Label>().Single();

		static void Slide(Xamarin.Forms.Page page, string slider, double start, double end) => page.FindByName<SfRangeSlider>(slider).SendRange(start, end);

		static DateTime Date(PeriodPage page, string picker) => page.FindByName<DatePicker>(picker).Date;

		static string Times(Xamarin.Forms.Page page, params string[] labels) => string.Join(" ", labels.Select(l => page.FindByName<Label>(l).Text));

		/// <summary>
		/// The tap gesture recognizer must be the first one on the view.
		/// </summary>
		static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

		static void Click(Xamarin.Forms.Page page, string name) => page.FindByName<Button>(name).SendClicked();

		/// <summary>
		/// The text may be shown upper-cased, so either form matches, and exactly one button may
		/// match.
		/// </summary>
		static Button ButtonOf(Element page, string text) => Views(page).OfType<Button>().Single(b => b.Text == text || b.Text == text.ToUpper());

		// The views of a page, as the user sees them.
		static IEnumerable<Element> Views(Element e)
		{
			yield return e;
			// Depth-first and parent before children, so First and ElementAt follow the page's
			// layout order. Any element other than these containers has no children here.
			IEnumerable<Element> children = e is ContentPage p ? new[] { p.Content } : e is ContentView v ? new[] { v.Content } : e is Layout<View> l ? l.Children
				: e is SfTabView t ? t.Items : e is SfTabItem i ? new[] { i.Content } : Enumerable.Empty<Element>();
			foreach (Element child in children.Where(c => c != null))
				foreach (Element d in Views(child))
					yield return d;
		}

		/// <summary>
		/// For example, a day of 5 March with times 23, 0, 3, 0 and then zeros gives
		/// "03-05-17-00-03-00-00-00-00-00", since 23 is 17 in hex.
		/// </summary>
		static string Entry(DateTime day, params byte[] times) => BitConverter.ToString(new[] { (byte)day.Month, (byte)day.Day }.Concat(times).ToArray());

		// The main page over three lamps in two groups (two lamps, one lamp); the group(s) asked for have no schedule.
		static (GroupDevice, GroupDevice) Groups(bool first = false, bool second = false)
		{
			AppHost.Bluetooth();
			BluetoothService bluetooth = BluetoothService.GetInstance();
			List<GroupDevice> groups = bluetooth.GetGroups().Where(g => g.SingleDevices().Count > 0).ToList();
			// With fewer than two groups holding lamps, the first two lamps go into one new group
			// and the rest into another.
			if (groups.Count < 2)
			{
				List<SingleDevice> lamps = bluetooth.GetIlluminations();
				AppHost.OnMain(() => bluetooth.UpdateDeviceGroup(lamps.Take(2).ToList(), bluetooth.CreateGroupDevice()));
				AppHost.OnMain(() => bluetooth.UpdateDeviceGroup(lamps.Skip(2).ToList(), bluetooth.CreateGroupDevice()));
				// Waits up to 30 seconds until every lamp is in exactly one group.
				AppHost.Wait(() => lamps.All(l => l.Groups.Count == 1), 30, "the lamps in their groups");
				groups = bluetooth.GetGroups().Where(g => g.SingleDevices().Count > 0).ToList();
			}
			// Index 0 is reset when first is set, and every later group when second is set, though
			// only the first two are returned.
			foreach (GroupDevice group in groups.Where((g, i) => i == 0 ? first : second))
			{
				AppHost.OnMain(() => bluetooth.ResetDeviceWorkTime(group));
				// Waits up to 30 seconds until no switch of the group holds a schedule.
				AppHost.Wait(() => Switches(group).All(s => s.Schedules.Count == 0), 30, "no schedule");
			}
			return (groups[0], groups[1]);
		}

		/// <summary>
		/// Simulated switches are matched to the group's lamps by DeviceId.
		/// </summary>
		static IEnumerable<SimulatedSwitch> Switches(GroupDevice group) => SimulatedMesh.Switches.Where(s => group.SingleDevices().Any(l => l.DeviceId == s.DeviceId));

		// The console lines (pages, dialogs, toasts) the app showed.
		sealed class Said
		{
			public int Count => AppHost.Lines.Count;

			/// <summary>
			/// Counts the lines written after the mark that start with the given prefix; a prefix
			/// such as "[error]" matches every error line.
			/// </summary>
			public int Since(int mark, string start) => AppHost.Lines.Skip(mark).Count(l => l.StartsWith(start));
		}
	}
}
