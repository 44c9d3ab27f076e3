/*
 * Updates max health, health and shield, held as shorts but sent as varints.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmHealthUpdate : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.HealthUpdate; } }
        
        public short MaxHealth;
        public short Health;
        public short Shield;
        
        public override void Write(ByteWriter w)
        {
            w.WriteVarint(MaxHealth);
            w.WriteVarint(Health);
            w.WriteVarint(Shield);
        }

        public override void Read(ByteReader r)
        {
            // Decoded ints are narrowed to short, so values outside −32768..32767 wrap.
            MaxHealth = (short) r.ReadVarint();
            Health = (short) r.ReadVarint();
            Shield = (short) r.ReadVarint();
        }
    }
}
