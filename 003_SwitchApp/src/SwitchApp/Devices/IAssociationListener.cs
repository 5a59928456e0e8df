/*
 * Association callbacks keyed by UUID hash: a device seen with its signal strength, its
 * appearance, progress, and the final outcome.
 */
using System;
namespace SwitchApp.Devices
{
    public interface IAssociationListener
    {
        void newUuid(String uuid, int uuidHash, int rssi, int ttl);

        void newAppearance(int uuidHash, Byte[] appearance, String shortName);

        void deviceAssociated(Boolean success, String message, int uuidHash);

        void associationProgress(int _progress, int uuidHash);
    }
}
