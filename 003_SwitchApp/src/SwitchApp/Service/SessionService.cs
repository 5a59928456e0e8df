/*
 * Holds session-wide state in a lazily created singleton and chooses where device data comes from
 * according to Type. In Demo mode the getters build random bridges, groups and illuminations once
 * and return the same lists on later calls. In Regular mode they pass through to BluetoothService.
 * While Type is NotSet, or has any other value, they return null, so Type must be set before
 * callers such as LogicService read illuminations.
 */
using SwitchApp.Bluetooth;
using SwitchApp.Class;
using SwitchApp.Devices;
using SwitchApp.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SwitchApp.Service
{
    public class SessionService
    {
        /// <summary>
        /// Filled together by generateDemoDevices and then kept for the rest of the session.
        /// </summary>
        private List<SingleDevice> demoIlluminations;
        private List<GroupDevice> demoGroups;
        private List<BluetoothDevice> demoDevices;

        /// <summary>
        /// NotSet is the starting value, set in the constructor.
        /// </summary>
        public enum SessionType { NotSet, Regular, Demo }

        private static SessionService sessionService;

        #region properties
        public SessionType Type
        {
            get;set;
        }

        public string Network
        {
            get;set;
        }

        public bool IsAdmin
        {
            get;set;
        }

        public bool IsSuperAdmin
        {
            get; set;
        }

        public GroupDevice SelectedGroup
        {
            get; set;
        }

        public bool IsLoadingNeeded
        {
            get;set;
        }

        /// <summary>
        /// Starts true; choosing Initialisation from the menu sets it to false.
        /// </summary>
        public bool ScanInitMode = true;

        #endregion

        private SessionService()
        {
            Type = SessionType.NotSet;
            IsAdmin = false;
            // Starts true, and NavigateWithinMainPage sets it true again on each visit to
            // Lightning.
            IsLoadingNeeded = true;
        }

        private void generateDemoDevices()
        {
            // Only the illumination and group lists are checked, because demoDevices is created in
            // the same pass.
            if (demoIlluminations != null && demoGroups != null) return;

            demoIlluminations = new List<SingleDevice>();
            demoGroups = new List<GroupDevice>();
            demoDevices = new List<BluetoothDevice>();

            int storageIndex = 0;
            int byteCode = 32768;

            Random random = new Random();
            //Devices
            for (int i = 0, count = random.Next(10)+5; i < count; i++)
            {
                // The loop makes random.Next(10) + 5 bridges, 5 to 14 of them. The first is
                // Connected and the rest Disconnected, and each identifier joins six random
                // two-digit numbers into a 12-character string.
                BluetoothDevice device = new BluetoothDevice(
                random.Next(10, 99).ToString() + random.Next(10, 99).ToString() + random.Next(10, 99).ToString() + random.Next(10, 99).ToString() + random.Next(10, 99).ToString() + random.Next(10, 99).ToString(),
                System.Guid.NewGuid(),
                "Bridge " + (i + 1),
                i,
                i == 0 ? DeviceState.Connected : DeviceState.Disconnected);

                demoDevices.Add(device);
            }

            //Creation des groupes
            for (int i = 0, count = random.Next(4) + 4; i < count; i++)
            {
                // random.Next(4) + 4 gives 4 to 7 groups, with storage indices counting up from 1
                // and names from the localized template; groups at even positions start On.
                GroupDevice currentTestObject = new GroupDevice(storageIndex + 1, String.Format(LocalizedStrings.General_GroupNameTemplate, i + 1));
                currentTestObject.PowerState = i % 2 == 0 ? Device.PowerMode.On : Device.PowerMode.Off;
                storageIndex++;

                demoGroups.Add(currentTestObject);

            }
            //Creations demoIlluminations
            for (int i = 0, count = random.Next(30) + 20; i < count; i++)
            {

                // random.Next(30) + 20 gives 20 to 49 illuminations. byteCode climbs by one from
                // 32768, and those at even positions are On and associated, so only they are
                // picked up by the detach flow.
                SingleDevice currentTestObject = new SingleDevice(byteCode, "Illu. " + (i + 1));
                currentTestObject.PowerState = i % 2 == 0 ? Device.PowerMode.On : Device.PowerMode.Off;
                currentTestObject.IsAssociated = i % 2 == 0;
                // Next(1, 999) excludes its upper bound, so versions range from 1 to 998.
                currentTestObject.MajorVersion = random.Next(1, 999);
                currentTestObject.MinorVersion = random.Next(1, 999);
                // Every demo illumination gets this same fixed string.
                currentTestObject.MacAddress = "01:23:A1:C5:28:66";
                byteCode++;

                demoIlluminations.Add(currentTestObject);
            }

            foreach (GroupDevice gd in demoGroups)
            {
                // The loop runs while j <= count, and count is 1 to 3, so each group gets 2 to 4
                // picks. Picks are drawn with replacement, so one illumination may be offered to
                // the same group more than once.
                for (int j = 0, count = random.Next(1, 4); j <= count; j++)
                {
                    gd.AddDevice(demoIlluminations.ElementAt(random.Next(0, demoIlluminations.Count)));
                }
            }
        }

        /// <summary>
        /// Created on the first call, with Type set to NotSet.
        /// </summary>
        public static SessionService GetInstance()
        {
            if (sessionService == null)
            {
                sessionService = new SessionService();
            }

            return sessionService;
        }

        public List<BluetoothDevice> GetDevices()
        {
            switch (Type)
            {
                case SessionType.Demo:
                    generateDemoDevices();
                    return demoDevices;
                case SessionType.Regular:
                    return BluetoothService.GetInstance().GetDevices();
                case SessionType.NotSet:
                    return null;
                default:
                    return null;
            }
        }

        public List<SingleDevice> GetIlluminations()
        {
            switch (Type)
            {
                case SessionType.Demo:
                    generateDemoDevices();
                    return demoIlluminations;
                case SessionType.Regular:
                    return BluetoothService.GetInstance().GetIlluminations();
                case SessionType.NotSet:
                    return null;
                default:
                    return null;
            }
        }

        public List<GroupDevice> GetGroups()
        {
            switch (Type)
            {
                case SessionType.Demo:
                    generateDemoDevices();
                    return demoGroups;
                case SessionType.Regular:
                    return BluetoothService.GetInstance().GetGroups();
                case SessionType.NotSet:
                    return null;
                default:
                    return null;
            }
        }
    }
}
