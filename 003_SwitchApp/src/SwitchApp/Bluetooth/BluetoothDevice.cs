/*
 * Holds what is known about one Bluetooth device: MAC address, Guid id, name, signal strength, a
 * state and an optional native device object. Each constructor fills a different subset of fields,
 * and the rest keep their defaults, such as Guid.Empty for Id or null for NativeDevice.
 */
using System;
using Xamarin.Forms;

namespace SwitchApp.Bluetooth
{
    public class BluetoothDevice
    {
        protected string _macAddress;
        protected string _name;
        protected int _rssi;
        protected DeviceState _state;
        protected object _nativeDevice;
        protected System.Guid _id;
        /// <summary>
        /// No constructor sets this, so it stays 0 until UuidHash is assigned.
        /// </summary>
        protected int _uuidHash;

		/// <summary>
		/// Leaves _id as Guid.Empty and _nativeDevice as null.
		/// </summary>
		public BluetoothDevice(string macAddress, string name, int rssi, DeviceState state)
		{
			this._macAddress = macAddress;
			this._name = name;
			this._rssi = rssi;
			this._state = state;
		}

        public BluetoothDevice(string macAddress, System.Guid id, string name, int rssi, DeviceState state)
        {
            this._macAddress = macAddress;
            this._id = id;
            this._name = name;
            this._rssi = rssi;
            this._state = state;
        }

        public BluetoothDevice(System.Guid id, string name, int rssi, DeviceState state)
        {
            this._id = id;
            this._name = name;
            this._rssi = rssi;
            this._state = state;
        }

        /// <summary>
        /// Sets the native object instead of a state, so State keeps its type's default value.
        /// </summary>
        public BluetoothDevice(string macAddress, string name, int rssi, object NativeDevice)
		{
			this._macAddress = macAddress;
			this._name = name;
			this._rssi = rssi;
			this._nativeDevice = NativeDevice;
		}

        public BluetoothDevice(string macAddress, System.Guid id, string name, int rssi, object NativeDevice)
        {
            this._macAddress = macAddress;
            this._id = id;
            this._name = name;
            this._rssi = rssi;
            this._nativeDevice = NativeDevice;
        }

        public string MacAddress
        {
            get { return _macAddress; }
            // An empty string is ignored and the old address kept, but null is not filtered and is
            // stored.
            set
            {
                if (value != "")
                { _macAddress = value; }
            }
        }

        public virtual string Name
        {
            get { return _name; }
            set{
                if (value != "")
                { _name = value; }
            }
        }

		/// <summary>
		/// Rssi, State, NativeDevice and Id have no setters, so outside code cannot change them,
		/// and only constructors or subclasses through the protected fields can.
		/// </summary>
		public virtual int Rssi
		{
            get { return _rssi; }
		}

		public virtual DeviceState State
		{
            get { return _state; }
		}

		public virtual object NativeDevice
        { 
            get { return _nativeDevice; }
        }

        public System.Guid Id
        {
            get { return _id; }
        }

        public int UuidHash
        {
            get { return _uuidHash; }
            set { _uuidHash = value; }
        }
    }
}
