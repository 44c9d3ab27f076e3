/*
 * Client packet whose only payload is the device token string, sent under the IOSDEVICETOKEN type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class IOSDeviceTokenPacket : Packet
    {
        public string DeviceToken;

        public override PacketType Type { get { return PacketType.IOSDEVICETOKEN; } }

        public override void Write(PacketWriter w)
        {
            w.Write(DeviceToken);
        }
    }
}
