/*
 * Unit tests of the device model, run without the app: how a lamp hands out and takes back its
 * group slot, how a group judges firmware over its own lamps plus an extra list, and how
 * power-mode spellings fold into on and off.
 */
using System.Collections.Generic;
using SwitchApp.Constant;
using SwitchApp.Devices;
using Xunit;

namespace SwitchApp.Tests
{
	public class DeviceModelTests
	{
		[Fact]
		public void ALampTakesAGroupInItsFreeSlotAndRemovingItGivesTheSlotBack()
		{
			var lamp = new SingleDevice(0, 32769, "LAMP_0001", "", true);
			int slot = lamp.GetFirstGroupSlotAvailableIndex();
			Assert.Equal(0, slot);

			lamp.AddGroup(3, slot);
			Assert.True(lamp.BelongToGroup(3));
			Assert.False(lamp.BelongToGroup(4));
			// Once one group is added no free slot is left, so -1 marks that none is free.
			Assert.Equal(-1, lamp.GetFirstGroupSlotAvailableIndex());

			// RemoveGroup returns the slot it freed, which becomes the first free one again.
			Assert.Equal(slot, lamp.RemoveGroup(3));
			Assert.False(lamp.BelongToGroup(3));
			Assert.Equal(0, lamp.GetFirstGroupSlotAvailableIndex());
		}

		[Fact]
		public void AGroupHasTheNewestFirmwareOnlyIfEachOfItsLampsAndTheExtraLampsHaveIt()
		{
			var group = new GroupDevice(1, "Groupe n°1");
			group.AddDevice(new SingleDevice(32769, "LAMP_0001") { MajorVersion = Constants.Major_version, MinorVersion = Constants.Minor_version });
			var oldLamp = new SingleDevice(32770, "LAMP_0002") { MajorVersion = Constants.Major_version - 1, MinorVersion = 9 };

			// With an empty extra list, only the group's own lamps decide.
			Assert.True(group.IsNewestFirmware(new List<SingleDevice>()));
			// One extra lamp a major version behind is enough to fail the check.
			Assert.False(group.IsNewestFirmware(new List<SingleDevice> { oldLamp }));
			group.AddDevice(oldLamp);
			Assert.False(group.IsNewestFirmware(new List<SingleDevice>()));
		}

		[Fact]
		public void EverySpellingOfPowerModeIsOneOfTwoStates()
		{
			var lamp = new SingleDevice(32769, "LAMP_0001") { PowerState = Device.PowerMode.ON };
			Assert.Equal(Device.PowerMode.On, lamp.PowerState);
			Assert.True(lamp.GetPowered());

			lamp.PowerState = Device.PowerMode.OFF;
			Assert.Equal(Device.PowerMode.Off, lamp.PowerState);
			Assert.False(lamp.GetPowered());

			// The On_ spelling also counts as powered.
			lamp.PowerState = Device.PowerMode.On_;
			Assert.True(lamp.GetPowered());
		}
	}
}
