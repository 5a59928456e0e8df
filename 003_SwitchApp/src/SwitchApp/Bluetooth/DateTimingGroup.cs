/*
 * Holds one dated schedule entry: an id, a group id, a month and day, and two time windows kept as
 * "hour:minute" strings. The byte-array constructor reads a device record laid out as id, group
 * id, month, day, then four hour/minute pairs. GetByteDateTimingGroup writes the other direction,
 * starting at month and leaving out both ids. The year is never read from the record and stays
 * zero unless set.
 */
using System;

namespace SwitchApp.Bluetooth
{
	public class DateTimingGroup
	{
		private int date_timing_id;
		private int date_timing_Group_id;
		private int date_calendar_year;
		private int date_calendar_month;
		private int date_calendar_date;
		private String date_timing_one_start;
		private String date_timing_one_end;
		private String date_timing_two_start;
		private String date_timing_two_end;


		/// <summary>
		/// Creates date timing from bluetooth data.
		/// </summary>
		/// <param name="devicetime">Date timing bytes from bluetooth.</param>
		public DateTimingGroup(byte[] devicetime)
		{
			// The array needs at least twelve bytes; a shorter one throws IndexOutOfRangeException
			// partway through, after earlier fields are set.
			date_timing_id = devicetime[0];
			date_timing_Group_id = devicetime[1];
			// The record layout has no year byte.
			date_calendar_year = 0;
			date_calendar_month = devicetime[2];
			date_calendar_date = devicetime[3];
			// Bytes become unpadded decimal text, so hour 8 and minute 5 give "8:5".
			date_timing_one_start = devicetime[4] + ":" + devicetime[5];
			date_timing_one_end = devicetime[6] + ":" + devicetime[7];
			date_timing_two_start = devicetime[8] + ":" + devicetime[9];
			date_timing_two_end = devicetime[10] + ":" + devicetime[11];
		}

		public DateTimingGroup()
		{

		}

		public int getDate_timing_id()
		{
			return date_timing_id;
		}

		public void setDate_timing_id(int date_timing_id)
		{
			this.date_timing_id = date_timing_id;
		}

		public int getDate_timing_Group_id()
		{
			return date_timing_Group_id;
		}

		public void setDate_timing_Group_id(int date_timing_Group_id)
		{
			this.date_timing_Group_id = date_timing_Group_id;
		}

		public int getDate_calendar_year()
		{
			return date_calendar_year;
		}

		public void setDate_calendar_year(int date_calendar_year)
		{
			this.date_calendar_year = date_calendar_year;
		}

		public int getDate_calendar_month()
		{
			return date_calendar_month;
		}

		public void setDate_calendar_month(int date_calendar_month)
		{
			this.date_calendar_month = date_calendar_month;
		}

		public int getDate_calendar_date()
		{
			return date_calendar_date;
		}

		public void setDate_calendar_date(int date_calendar_date)
		{
			this.date_calendar_date = date_calendar_date;
		}

		public String getDate_timing_one_start()
		{
			return date_timing_one_start;
		}

		public void setDate_timing_one_start(String date_timing_one_start)
		{
			this.date_timing_one_start = date_timing_one_start;
		}

		public String getDate_timing_one_end()
		{
			return date_timing_one_end;
		}

		public void setDate_timing_one_end(String date_timing_one_end)
		{
			this.date_timing_one_end = date_timing_one_end;
		}

		public String getDate_timing_two_start()
		{
			return date_timing_two_start;
		}

		public void setDate_timing_two_start(String date_timing_two_start)
		{
			this.date_timing_two_start = date_timing_two_start;
		}

		public String getDate_timing_two_end()
		{
			return date_timing_two_end;
		}

		public void setDate_timing_two_end(String date_timing_two_end)
		{
			this.date_timing_two_end = date_timing_two_end;
		}

		public byte[] GetByteDateTimingGroup()
		{
			// Only bytes 0 to 9 are filled; bytes 10 to 17 stay zero.
			byte[] byteArray = new byte[18];
			// The cast keeps only the low eight bits of month and day.
			byteArray[0] = (byte)date_calendar_month;
			byteArray[1] = (byte)date_calendar_date;
			byte sh;
			// Each time string is split on ':' and each part is parsed as a byte. A part that is
			// not a number from 0 to 255 leaves sh at 0, because TryParse sets its out value to
			// zero on failure. A string without ':' throws at index 1, and an unset (null) string
			// throws. For example, "8:5" gives bytes 8 and 5.
			Byte.TryParse(date_timing_one_start.Split(':')[0], out sh);
			byteArray[2] = sh;
			Byte.TryParse(date_timing_one_start.Split(':')[1], out sh);
			byteArray[3] = sh;
			Byte.TryParse(date_timing_one_end.Split(':')[0], out sh);
			byteArray[4] = sh;
			Byte.TryParse(date_timing_one_end.Split(':')[1], out sh);
			byteArray[5] = sh;
			Byte.TryParse(date_timing_two_start.Split(':')[0], out sh);
			byteArray[6] = sh;
			Byte.TryParse(date_timing_two_start.Split(':')[1], out sh);
			byteArray[7] = sh;
			Byte.TryParse(date_timing_two_end.Split(':')[0], out sh);
			byteArray[8] = sh;
			Byte.TryParse(date_timing_two_end.Split(':')[1], out sh);
			byteArray[9] = sh;
			return byteArray;
		}



	}
}
