// Stand-in for the Xamarin binding of CSR's model APIs (com.csr.mesh.*ModelApi) as MainActivity calls them: each
// sends a mesh request through the started MeshService (see MeshServiceJava.Request) and returns its request id.
using System.Linq;
using Android.OS;

namespace Com.Csr.Mesh
{
	static class Mesh
	{
		internal static MeshServiceJava Service => MeshServiceJava.Started ?? throw new Java.Lang.Exception("java.lang.IllegalStateException: MeshService not started");

		internal static Bundle[] Answer(params (string, object)[] extras) => new[] { MeshServiceJava.Extras(extras) };

		internal static readonly Bundle[] None = new Bundle[0];
	}

	public static class PowerModelApi
	{
		const int ModelNumber = 19, MessagePowerState = 209;

		public enum PowerState { Off = 0, On = 1 }

		// Unacknowledged: the switches act, nothing comes back, 0 is returned.
		public static int SetState(int deviceId, PowerState state, bool acknowledged)
		{
			int request = Mesh.Service.Request(deviceId, ModelNumber, MessagePowerState, acknowledged, s =>
			{
				s.IsOn = state == PowerState.On;
				return acknowledged ? Mesh.Answer(("POWERSTATE", (sbyte)state)) : Mesh.None;
			});
			return acknowledged ? request : 0;
		}

		public static int GetState(int deviceId) =>
			Mesh.Service.Request(deviceId, ModelNumber, MessagePowerState, true, s => Mesh.Answer(("POWERSTATE", (sbyte)(s.IsOn ? 1 : 0))));
	}

	public static class GroupModelApi
	{
		const int MessageGroupId = 205;

		public static int SetModelGroupId(int deviceId, int modelNo, int groupIndex, int instance, int groupId) =>
			Mesh.Service.Request(deviceId, -1, MessageGroupId, true, s =>
				s.SetGroup(modelNo, groupIndex, groupId) ? Mesh.Answer(("GROUPINDEX", (sbyte)groupIndex), ("GROUPID", groupId)) : Mesh.None);

		public static int GetModelGroupId(int deviceId, int modelNo, int groupIndex) =>
			Mesh.Service.Request(deviceId, -1, MessageGroupId, true, s =>
				s.GetGroup(modelNo, groupIndex) is int groupId ? Mesh.Answer(("GROUPINDEX", (sbyte)groupIndex), ("GROUPID", groupId)) : Mesh.None);
	}

	public static class FirmwareModelApi
	{
		public static int GetVersionInfo(int deviceId) =>
			Mesh.Service.Request(deviceId, -1, 207, true, s => Mesh.Answer(("FWVERMAJ", s.FirmwareMajor), ("FWVERMIN", s.FirmwareMinor)));
	}

	public static class ConfigModelApi
	{
		// The switch forgets its association (no answer); unassociated, it shows up again as an appearance.
		public static int ResetDevice(int deviceId) =>
			Mesh.Service.Request(deviceId, -1, 0, false, s =>
			{
				s.Forget();
				return Mesh.None;
			});
	}

	public static class DataModelApi
	{
		public const int ModelNumber = 8;

		// One block-data packet (see SimulatedSwitch.Receive); the answers come as RECEIVE_BLOCK_DATA (215) messages.
		public static int SendData(int deviceId, byte[] data, bool acknowledged) =>
			Mesh.Service.Request(deviceId, ModelNumber, 215, false, s =>
				s.Receive(data)?.Select(frame => MeshServiceJava.Extras(("DATA", frame))).ToArray() ?? Mesh.None);
	}
}
