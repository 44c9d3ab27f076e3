/*
 * Carries one Tether and leaves the payload format to the Tether's own Write and Read. Read always
 * creates a new instance first.
 */
using JalbeVia.Tools;
using WelleMex.Structures;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUpdateTether : GmPacket
    {
        public Tether Tether;
        public override GmPacketType Type => GmPacketType.UpdateTether;

        public override void Write(ByteWriter w)
        {
            Tether.Write(w);
        }

        public override void Read(ByteReader r)
        {
            Tether = new Tether();
            Tether.Read(r);
        }
    }
}
