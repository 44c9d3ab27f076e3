/*
 * Edits the essence at Index. A Drop flag decides whether an EssenceType varint follows it.
 */
using System;
using JalbeVia.Data;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmEditEssence : GmPacket
    {
        public int Index;
        public bool Drop;
        public EssenceType EssenceType;

        public override GmPacketType Type => GmPacketType.EditEssence;

        public override void Read(ByteReader r)
        {
            Index = r.ReadVarint();
            Drop = r.ReadBool();
            // The type is on the wire only when Drop is false. When Drop is true, EssenceType
            // keeps whatever value the object already held.
            if(!Drop)
                EssenceType = (EssenceType) r.ReadVarint();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Index);
            w.Write(Drop);
            if (!Drop)
            {
                w.WriteVarint((int) EssenceType);   
            }
        }
    }
}
