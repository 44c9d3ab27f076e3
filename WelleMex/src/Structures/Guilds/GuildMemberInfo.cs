/*
 * Serializes one guild member: name, rank, two dates, server name, online flag and three
 * appearance shorts. Read takes the fields in the same order that Write emits them.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;
using System;

namespace WelleMex.Structures.Guilds {
    public class GuildMemberInfo {
        public string Name { get; set; }
        public GuildRank Rank { get; set; }
        public DateTime JoinDate { get; set; }
        public DateTime LastOnline { get; set; }
        public string ServerName { get; set; }
        public bool Online { get; set; }
        public short Skin { get; set; }
        public short Mask1 { get; set; }
        public short Mask2 { get; set; }

        public override int GetHashCode() {
            // Skin, Mask1 and Mask2 are left out of the hash, so appearance changes do not alter
            // it.
            return ((((((17 * 23) + Name.GetHashCode()) * 23 + Rank.GetHashCode()) * 23 + JoinDate.GetHashCode()) * 23 + LastOnline.GetHashCode()) * 23 + ServerName.GetHashCode()) * 23 + Online.GetHashCode();
        }

        public void Write(ByteWriter w) {
            w.WriteString8(Name);
            // Rank travels as a single byte.
            w.Write((byte)Rank);
            w.Write(JoinDate);
            w.Write(LastOnline);
            w.WriteString8(ServerName);
            w.Write(Online);
            w.Write(Skin);
            w.Write(Mask1);
            w.Write(Mask2);
        }

        /// <summary>
        /// Any field added to Write needs a matching read at the same position here.
        /// </summary>
        public void Read(ByteReader r) {
            Name = r.ReadString8();
            Rank = (GuildRank)r.ReadByte();
            JoinDate = r.ReadDateTime();
            LastOnline = r.ReadDateTime();
            ServerName = r.ReadString8();
            Online = r.ReadBool();
            Skin = r.ReadInt16();
            Mask1 = r.ReadInt16();
            Mask2 = r.ReadInt16();
        }
    }
}
