/*
 * Declares a weekday bit set, where days combine by OR (MONDAY | FRIDAY is 17), and a connection
 * state.
 */
using System;

namespace SwitchApp.Bluetooth
{
	/// <summary>
	/// Enumerations used for bluetooth.
	/// </summary>
	[Flags]
	public enum DAYINTVALUE
	{
		NONE = 0,
		MONDAY = 1,
		TUESDAY = 2,
		WEDNESDAY = 4,
		THURSDAY = 8,
		FRIDAY = 16,
		SATURDAY = 32,
		SUNDAY = 64
	}

	public enum DeviceState
	{
		Disconnected,
		Connecting,
		Connected,
	}
}
