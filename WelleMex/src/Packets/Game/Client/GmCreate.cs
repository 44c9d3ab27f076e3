/*
 * Carries an ObjectId and a CharacterType, both sent as varints. The short type is widened on
 * write and narrowed back on read, so any short value written round-trips unchanged.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmCreate : GmPacket
    {
        public int ObjectId;
        public short CharacterType;

        public override GmPacketType Type => GmPacketType.Create;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(ObjectId);
            w.WriteVarint(CharacterType);
        }

        public override void Read(ByteReader r)
        {
            ObjectId = r.ReadVarint();
            CharacterType = (short) r.ReadVarint();
        }
    }
}
