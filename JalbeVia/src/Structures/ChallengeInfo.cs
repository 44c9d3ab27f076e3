/*
 * Holds a challenge id, tier and value, read either from colon-separated text or from a binary
 * stream through ByteWriter and ByteReader.
 */
using JalbeVia.Data;
using JalbeVia.Tools;
using System;

namespace JalbeVia.Structures
{
    public struct ChallengeInfo
    {
        public Challenge Id { get; set; }
        public int Value { get; set; }
        public byte Tier { get; set; }

        /// <summary>
        /// Text is id:tier:value, so "3:1:50" gives Id 3, Tier 1, Value 50; fewer than three parts
        /// throws on the missing index.
        /// </summary>
        public ChallengeInfo(string value)
        {
            string[] args = value.Split(':');

            Id = (Challenge) byte.Parse(args[0]);
            Tier = byte.Parse(args[1]);
            Value = int.Parse(args[2]);
        }

        /// <summary>
        /// Binary order is id, value, tier, which differs from the text order; Read must keep the
        /// same order.
        /// </summary>
        public void Write(ByteWriter w)
        {
            w.Write((byte)Id);
            w.Write(Value);
            w.Write(Tier);
        }

        public void Read(ByteReader r)
        {
            Id = (Challenge)r.ReadByte();
            Value = r.ReadInt32();
            Tier = r.ReadByte();
        }
    }
}
