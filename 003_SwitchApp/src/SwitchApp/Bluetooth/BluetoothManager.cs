/*
 * Resolves the platform IBluetoothAdapter once in the static constructor and gives that single
 * instance to all callers.
 */
using Xamarin.Forms;

namespace SwitchApp.Bluetooth
{
	public class BluetoothManager
    {
        private static readonly IBluetoothAdapter _bluetoothAdapter;

        public static IBluetoothAdapter BluetoothAdapter { get { return _bluetoothAdapter; } }

		static BluetoothManager()
		{
            _bluetoothAdapter = DependencyService.Get<IBluetoothAdapter>();
		}
	}
}
