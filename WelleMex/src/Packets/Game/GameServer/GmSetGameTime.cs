/*
 * Sets the game time to one float, GameTime, written with Write and read with ReadFloat. Nothing
 * else is in the payload.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmSetGameTime : GmPacket
    {
        public float GameTime;
        public override GmPacketType Type => GmPacketType.SetGameTime;

        public override void Write(ByteWriter w)
        {
            w.Write(GameTime);
        }

        public override void Read(ByteReader r)
        {
            GameTime = r.ReadFloat();
        }
    }
}
