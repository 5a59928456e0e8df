namespace SwitchApp.Bluetooth
{
	/// <summary>
	/// Start and end of a date period as month and day, plus its timing id and group id.
	/// </summary>
	public class DatePeriodGroup
	{
		private int startDay;
		private int startMonth;
		private int date_timing_id;
		private int date_timing_Group_id;
		private int endDay;
		private int endMonth;

		/// <summary>
		/// Calendar date of the start date.
		/// </summary>
		public int StartDay       // property
		{
			get { return startDay; }   // get method
			set { startDay = value; }  // set method
		}

		/// <summary>
		/// Calendar month of the start date.
		/// </summary>
		public int StartMonth     // property
		{
			get { return startMonth; }   // get method
			set { startMonth = value; }  // set method
		}

		/// <summary>
		/// Calendar date of the end date.
		/// </summary>
		public int EndDay     // property
		{
			get { return endDay; }   // get method
			set { endDay = value; }  // set method
		}

		/// <summary>
		/// Calendar month of the end date.
		/// </summary>
		public int EndMonth     // property
		{
			get { return endMonth; }   // get method
			set { endMonth = value; }  // set method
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

		public byte[] GetByteDateTimingGroup()
		{
			// Four bytes: start month, start day, end month, end day. The ids are not written, and
			// only the low byte of each value is kept.
			byte[] byteArray = new byte[4];
			byteArray[0] = (byte)StartMonth;
			byteArray[1] = (byte)StartDay;
			byteArray[2] = (byte)EndMonth;
			byteArray[3] = (byte)EndDay;

			return byteArray;
		}

		/// <summary>
		/// Creates an empty date period.
		/// </summary>
		public DatePeriodGroup()
		{

		}

		/// <summary>
		/// Creates date period from bluetooth data.
		/// </summary>
		/// <param name="devicePeriod">Date period bytes from bluetooth.</param>
		public DatePeriodGroup(byte[] devicePeriod)
		{
			// The incoming layout is id, group id, start month, start day, end month, end day. For
			// example, {3,1,12,24,1,6} gives 24/12 to 6/1. Fewer than six bytes throws
			// IndexOutOfRangeException.
			date_timing_id = devicePeriod[0];
			date_timing_Group_id = devicePeriod[1];
			StartMonth = devicePeriod[2];
			StartDay = devicePeriod[3];
			EndMonth = devicePeriod[4];
			EndDay = devicePeriod[5];
		}


	}
}
