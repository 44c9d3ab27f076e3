/*
 * Serializes a guild's name, creation date and member list through ByteWriter and ByteReader. Read
 * takes the fields in exactly the order Write emits them: a length-prefixed name, a date, an int32
 * member count, then each member's own encoding.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;
using System;
using System.Collections.Generic;

namespace WelleMex.Structures.Guilds {
    public class GuildInfo {
        public string Name { get; set; }
        public DateTime CreationDate { get; set; }
        public List<GuildMemberInfo> Members { get; set; }

        /// <summary>
        /// The hash covers the name, the date and each member's Online flag and ServerName, so
        /// other member changes, such as a new rank, leave it unchanged.
        /// </summary>
        public override int GetHashCode() {
            int hash = 17;

            hash = hash * 23 + Name.GetHashCode();
            hash = hash * 23 + CreationDate.GetHashCode();
            foreach (var member in Members) {
                hash = hash * 23 + member.Online.GetHashCode();
                hash = hash * 23 + member.ServerName.GetHashCode();
            }

            return hash;
        }

        public void Write(ByteWriter w) {
            w.WriteString8(Name);
            w.Write(CreationDate);
            w.Write(Members.Count);
            foreach (var member in Members)
                member.Write(w);
        }


        public void Read(ByteReader r) {
            Name = r.ReadString8();
            CreationDate = r.ReadDateTime();
            Members = new List<GuildMemberInfo>();
            int length = r.ReadInt32();
            for (int i = 0; i < length; i++) {
                GuildMemberInfo member = new GuildMemberInfo();
                member.Read(r);
                Members.Add(member);
            }
        }
    }

}
