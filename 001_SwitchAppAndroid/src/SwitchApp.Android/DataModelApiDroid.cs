using SwitchApp.CSR;

[assembly: Xamarin.Forms.Dependency(typeof(SwitchApp.Droid.DataModelApiDroid))]
namespace SwitchApp.Droid
{
    /// <summary>
    /// Block data of the shared DeviceInfoProtocol, sent by CSR's data model
    /// </summary>
    public class DataModelApiDroid : IDataModelApi
    {
        public int SendData(int deviceId, byte[] data, bool acknowledged)
        {
            return Com.Csr.Mesh.DataModelApi.SendData(deviceId, data, acknowledged);
        }
    }
}
