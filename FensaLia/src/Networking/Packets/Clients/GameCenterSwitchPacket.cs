/*
 * Client packet whose only payload is a Game Center id string, sent under the GCSWITCH type.
 */
using FensaLia.Main;
using FensaLia.Networking.Packets.Utils;
using System;

namespace FensaLia.Networking.Packets.Clients
{
    public class GameCenterSwitchPacket : Packet
    {
        public string gcId;

        public override PacketType Type { get { return PacketType.GCSWITCH; } }

        public override void Write(PacketWriter w)
        {
            w.Write(gcId);
        }
    }
}
