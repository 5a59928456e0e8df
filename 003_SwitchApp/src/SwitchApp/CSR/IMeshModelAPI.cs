using System;

namespace SwitchApp.CSR
{
    /// <summary>
    /// Interface for Mesh Model API to be implemented.
    /// </summary>
    public interface IMeshModelApi
    {
        /// <summary>
        /// Used to set network pass phrase.
        /// </summary>
        /// <param name="password">Password to be set.</param>
        void SetNetworkPassPhrase(String password);

        /// <summary>
        /// Used to associate device.
        /// </summary>
        /// <param name="uuidHash">Hash of device UUID.</param>
        /// <param name="authorizationCode">Authorization code for association.</param>
        /// <param name="authorizationCodeKnown">Boolean specifying is authorization known.</param>
        /// <param name="shortName">Short name for the associated device.</param>
        void AssociateDevice(int uuidHash, long authorizationCode, Boolean authorizationCodeKnown, String shortName);

        /// <summary>
        /// Used to enable and disable device discovery filter.
        /// </summary>
        /// <param name="enabled">Boolean specifying is discovery filter enabled.</param>
        void SetDeviceDiscoveryFilterEnabled(Boolean enabled);

        /// <summary>
        /// Used to disconnect bridge.
        /// </summary>
        void DisconnectBridge();

        /// <summary>
        /// Used to connect bridge.
        /// </summary>
        void ConnectBridge();

        /// <summary>
        /// Used to set enable or disable LE scanning.
        /// </summary>
        /// <param name="enabled">Boolean specifying is device scanning enabled.</param>
        void SetContinuousLeScanEnabled(Boolean enabled);
    }
}
