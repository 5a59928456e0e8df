using System;
using System.Collections.Generic;
using SwitchApp.Bluetooth;
using Xamarin.Forms;

namespace SwitchApp.CSR
{
    /// <summary>
    /// Vendor commands sent as block data: the first packet is [0x00][cmd][len][up to 7 bytes],
    /// the next ones [seq][up to 9 bytes]. The answer (cmd + 1) comes back the same way.
    /// </summary>
    public static class DeviceInfoProtocol
    {
        public const int PACKET_SIZE = 10;

        /// <summary>
        /// Device the last command was sent to.
        /// </summary>
        public static int curdeviceID;

        private static readonly Queue<byte[]> pendingPackets = new Queue<byte[]>();

        private static IDataModelApi DataModelApi
        {
            get { return DependencyService.Get<IDataModelApi>(); }
        }

        /// <summary>
        /// Sends the first packet of the command; the others are sent by SendNextPacket.
        /// </summary>
        /// <returns>Transaction id of the first packet.</returns>
        public static int StartSendCmdData(int deviceId, byte cmd, byte[] data)
        {
            data = data ?? new byte[0];
            curdeviceID = deviceId;
            lock (pendingPackets)
            {
                pendingPackets.Clear();
                int first = Math.Min(data.Length, PACKET_SIZE - 3);
                byte[] packet = new byte[3 + first];
                packet[0] = 0;
                packet[1] = cmd;
                packet[2] = (byte)data.Length;
                Array.Copy(data, 0, packet, 3, first);
                for (int offset = first, seq = 1; offset < data.Length; offset += PACKET_SIZE - 1, seq++)
                {
                    int length = Math.Min(data.Length - offset, PACKET_SIZE - 1);
                    byte[] next = new byte[1 + length];
                    next[0] = (byte)seq;
                    Array.Copy(data, offset, next, 1, length);
                    pendingPackets.Enqueue(next);
                }
                return DataModelApi.SendData(deviceId, packet, false);
            }
        }

        /// <summary>
        /// Sends the next packet of the current command.
        /// </summary>
        /// <returns>1 when a packet was sent, 0 when there was none left.</returns>
        public static int SendNextPacket()
        {
            lock (pendingPackets)
            {
                if (pendingPackets.Count == 0)
                {
                    return 0;
                }
                DataModelApi.SendData(curdeviceID, pendingPackets.Dequeue(), false);
                return 1;
            }
        }

        /// <summary>
        /// Asks the device its MAC address (a single packet).
        /// </summary>
        public static int getDeviceMac(int deviceId)
        {
            return StartSendCmdData(deviceId, 0x14, null);
        }

        /// <summary>
        /// Writes the reset code into the bridge.
        /// </summary>
        public static void ResetBridge(byte[] data, BluetoothDevice device)
        {
            BluetoothManager.BluetoothAdapter.StartReset(data, device);
        }
    }
}
