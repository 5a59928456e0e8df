/*
 * Exposes a Java mesh networking service class to C# through JNI. Each member that calls into Java
 * looks up its Java method ID on first use and caches it in a static field. It then packs any
 * arguments into a stack-allocated JValue array and invokes the Java method, either on this
 * object's Handle or, for static members, on the class reference. The Extra* string keys, Message*
 * codes and Min/Max bounds are compile-time copies of Java constants, so reading them never
 * crosses into Java. The nested LocalBinder wraps a Java binder whose Service property returns a
 * MeshService, and it also lets Java dispatch getService into a managed override.
 */
using System;
using Android.Runtime;
using Android.Bluetooth;
using Android.OS;
using Android.Content;

namespace Com.Csr.Mesh
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']"
    [global::Android.Runtime.Register("com/csr/mesh/MeshService", DoNotGenerateAcw=true)]
	public sealed class MeshService : global::Android.App.Service
	{
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_APPEARANCE']"
		[Register ("EXTRA_APPEARANCE")]
		public const string ExtraAppearance = (string) "APPEARANCE";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_ATTRACT_ATTENTION']"
		[Register ("EXTRA_ATTRACT_ATTENTION")]
		public const string ExtraAttractAttention = (string) "ATTRACTATT";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_B']"
		[Register ("EXTRA_B")]
		public const string ExtraB = (string) "BLUE";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_BATTERY_LEVEL']"
		[Register ("EXTRA_BATTERY_LEVEL")]
		public const string ExtraBatteryLevel = (string) "BATTERYLEVEL";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_BATTERY_STATE']"
		[Register ("EXTRA_BATTERY_STATE")]
		public const string ExtraBatteryState = (string) "BATTERYSTATE";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_BEARER_ENABLED']"
		[Register ("EXTRA_BEARER_ENABLED")]
		public const string ExtraBearerEnabled = (string) "BEARERENABLED";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_COLOR_TEMP']"
		[Register ("EXTRA_COLOR_TEMP")]
		public const string ExtraColorTemp = (string) "COLORTEMP";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_DATA']"
		[Register ("EXTRA_DATA")]
		public const string ExtraData = (string) "DATA";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_DATA_LENGTH']"
		[Register ("EXTRA_DATA_LENGTH")]
		public const string ExtraDataLength = (string) "DATALENGTH";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_DATA_SQN']"
		[Register ("EXTRA_DATA_SQN")]
		public const string ExtraDataSqn = (string) "DATASQN";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_DEVICE_ADDRESS']"
		[Register ("EXTRA_DEVICE_ADDRESS")]
		public const string ExtraDeviceAddress = (string) "DEVICEADDRESS";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_DEVICE_ID']"
		[Register ("EXTRA_DEVICE_ID")]
		public const string ExtraDeviceId = (string) "DEVICEID";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_DEVICE_INFORMATION']"
		[Register ("EXTRA_DEVICE_INFORMATION")]
		public const string ExtraDeviceInformation = (string) "DEVICEINFORMATION";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_DEVICE_INFO_TYPE']"
		[Register ("EXTRA_DEVICE_INFO_TYPE")]
		public const string ExtraDeviceInfoType = (string) "DEVICEINFO";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_EXPECTED_MESSAGE']"
		[Register ("EXTRA_EXPECTED_MESSAGE")]
		public const string ExtraExpectedMessage = (string) "EXPECTEDMESSAGE";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_G']"
		[Register ("EXTRA_G")]
		public const string ExtraG = (string) "GREEN";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_GROUP_ID']"
		[Register ("EXTRA_GROUP_ID")]
		public const string ExtraGroupId = (string) "GROUPID";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_GROUP_INDEX']"
		[Register ("EXTRA_GROUP_INDEX")]
		public const string ExtraGroupIndex = (string) "GROUPINDEX";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_INDEX']"
		[Register ("EXTRA_INDEX")]
		public const string ExtraIndex = (string) "INDEX";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_LEVEL']"
		[Register ("EXTRA_LEVEL")]
		public const string ExtraLevel = (string) "LEVEL";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_MESH_REQUEST_ID']"
		[Register ("EXTRA_MESH_REQUEST_ID")]
		public const string ExtraMeshRequestId = (string) "MESHREQUESTID";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_MODELS_BITMAP']"
		[Register ("EXTRA_MODELS_BITMAP")]
		public const string ExtraModelsBitmap = (string) "MODELSBITMAP";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_MODEL_NO']"
		[Register ("EXTRA_MODEL_NO")]
		public const string ExtraModelNo = (string) "MODELNO";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_NUM_CONNECTIONS']"
		[Register ("EXTRA_NUM_CONNECTIONS")]
		public const string ExtraNumConnections = (string) "NUMCONNECTIONS";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_NUM_GROUP_IDS']"
		[Register ("EXTRA_NUM_GROUP_IDS")]
		public const string ExtraNumGroupIds = (string) "NUMGROUPIDS";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_PID_INFORMATION']"
		[Register ("EXTRA_PID_INFORMATION")]
		public const string ExtraPidInformation = (string) "PIDINFORMATION";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_PING_DATA']"
		[Register ("EXTRA_PING_DATA")]
		public const string ExtraPingData = (string) "PINGAB";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_PING_RSSI_AT_RX']"
		[Register ("EXTRA_PING_RSSI_AT_RX")]
		public const string ExtraPingRssiAtRx = (string) "PINGRSSI";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_PING_TTL_AT_RX']"
		[Register ("EXTRA_PING_TTL_AT_RX")]
		public const string ExtraPingTtlAtRx = (string) "PINGTTL";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_POWER_STATE']"
		[Register ("EXTRA_POWER_STATE")]
		public const string ExtraPowerState = (string) "POWERSTATE";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_PROGRESS_INFORMATION']"
		[Register ("EXTRA_PROGRESS_INFORMATION")]
		public const string ExtraProgressInformation = (string) "PROGRESSINFO";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_PROGRESS_MESSAGE']"
		[Register ("EXTRA_PROGRESS_MESSAGE")]
		public const string ExtraProgressMessage = (string) "PROGRESSMESSAGE";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_PROMISCUOUS']"
		[Register ("EXTRA_PROMISCUOUS")]
		public const string ExtraPromiscuous = (string) "PROMISCUOUS";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_R']"
		[Register ("EXTRA_R")]
		public const string ExtraR = (string) "RED";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_RELAY_ENABLED']"
		[Register ("EXTRA_RELAY_ENABLED")]
		public const string ExtraRelayEnabled = (string) "RELAYENABLED";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_REPEAT_INTERVAL']"
		[Register ("EXTRA_REPEAT_INTERVAL")]
		public const string ExtraRepeatInterval = (string) "REPEAT_INTERVAL";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_RSSI']"
		[Register ("EXTRA_RSSI")]
		public const string ExtraRssi = (string) "RSSI";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SENSOR_CHANGE']"
		[Register ("EXTRA_SENSOR_CHANGE")]
		public const string ExtraSensorChange = (string) "SENSORCHANGE";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SENSOR_CONTEXT']"
		[Register ("EXTRA_SENSOR_CONTEXT")]
		public const string ExtraSensorContext = (string) "SENSORCONTEXT";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SENSOR_DESTINATION']"
		[Register ("EXTRA_SENSOR_DESTINATION")]
		public const string ExtraSensorDestination = (string) "SENSORDEST";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SENSOR_PERIOD']"
		[Register ("EXTRA_SENSOR_PERIOD")]
		public const string ExtraSensorPeriod = (string) "SENSORPERIOD";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SENSOR_VALUE']"
		[Register ("EXTRA_SENSOR_VALUE")]
		public const string ExtraSensorValue = (string) "SENSORVALUE";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SENSOR_VALUE1']"
		[Register ("EXTRA_SENSOR_VALUE1")]
		public const string ExtraSensorValue1 = (string) "SENSORVALUE1";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SENSOR_VALUE2']"
		[Register ("EXTRA_SENSOR_VALUE2")]
		public const string ExtraSensorValue2 = (string) "SENSORVALUE2";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SENSOR_VALUES']"
		[Register ("EXTRA_SENSOR_VALUES")]
		public const string ExtraSensorValues = (string) "SENSORVALUES";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SHORTNAME']"
		[Register ("EXTRA_SHORTNAME")]
		public const string ExtraShortname = (string) "SHORTNAME";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SRC_DEVICE_ID']"
		[Register ("EXTRA_SRC_DEVICE_ID")]
		public const string ExtraSrcDeviceId = (string) "SRC_DEVICEID";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_SUPPORTS']"
		[Register ("EXTRA_SUPPORTS")]
		public const string ExtraSupports = (string) "SUPPORTS";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_TTL']"
		[Register ("EXTRA_TTL")]
		public const string ExtraTtl = (string) "TTL";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_TYPE']"
		[Register ("EXTRA_TYPE")]
		public const string ExtraType = (string) "TYPE";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_TYPES']"
		[Register ("EXTRA_TYPES")]
		public const string ExtraTypes = (string) "TYPES";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_UUID']"
		[Register ("EXTRA_UUID")]
		public const string ExtraUuid = (string) "UUID";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_UUIDHASH_31']"
		[Register ("EXTRA_UUIDHASH_31")]
		public const string ExtraUuidhash31 = (string) "UUIDHASH31";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_UUIDHASH_64']"
		[Register ("EXTRA_UUIDHASH_64")]
		public const string ExtraUuidhash64 = (string) "UUIDHASH64";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_VERSION_INFORMATION']"
		[Register ("EXTRA_VERSION_INFORMATION")]
		public const string ExtraVersionInformation = (string) "VERSIONINFORMATION";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_VERSION_MAJOR']"
		[Register ("EXTRA_VERSION_MAJOR")]
		public const string ExtraVersionMajor = (string) "FWVERMAJ";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_VERSION_MINOR']"
		[Register ("EXTRA_VERSION_MINOR")]
		public const string ExtraVersionMinor = (string) "FWVERMIN";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='EXTRA_VID_INFORMATION']"
		[Register ("EXTRA_VID_INFORMATION")]
		public const string ExtraVidInformation = (string) "VIDINFORMATION";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MAX_DEVICE_ID']"
		[Register ("MAX_DEVICE_ID")]
		public const int MaxDeviceId = (int) 65535;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MAX_RESEND_INTERVAL_TIME_MS']"
		[Register ("MAX_RESEND_INTERVAL_TIME_MS")]
		public const int MaxResendIntervalTimeMs = (int) 60000;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MAX_RETRIES']"
		[Register ("MAX_RETRIES")]
		public const int MaxRetries = (int) 100;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MAX_TTL']"
		[Register ("MAX_TTL")]
		public const int MaxTtl = (int) 255;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_ACTUATOR_TYPES']"
		[Register ("MESSAGE_ACTUATOR_TYPES")]
		public const int MessageActuatorTypes = (int) 221;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_ACTUATOR_VALUE_ACK']"
		[Register ("MESSAGE_ACTUATOR_VALUE_ACK")]
		public const int MessageActuatorValueAck = (int) 222;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_ASSOCIATING_DEVICE']"
		[Register ("MESSAGE_ASSOCIATING_DEVICE")]
		public const int MessageAssociatingDevice = (int) 217;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_ASSOCIATION_CANCELLED']"
		[Register ("MESSAGE_ASSOCIATION_CANCELLED")]
		public const int MessageAssociationCancelled = (int) 224;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_ATTENTION_STATE']"
		[Register ("MESSAGE_ATTENTION_STATE")]
		public const int MessageAttentionState = (int) 212;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_BATTERY_STATE']"
		[Register ("MESSAGE_BATTERY_STATE")]
		public const int MessageBatteryState = (int) 223;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_BEARER_STATE']"
		[Register ("MESSAGE_BEARER_STATE")]
		public const int MessageBearerState = (int) 206;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_BRIDGE_CONNECT_TIMEOUT']"
		[Register ("MESSAGE_BRIDGE_CONNECT_TIMEOUT")]
		public const int MessageBridgeConnectTimeout = (int) 5;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_CONFIG_DEVICE_INFO']"
		[Register ("MESSAGE_CONFIG_DEVICE_INFO")]
		public const int MessageConfigDeviceInfo = (int) 210;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_CONFIG_MODELS']"
		[Register ("MESSAGE_CONFIG_MODELS")]
		public const int MessageConfigModels = (int) 203;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_DATA_SENT']"
		[Register ("MESSAGE_DATA_SENT")]
		public const int MessageDataSent = (int) 213;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_DEVICE_APPEARANCE']"
		[Register ("MESSAGE_DEVICE_APPEARANCE")]
		public const int MessageDeviceAppearance = (int) 100;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_DEVICE_ASSOCIATED']"
		[Register ("MESSAGE_DEVICE_ASSOCIATED")]
		public const int MessageDeviceAssociated = (int) 102;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_DEVICE_DISCOVERED']"
		[Register ("MESSAGE_DEVICE_DISCOVERED")]
		public const int MessageDeviceDiscovered = (int) 101;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_DEVICE_ID']"
		[Register ("MESSAGE_DEVICE_ID")]
		public const int MessageDeviceId = (int) 202;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_FIRMWARE_VERSION']"
		[Register ("MESSAGE_FIRMWARE_VERSION")]
		public const int MessageFirmwareVersion = (int) 207;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_GROUP_MODEL_GROUPID']"
		[Register ("MESSAGE_GROUP_MODEL_GROUPID")]
		public const int MessageGroupModelGroupid = (int) 205;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_GROUP_NUM_GROUPIDS']"
		[Register ("MESSAGE_GROUP_NUM_GROUPIDS")]
		public const int MessageGroupNumGroupids = (int) 204;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_INVALID']"
		[Register ("MESSAGE_INVALID")]
		public const int MessageInvalid = (int) 0;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_LE_CONNECTED']"
		[Register ("MESSAGE_LE_CONNECTED")]
		public const int MessageLeConnected = (int) 1;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_LE_DISCONNECTED']"
		[Register ("MESSAGE_LE_DISCONNECTED")]
		public const int MessageLeDisconnected = (int) 2;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_LE_DISCONNECT_COMPLETE']"
		[Register ("MESSAGE_LE_DISCONNECT_COMPLETE")]
		public const int MessageLeDisconnectComplete = (int) 3;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_LIGHT_STATE']"
		[Register ("MESSAGE_LIGHT_STATE")]
		public const int MessageLightState = (int) 208;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_PACKET_NOT_SENT']"
		[Register ("MESSAGE_PACKET_NOT_SENT")]
		public const int MessagePacketNotSent = (int) 227;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_PING_RESPONSE']"
		[Register ("MESSAGE_PING_RESPONSE")]
		public const int MessagePingResponse = (int) 211;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_POWER_STATE']"
		[Register ("MESSAGE_POWER_STATE")]
		public const int MessagePowerState = (int) 209;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_RECEIVE_BLOCK_DATA']"
		[Register ("MESSAGE_RECEIVE_BLOCK_DATA")]
		public const int MessageReceiveBlockData = (int) 215;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_RECEIVE_STREAM_DATA']"
		[Register ("MESSAGE_RECEIVE_STREAM_DATA")]
		public const int MessageReceiveStreamData = (int) 214;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_RECEIVE_STREAM_DATA_END']"
		[Register ("MESSAGE_RECEIVE_STREAM_DATA_END")]
		public const int MessageReceiveStreamDataEnd = (int) 216;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_REQUEST_BT']"
		[Register ("MESSAGE_REQUEST_BT")]
		public const int MessageRequestBt = (int) 4;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_SENSOR_STATE']"
		[Register ("MESSAGE_SENSOR_STATE")]
		public const int MessageSensorState = (int) 220;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_SENSOR_TYPES']"
		[Register ("MESSAGE_SENSOR_TYPES")]
		public const int MessageSensorTypes = (int) 219;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_SENSOR_VALUE']"
		[Register ("MESSAGE_SENSOR_VALUE")]
		public const int MessageSensorValue = (int) 218;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_TIMEOUT']"
		[Register ("MESSAGE_TIMEOUT")]
		public const int MessageTimeout = (int) 201;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_TRANSACTION_CANCELLED']"
		[Register ("MESSAGE_TRANSACTION_CANCELLED")]
		public const int MessageTransactionCancelled = (int) 225;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MESSAGE_TRANSACTION_NOT_CANCELLED']"
		[Register ("MESSAGE_TRANSACTION_NOT_CANCELLED")]
		public const int MessageTransactionNotCancelled = (int) 226;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MIN_ASSIGNABLE_DEVICE_ID']"
		[Register ("MIN_ASSIGNABLE_DEVICE_ID")]
		public const int MinAssignableDeviceId = (int) 1;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MIN_DEVICE_ID']"
		[Register ("MIN_DEVICE_ID")]
		public const int MinDeviceId = (int) 0;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MIN_RESEND_INTERVAL_TIME_MS']"
		[Register ("MIN_RESEND_INTERVAL_TIME_MS")]
		public const int MinResendIntervalTimeMs = (int) 100;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MIN_RETRIES']"
		[Register ("MIN_RETRIES")]
		public const int MinRetries = (int) 0;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/field[@name='MIN_TTL']"
		[Register ("MIN_TTL")]
		public const int MinTtl = (int) 0;
		/// <summary>
		/// Caches the JNI reference to the Java class this type binds. It stays zero until
		/// class_ref first runs, and each later lookup reuses the stored value.
		/// </summary>
		internal static new IntPtr java_class_handle;
		/// <summary>
		/// Every method-ID lookup and every static call in this class goes through this property,
		/// so any member resolves the Java class on demand and needs no separate setup call.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				// The field is passed by ref so FindClass can store the class reference it finds,
				// and later reads of class_ref return that stored handle instead of searching
				// again.
				return JNIEnv.FindClass ("com/csr/mesh/MeshService", ref java_class_handle);
			}
		}

		/// <summary>
		/// The base wrapper reads ThresholdClass and ThresholdType to learn which Java class and
		/// managed type this binding stands for. Returning class_ref ties the wrapper to the bound
		/// Java class rather than to the plain Android Service class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Pairs with ThresholdClass. Comparing GetType() against this value tells binding code
		/// whether it is running on exactly MeshService or on a managed subclass.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (MeshService); }
		}

		/// <summary>
		/// Wraps an already existing Java object given by its JNI reference instead of creating a
		/// new one. The transfer argument says whether this wrapper takes ownership of that
		/// reference or leaves it with the caller.
		/// </summary>
		internal MeshService (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Cached ID of the Java no-argument constructor. It is filled only on the exact-type
		/// construction path, because the subclass path below builds its instance from the runtime
		/// type instead.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/constructor[@name='MeshService' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe MeshService () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java peer is already attached to this wrapper. Building
			// another one here would leave two Java objects behind one managed object, so the
			// constructor returns early.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A managed subclass needs a Java instance of its own Java type, so that Java-side
				// calls reach its overrides. For that case the instance is created from the
				// runtime type with the no-argument signature "()V", and the method-ID path below
				// is skipped.
				if (GetType () != typeof (MeshService)) {
					// TransferLocalRef hands the new object's local reference to this wrapper, so
					// the caller does not delete it.
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					// Creation is split into two steps: Start allocates and SetHandle binds the
					// new object to this wrapper, and only then does Finish run the Java
					// constructor. This order lets any callback made during construction find the
					// managed wrapper.
					JNIEnv.FinishCreateInstance (Handle, "()V");
					// Returning here stops the code below from creating a second, base-class Java
					// instance for the same wrapper.
					return;
				}

				// The lookup happens only on the first exact-type construction, and later
				// constructions reuse the cached ID.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// Same two-step creation as the subclass path, but driven by the cached class
				// reference and constructor ID.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Cached method ID for the Java getter behind ControllerAddress. It is zero until the
		/// property is first read.
		/// </summary>
		static IntPtr id_getControllerAddress;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='getControllerAddress' and count(parameter)=0]"
		public short ControllerAddress {
			// The JNI signature "()S" means the Java getter takes nothing and returns a Java
			// short. That is why this property is a 16-bit short, while SetControllerAddress below
			// passes an int.
			[Register ("getControllerAddress", "()S", "GetGetControllerAddressHandler")]
			get {
				// The ID is looked up lazily on the first read, so later reads skip the
				// reflection-style search.
				if (id_getControllerAddress == IntPtr.Zero)
					id_getControllerAddress = JNIEnv.GetMethodID (class_ref, "getControllerAddress", "()S");
				try {
					// Invokes the Java instance method on this object's own peer, so the result
					// reflects that Java object's current state.
					return JNIEnv.CallShortMethod (Handle, id_getControllerAddress);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached ID for getTTL. The getter and setter keep separate cache fields because they are
		/// different Java methods with different signatures.
		/// </summary>
		static IntPtr id_getTTL;
		/// <summary>
		/// Cached ID for setTTL(int). It stays zero until the TTL property is first assigned.
		/// </summary>
		static IntPtr id_setTTL_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='getTTL' and count(parameter)=0]"
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setTTL' and count(parameter)=1 and parameter[1][@type='int']]"
		public unsafe int TTL {
			// The getter maps to Java getTTL with signature "()I", a Java int. No conversion is
			// needed because C# int and Java int are both 32-bit signed.
			[Register ("getTTL", "()I", "GetGetTTLHandler")]
			get {
				if (id_getTTL == IntPtr.Zero)
					id_getTTL = JNIEnv.GetMethodID (class_ref, "getTTL", "()I");
				try {
					return JNIEnv.CallIntMethod (Handle, id_getTTL);
				} finally {
				}
			}
			// The setter maps to Java setTTL with signature "(I)V". It takes one int and returns
			// nothing.
			[Register ("setTTL", "(I)V", "GetSetTTL_IHandler")]
			set {
				if (id_setTTL_I == IntPtr.Zero)
					id_setTTL_I = JNIEnv.GetMethodID (class_ref, "setTTL", "(I)V");
				try {
					// A one-element JValue buffer on the stack carries the argument. It needs no
					// freeing, and it outlives the call because the Java method finishes before
					// the setter returns.
					JValue* __args = stackalloc JValue [1];
					// The value goes to Java unchanged. Nothing in this setter compares it with
					// MinTtl or MaxTtl, so any bounds are left to the Java side.
					__args [0] = new JValue (value);
					JNIEnv.CallVoidMethod (Handle, id_setTTL_I, __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached ID for associateDevice with signature "(IJZ)I": a Java int, a long and a boolean,
		/// returning an int.
		/// </summary>
		static IntPtr id_associateDevice_IJZ;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='associateDevice' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='long'] and parameter[3][@type='boolean']]"
		[Register ("associateDevice", "(IJZ)I", "")]
		public unsafe int AssociateDevice (int p0, long p1, bool p2)
		{
			// The lookup runs against class_ref, so the Java class is resolved on demand if no
			// earlier member has needed it.
			if (id_associateDevice_IJZ == IntPtr.Zero)
				id_associateDevice_IJZ = JNIEnv.GetMethodID (class_ref, "associateDevice", "(IJZ)I");
			try {
				// The three JValue slots must follow the Java parameter order exactly, because JNI
				// matches arguments by position and not by name.
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (p0);
				// p1 is a C# long, which JValue stores as a Java long, matching the J in the
				// signature.
				__args [1] = new JValue (p1);
				__args [2] = new JValue (p2);
				// The int the Java method returns is passed back as is, with no checking or
				// translation.
				return JNIEnv.CallIntMethod (Handle, id_associateDevice_IJZ, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for autoConnect with signature "(IJJI)V": int, long, long, int, returning
		/// nothing.
		/// </summary>
		static IntPtr id_autoConnect_IJJI;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='autoConnect' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='long'] and parameter[3][@type='long'] and parameter[4][@type='int']]"
		[Register ("autoConnect", "(IJJI)V", "")]
		public unsafe void AutoConnect (int p0, long p1, long p2, int p3)
		{
			if (id_autoConnect_IJJI == IntPtr.Zero)
				id_autoConnect_IJJI = JNIEnv.GetMethodID (class_ref, "autoConnect", "(IJJI)V");
			try {
				// Four slots in signature order. Swapping the two long arguments would still match
				// the signature, so such a mix-up would not fail at the JNI level.
				JValue* __args = stackalloc JValue [4];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				__args [2] = new JValue (p2);
				__args [3] = new JValue (p3);
				JNIEnv.CallVoidMethod (Handle, id_autoConnect_IJJI, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for cancelTransaction(int). killTransaction below has the same shape but binds
		/// a different Java method, so each keeps its own ID field.
		/// </summary>
		static IntPtr id_cancelTransaction_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='cancelTransaction' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("cancelTransaction", "(I)V", "")]
		public unsafe void CancelTransaction (int p0)
		{
			if (id_cancelTransaction_I == IntPtr.Zero)
				id_cancelTransaction_I = JNIEnv.GetMethodID (class_ref, "cancelTransaction", "(I)V");
			try {
				// The single int argument is passed to Java unchanged.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_cancelTransaction_I, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for connectBridge. The signature names android.bluetooth.BluetoothDevice, so
		/// only a wrapped Java BluetoothDevice can be passed.
		/// </summary>
		static IntPtr id_connectBridge_Landroid_bluetooth_BluetoothDevice_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='connectBridge' and count(parameter)=1 and parameter[1][@type='android.bluetooth.BluetoothDevice']]"
		[Register ("connectBridge", "(Landroid/bluetooth/BluetoothDevice;)V", "")]
		public unsafe void ConnectBridge (global::Android.Bluetooth.BluetoothDevice p0)
		{
			if (id_connectBridge_Landroid_bluetooth_BluetoothDevice_ == IntPtr.Zero)
				id_connectBridge_Landroid_bluetooth_BluetoothDevice_ = JNIEnv.GetMethodID (class_ref, "connectBridge", "(Landroid/bluetooth/BluetoothDevice;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// JValue built from a Java-object wrapper carries that wrapper's existing JNI
				// handle. No new reference is created, so there is nothing to delete afterwards,
				// unlike the string arguments further down.
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_connectBridge_Landroid_bluetooth_BluetoothDevice_, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for the no-argument disconnectBridge overload. The string overload below needs
		/// its own field because JNI tells overloads apart by signature.
		/// </summary>
		static IntPtr id_disconnectBridge;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='disconnectBridge' and count(parameter)=0]"
		[Register ("disconnectBridge", "()V", "")]
		public void DisconnectBridge ()
		{
			if (id_disconnectBridge == IntPtr.Zero)
				id_disconnectBridge = JNIEnv.GetMethodID (class_ref, "disconnectBridge", "()V");
			try {
				// With no parameters, the call takes no JValue array, so this method does not need
				// unsafe code.
				JNIEnv.CallVoidMethod (Handle, id_disconnectBridge);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for disconnectBridge(String). It shares the Java method name with the overload
		/// above but has a different signature, so it gets a separate method ID.
		/// </summary>
		static IntPtr id_disconnectBridge_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='disconnectBridge' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("disconnectBridge", "(Ljava/lang/String;)V", "")]
		public unsafe void DisconnectBridge (string p0)
		{
			if (id_disconnectBridge_Ljava_lang_String_ == IntPtr.Zero)
				id_disconnectBridge_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "disconnectBridge", "(Ljava/lang/String;)V");
			// A C# string cannot go to Java directly. NewString makes a Java string holding the
			// same characters and returns a local reference, which must be released once the call
			// is done.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				// The slot holds the raw handle of the new Java string, not the managed string.
				__args [0] = new JValue (native_p0);
				JNIEnv.CallVoidMethod (Handle, id_disconnectBridge_Ljava_lang_String_, __args);
			} finally {
				// Deleting in finally frees the Java string even if the Java call throws.
				// Otherwise local references would build up until control returns to Java, and the
				// local reference table has a limited size.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached ID for the static getAuthorizationCode, whose signature "(Ljava/lang/String;)J"
		/// takes a String and returns a Java long.
		/// </summary>
		static IntPtr id_getAuthorizationCode_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='getAuthorizationCode' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getAuthorizationCode", "(Ljava/lang/String;)J", "")]
		public static unsafe long GetAuthorizationCode (string p0)
		{
			// GetStaticMethodID is needed because the Java method is static. Looking it up as an
			// instance method would not find it.
			if (id_getAuthorizationCode_Ljava_lang_String_ == IntPtr.Zero)
				id_getAuthorizationCode_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getAuthorizationCode", "(Ljava/lang/String;)J");
			// The string argument is converted the same way as in the instance methods, and it is
			// freed in finally below.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// The call goes to class_ref rather than to Handle, so it works without a
				// MeshService instance.
				var __ret = JNIEnv.CallStaticLongMethod  (class_ref, id_getAuthorizationCode_Ljava_lang_String_, __args);
				return __ret;
			} finally {
				// The local reference to the Java string is released whether or not the Java call
				// threw.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached ID for the static getDeviceHashFromShortcode, which takes a String and returns a
		/// Java int.
		/// </summary>
		static IntPtr id_getDeviceHashFromShortcode_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='getDeviceHashFromShortcode' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getDeviceHashFromShortcode", "(Ljava/lang/String;)I", "")]
		public static unsafe int GetDeviceHashFromShortcode (string p0)
		{
			if (id_getDeviceHashFromShortcode_Ljava_lang_String_ == IntPtr.Zero)
				id_getDeviceHashFromShortcode_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getDeviceHashFromShortcode", "(Ljava/lang/String;)I");
			// The string round trip is the same as in GetAuthorizationCode: create a Java string,
			// pass its handle, delete it in finally.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// The Java int result is returned unchanged. Its meaning is left to the Java
				// method.
				var __ret = JNIEnv.CallStaticIntMethod  (class_ref, id_getDeviceHashFromShortcode_Ljava_lang_String_, __args);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached ID for the static getDeviceHashFromUuid, which takes a java.util.UUID wrapper
		/// rather than a System.Guid.
		/// </summary>
		static IntPtr id_getDeviceHashFromUuid_Ljava_util_UUID_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='getDeviceHashFromUuid' and count(parameter)=1 and parameter[1][@type='java.util.UUID']]"
		[Register ("getDeviceHashFromUuid", "(Ljava/util/UUID;)I", "")]
		public static unsafe int GetDeviceHashFromUuid (global::Java.Util.UUID p0)
		{
			if (id_getDeviceHashFromUuid_Ljava_util_UUID_ == IntPtr.Zero)
				id_getDeviceHashFromUuid_Ljava_util_UUID_ = JNIEnv.GetStaticMethodID (class_ref, "getDeviceHashFromUuid", "(Ljava/util/UUID;)I");
			try {
				JValue* __args = stackalloc JValue [1];
				// Unlike the string overloads, the UUID is already a Java object, so its handle is
				// passed directly and there is no local reference to clean up.
				__args [0] = new JValue (p0);
				var __ret = JNIEnv.CallStaticIntMethod  (class_ref, id_getDeviceHashFromUuid_Ljava_util_UUID_, __args);
				return __ret;
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for killTransaction(int). This is a separate Java method from
		/// cancelTransaction, even though both take one int.
		/// </summary>
		static IntPtr id_killTransaction_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='killTransaction' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("killTransaction", "(I)V", "")]
		public unsafe void KillTransaction (int p0)
		{
			if (id_killTransaction_I == IntPtr.Zero)
				id_killTransaction_I = JNIEnv.GetMethodID (class_ref, "killTransaction", "(I)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The int argument is passed to Java unchanged.
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_killTransaction_I, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for onBind. The Java return type android.os.IBinder becomes the managed
		/// IBinder interface after wrapping.
		/// </summary>
		static IntPtr id_onBind_Landroid_content_Intent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='onBind' and count(parameter)=1 and parameter[1][@type='android.content.Intent']]"
		[Register ("onBind", "(Landroid/content/Intent;)Landroid/os/IBinder;", "")]
		public override unsafe global::Android.OS.IBinder OnBind (global::Android.Content.Intent p0)
		{
			if (id_onBind_Landroid_content_Intent_ == IntPtr.Zero)
				id_onBind_Landroid_content_Intent_ = JNIEnv.GetMethodID (class_ref, "onBind", "(Landroid/content/Intent;)Landroid/os/IBinder;");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// TransferLocalRef makes the managed wrapper own the local reference returned by
				// Java. GetObject either reuses an existing wrapper for that Java object or
				// creates a new one of IBinder type.
				var __ret = global::Java.Lang.Object.GetObject<global::Android.OS.IBinder> (JNIEnv.CallObjectMethod  (Handle, id_onBind_Landroid_content_Intent_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for processMeshAdvert with signature
		/// "(Landroid/bluetooth/BluetoothDevice;[BI)Z": a device, a byte array and an int,
		/// returning a boolean.
		/// </summary>
		static IntPtr id_processMeshAdvert_Landroid_bluetooth_BluetoothDevice_arrayBI;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='processMeshAdvert' and count(parameter)=3 and parameter[1][@type='android.bluetooth.BluetoothDevice'] and parameter[2][@type='byte[]'] and parameter[3][@type='int']]"
		[Register ("processMeshAdvert", "(Landroid/bluetooth/BluetoothDevice;[BI)Z", "")]
		public unsafe bool ProcessMeshAdvert (global::Android.Bluetooth.BluetoothDevice p0, byte[] p1, int p2)
		{
			if (id_processMeshAdvert_Landroid_bluetooth_BluetoothDevice_arrayBI == IntPtr.Zero)
				id_processMeshAdvert_Landroid_bluetooth_BluetoothDevice_arrayBI = JNIEnv.GetMethodID (class_ref, "processMeshAdvert", "(Landroid/bluetooth/BluetoothDevice;[BI)Z");
			// Java cannot read a managed byte[] directly. NewArray makes a Java byte array with a
			// copy of p1's contents and returns a local reference to it.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			try {
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (p0);
				// The slot carries the handle of the copied Java array, so Java works on the copy
				// and not on p1 itself.
				__args [1] = new JValue (native_p1);
				__args [2] = new JValue (p2);
				// The Java boolean comes back as a C# bool and is returned after the finally block
				// has copied the array back.
				var __ret = JNIEnv.CallBooleanMethod  (Handle, id_processMeshAdvert_Landroid_bluetooth_BluetoothDevice_arrayBI, __args);
				return __ret;
			} finally {
				// This step copies the Java array back into p1, so any bytes Java changed in place
				// are visible to the caller. For example, if Java sets element 0 to 0, p1[0] is 0
				// afterwards. The local reference is then freed. Both steps are skipped when p1 is
				// null.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
			}
		}

		/// <summary>
		/// Cached ID for setAttentionPreAssociation with signature "(IZI)V": int, boolean, int,
		/// returning nothing.
		/// </summary>
		static IntPtr id_setAttentionPreAssociation_IZI;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setAttentionPreAssociation' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='boolean'] and parameter[3][@type='int']]"
		[Register ("setAttentionPreAssociation", "(IZI)V", "")]
		public unsafe void SetAttentionPreAssociation (int p0, bool p1, int p2)
		{
			if (id_setAttentionPreAssociation_IZI == IntPtr.Zero)
				id_setAttentionPreAssociation_IZI = JNIEnv.GetMethodID (class_ref, "setAttentionPreAssociation", "(IZI)V");
			try {
				// Three slots in Java parameter order. The bool in the middle becomes a Java
				// boolean.
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				__args [2] = new JValue (p2);
				JNIEnv.CallVoidMethod (Handle, id_setAttentionPreAssociation_IZI, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for setContinuousLeScanEnabled(boolean).
		/// </summary>
		static IntPtr id_setContinuousLeScanEnabled_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setContinuousLeScanEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setContinuousLeScanEnabled", "(Z)V", "")]
		public unsafe void SetContinuousLeScanEnabled (bool p0)
		{
			if (id_setContinuousLeScanEnabled_Z == IntPtr.Zero)
				id_setContinuousLeScanEnabled_Z = JNIEnv.GetMethodID (class_ref, "setContinuousLeScanEnabled", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_setContinuousLeScanEnabled_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for setControllerAddress(int). It is separate from the ControllerAddress
		/// getter, which reads back a Java short.
		/// </summary>
		static IntPtr id_setControllerAddress_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setControllerAddress' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setControllerAddress", "(I)V", "")]
		public unsafe void SetControllerAddress (int p0)
		{
			if (id_setControllerAddress_I == IntPtr.Zero)
				id_setControllerAddress_I = JNIEnv.GetMethodID (class_ref, "setControllerAddress", "(I)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The full int is passed. Any narrowing to the short that the getter returns is
				// left to the Java side.
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_setControllerAddress_I, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for setDeviceDiscoveryFilterEnabled(boolean).
		/// </summary>
		static IntPtr id_setDeviceDiscoveryFilterEnabled_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setDeviceDiscoveryFilterEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setDeviceDiscoveryFilterEnabled", "(Z)V", "")]
		public unsafe void SetDeviceDiscoveryFilterEnabled (bool p0)
		{
			if (id_setDeviceDiscoveryFilterEnabled_Z == IntPtr.Zero)
				id_setDeviceDiscoveryFilterEnabled_Z = JNIEnv.GetMethodID (class_ref, "setDeviceDiscoveryFilterEnabled", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_setDeviceDiscoveryFilterEnabled_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for setHandler. It takes an android.os.Handler wrapper, whose existing handle
		/// is passed to Java.
		/// </summary>
		static IntPtr id_setHandler_Landroid_os_Handler_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setHandler' and count(parameter)=1 and parameter[1][@type='android.os.Handler']]"
		[Register ("setHandler", "(Landroid/os/Handler;)V", "")]
		public unsafe void SetHandler (global::Android.OS.Handler p0)
		{
			if (id_setHandler_Landroid_os_Handler_ == IntPtr.Zero)
				id_setHandler_Landroid_os_Handler_ = JNIEnv.GetMethodID (class_ref, "setHandler", "(Landroid/os/Handler;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The Handler's own JNI handle goes to Java. The managed wrapper has to stay alive
				// for as long as Java code is meant to use it.
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_setHandler_Landroid_os_Handler_, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for setLeScanCallback. The "$" in the JNI signature marks LeScanCallback as a
		/// class nested inside BluetoothAdapter.
		/// </summary>
		static IntPtr id_setLeScanCallback_Landroid_bluetooth_BluetoothAdapter_LeScanCallback_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setLeScanCallback' and count(parameter)=1 and parameter[1][@type='android.bluetooth.BluetoothAdapter.LeScanCallback']]"
		[Register ("setLeScanCallback", "(Landroid/bluetooth/BluetoothAdapter$LeScanCallback;)V", "")]
		public unsafe void SetLeScanCallback (global::Android.Bluetooth.BluetoothAdapter.ILeScanCallback p0)
		{
			if (id_setLeScanCallback_Landroid_bluetooth_BluetoothAdapter_LeScanCallback_ == IntPtr.Zero)
				id_setLeScanCallback_Landroid_bluetooth_BluetoothAdapter_LeScanCallback_ = JNIEnv.GetMethodID (class_ref, "setLeScanCallback", "(Landroid/bluetooth/BluetoothAdapter$LeScanCallback;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// Any managed object implementing ILeScanCallback is passed by its Java peer
				// handle, so Java scan callbacks reach it through that peer.
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_setLeScanCallback_Landroid_bluetooth_BluetoothAdapter_LeScanCallback_, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for setMeshListeningMode with signature "(ZZ)V". It takes two Java booleans,
		/// in the same order as p0 and p1.
		/// </summary>
		static IntPtr id_setMeshListeningMode_ZZ;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setMeshListeningMode' and count(parameter)=2 and parameter[1][@type='boolean'] and parameter[2][@type='boolean']]"
		[Register ("setMeshListeningMode", "(ZZ)V", "")]
		public unsafe void SetMeshListeningMode (bool p0, bool p1)
		{
			if (id_setMeshListeningMode_ZZ == IntPtr.Zero)
				id_setMeshListeningMode_ZZ = JNIEnv.GetMethodID (class_ref, "setMeshListeningMode", "(ZZ)V");
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod (Handle, id_setMeshListeningMode_ZZ, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for setNetworkPassPhrase(String).
		/// </summary>
		static IntPtr id_setNetworkPassPhrase_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setNetworkPassPhrase' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setNetworkPassPhrase", "(Ljava/lang/String;)V", "")]
		public unsafe void SetNetworkPassPhrase (string p0)
		{
			if (id_setNetworkPassPhrase_Ljava_lang_String_ == IntPtr.Zero)
				id_setNetworkPassPhrase_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setNetworkPassPhrase", "(Ljava/lang/String;)V");
			// The passphrase becomes a temporary Java string, which is deleted in finally once the
			// call returns or throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				JNIEnv.CallVoidMethod (Handle, id_setNetworkPassPhrase_Ljava_lang_String_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached ID for setNextDeviceId(int). Nothing here checks the value against
		/// MinAssignableDeviceId or MaxDeviceId.
		/// </summary>
		static IntPtr id_setNextDeviceId_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setNextDeviceId' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setNextDeviceId", "(I)V", "")]
		public unsafe void SetNextDeviceId (int p0)
		{
			if (id_setNextDeviceId_I == IntPtr.Zero)
				id_setNextDeviceId_I = JNIEnv.GetMethodID (class_ref, "setNextDeviceId", "(I)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_setNextDeviceId_I, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for setResendInterval with signature "(J)V". The argument is a 64-bit Java
		/// long.
		/// </summary>
		static IntPtr id_setResendInterval_J;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setResendInterval' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("setResendInterval", "(J)V", "")]
		public unsafe void SetResendInterval (long p0)
		{
			if (id_setResendInterval_J == IntPtr.Zero)
				id_setResendInterval_J = JNIEnv.GetMethodID (class_ref, "setResendInterval", "(J)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The long is passed unchanged. No check against MinResendIntervalTimeMs or
				// MaxResendIntervalTimeMs happens in this wrapper.
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_setResendInterval_J, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached ID for setRetryCount(int). The int goes to Java without comparison to MinRetries
		/// or MaxRetries.
		/// </summary>
		static IntPtr id_setRetryCount_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService']/method[@name='setRetryCount' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setRetryCount", "(I)V", "")]
		public unsafe void SetRetryCount (int p0)
		{
			if (id_setRetryCount_I == IntPtr.Zero)
				id_setRetryCount_I = JNIEnv.GetMethodID (class_ref, "setRetryCount", "(I)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_setRetryCount_I, __args);
			} finally {
			}
		}
		
		// Metadata.xml XPath class reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService.LocalBinder']"
		[global::Android.Runtime.Register ("com/csr/mesh/MeshService$LocalBinder", DoNotGenerateAcw=true)]
		public class LocalBinder : global::Android.OS.Binder {
			/// <summary>
			/// Caches LocalBinder's own Java class reference, separate from the outer class's
			/// field, because the two wrappers bind different Java classes.
			/// </summary>
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					// The "$" in the class name addresses the nested Java class LocalBinder inside
					// MeshService.
					return JNIEnv.FindClass ("com/csr/mesh/MeshService$LocalBinder", ref java_class_handle);
				}
			}

			/// <summary>
			/// Points the base wrapper at the nested Java binder class instead of the plain Android
			/// Binder class.
			/// </summary>
			protected override global::System.IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// The nested type is compared against GetType() in the Service getter to choose
			/// between virtual and nonvirtual dispatch.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (MeshService.LocalBinder); }
			}

			/// <summary>
			/// Wraps an existing Java LocalBinder. It is protected, so only this type and its
			/// subclasses can use it.
			/// </summary>
			protected LocalBinder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Cached ID for the Java constructor that takes a MeshService. It is filled only on
			/// the exact-type path.
			/// </summary>
			static IntPtr id_ctor_Lcom_csr_mesh_MeshService_;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService.LocalBinder']/constructor[@name='MeshService.LocalBinder' and count(parameter)=1 and parameter[1][@type='com.csr.mesh.MeshService']]"
			[Register (".ctor", "(Lcom/csr/mesh/MeshService;)V", "")]
			public unsafe LocalBinder (global::Com.Csr.Mesh.MeshService __self) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// If a Java peer is already attached, it is kept and no new Java binder is
				// created.
				if (Handle != IntPtr.Zero)
					return;

				try {
					// The argument array is built before the branch because both the subclass path
					// and the exact-type path pass __self to Java.
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (__self);
					// A managed subclass gets a Java instance of its own Java type, so that Java
					// calls to its overrides land in managed code.
					if (GetType () != typeof (LocalBinder)) {
						// The constructor signature is built from the JNI name of the type that
						// declares the runtime subclass. For a subclass nested in a type whose JNI
						// name is N, it becomes "(LN;)V".
						SetHandle (
								JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";)V", __args),
								JniHandleOwnership.TransferLocalRef);
						// The Java constructor runs only after SetHandle has bound the new object
						// to this wrapper, and it is given the same signature and arguments.
						JNIEnv.FinishCreateInstance (Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";)V", __args);
						// Returning here stops a second, base-class instance from being created
						// for the same wrapper.
						return;
					}

					// Looked up once, then reused by every later exact-type construction.
					if (id_ctor_Lcom_csr_mesh_MeshService_ == IntPtr.Zero)
						id_ctor_Lcom_csr_mesh_MeshService_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/csr/mesh/MeshService;)V");
					SetHandle (
							JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_csr_mesh_MeshService_, __args),
							JniHandleOwnership.TransferLocalRef);
					// Runs the Java constructor with __self as its only argument, after the object
					// has been bound to this wrapper.
					JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_csr_mesh_MeshService_, __args);
				} finally {
				}
			}

			/// <summary>
			/// Holds the delegate that Java uses to call the managed Service getter. It is created
			/// once and then reused.
			/// </summary>
			static Delegate cb_getService;
	#pragma warning disable 0169
			/// <summary>
			/// The Register attribute on the Service getter names this method, so the runtime calls
			/// it when it needs to route Java getService calls into managed code.
			/// </summary>
			static Delegate GetGetServiceHandler ()
			{
				// Wraps n_GetService once, so every later request returns the same delegate
				// object.
				if (cb_getService == null)
					cb_getService = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetService);
				return cb_getService;
			}

			/// <summary>
			/// Entry point for Java calls to getService: it receives the JNI environment and the
			/// Java object, then answers with a JNI handle.
			/// </summary>
			static IntPtr n_GetService (IntPtr jnienv, IntPtr native__this)
			{
				// DoNotTransfer leaves the incoming reference with Java, because the caller still
				// owns it. The call either finds the existing managed wrapper or makes one.
				Com.Csr.Mesh.MeshService.LocalBinder __this = global::Java.Lang.Object.GetObject<Com.Csr.Mesh.MeshService.LocalBinder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// This reads the managed Service property, so a subclass override decides the
				// result, and then returns a new local handle that Java takes over.
				return JNIEnv.ToLocalJniHandle (__this.Service);
			}
	#pragma warning restore 0169

			/// <summary>
			/// Cached ID for the virtual getService call used when the runtime type is exactly
			/// LocalBinder.
			/// </summary>
			static IntPtr id_getService;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.csr.mesh']/class[@name='MeshService.LocalBinder']/method[@name='getService' and count(parameter)=0]"
			public virtual unsafe global::Com.Csr.Mesh.MeshService Service {
				// Binds the getter to Java getService and names the handler factory, so Java can
				// call a managed override of this property.
				[Register ("getService", "()Lcom/csr/mesh/MeshService;", "GetGetServiceHandler")]
				get {
					// The lookup runs only on the first read of the property.
					if (id_getService == IntPtr.Zero)
						id_getService = JNIEnv.GetMethodID (class_ref, "getService", "()Lcom/csr/mesh/MeshService;");
					try {

						// On exactly LocalBinder, a normal virtual call is enough. A subclass's
						// Java getService calls back into managed code, so a base call made
						// virtually would come straight back to the override. The else branch
						// therefore calls the Java LocalBinder's own getService nonvirtually, and
						// it looks that method up on each call instead of caching it.
						if (GetType () == ThresholdType)
							return global::Java.Lang.Object.GetObject<Com.Csr.Mesh.MeshService> (JNIEnv.CallObjectMethod (Handle, id_getService), JniHandleOwnership.TransferLocalRef);
						else
							return global::Java.Lang.Object.GetObject<Com.Csr.Mesh.MeshService> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getService", "()Lcom/csr/mesh/MeshService;")), JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}
		}
	}
}
