/*
 * Checks that schedule records survive a round trip between the lamps' byte layout and the record
 * getters, and that localized strings resolve to their text. A work-time record is read from a
 * 12-byte answer, and it is written back without that answer's first two bytes. A period record
 * drops its first two bytes in the same way, and its first byte is read as the record's id.
 */
using SwitchApp.Bluetooth;
using SwitchApp.Localization;
using Xunit;

namespace SwitchApp.Tests
{
	public class ScheduleBytesTests
	{
		[Fact]
		public void WorkTimeAnswerIsReadAndWrittenBackAsTheSameBytes()
		{
			// [idx][more][month][date][h1s][m1s][h1e][m1e][h2s][m2s][h2e][m2e], weekly all days
			var timing = new DateTimingGroup(new byte[] { 0, 1, 0, 0x7f, 8, 0, 12, 30, 14, 5, 18, 0 });

			Assert.Equal(127, timing.getDate_calendar_date());
			// Times are formatted without zero padding, so the hour byte 8 and the minute byte 0
			// read as "8:0".
			Assert.Equal("8:0", timing.getDate_timing_one_start());
			Assert.Equal("12:30", timing.getDate_timing_one_end());
			byte[] bytes = timing.GetByteDateTimingGroup();
			// The idx and more bytes of the answer are not written back, so the first ten written
			// bytes equal the answer from its month byte on.
			Assert.Equal(new byte[] { 0, 0x7f, 8, 0, 12, 30, 14, 5, 18, 0 }, bytes[..10]);
		}

		[Fact]
		public void PaddedTimesOfASpecialDayAreWrittenAsNumbers()
		{
			var timing = new DateTimingGroup();
			timing.setDate_calendar_month(12);
			timing.setDate_calendar_date(24);
			// A zero-padded "07:05" is parsed into the plain bytes 7 and 5, not into characters.
			timing.setDate_timing_one_start("07:05");
			timing.setDate_timing_one_end("09:00");
			timing.setDate_timing_two_start("00:00");
			timing.setDate_timing_two_end("23:59");

			Assert.Equal(new byte[] { 12, 24, 7, 5, 9, 0, 0, 0, 23, 59 }, timing.GetByteDateTimingGroup()[..10]);
		}

		[Fact]
		public void WorkPeriodAnswerIsReadAndWrittenBackAsTheSameBytes()
		{
			var period = new DatePeriodGroup(new byte[] { 2, 1, 3, 15, 10, 31 });

			Assert.Equal(2, period.getDate_timing_id());
			Assert.Equal(3, period.StartMonth);
			Assert.Equal(31, period.EndDay);
			// Only month and day of start and end are written; the id 2 and the next byte are not.
			Assert.Equal(new byte[] { 3, 15, 10, 31 }, period.GetByteDateTimingGroup());
		}

		[Fact]
		public void LocalizedStringsResolveTheFrenchTextOfAKey()
		{
			Assert.Equal("Dissocier des luminaires", LocalizedStrings.MenuPage_MenuItemDetachDevices);
			Assert.Equal("Groupe n°3", string.Format(LocalizedStrings.General_GroupNameTemplate, 3));
		}
	}
}
