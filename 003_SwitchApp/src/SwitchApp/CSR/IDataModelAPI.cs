namespace SwitchApp.CSR
{
    /// <summary>
    /// Interface for data model API to be implemented.
    /// </summary>
    public interface IDataModelApi
    {
        /// <summary>
        ///  Used to send data.
        /// </summary>
        /// <returns>
        /// Return transactionId.
        /// </returns>
        int SendData(int deviceId, byte[] data, bool acknowledged);
    }
}
