/*
 * Carries the result of authentication: a success flag followed, only on success, by an AuthInfo
 * block. AuthInfo.Write and AuthInfo.Read lay out the account's email, username, locked and muted
 * player ids, challenges, unlocked characters, essences, discovered essence types, packages and
 * purchased package ids in one fixed order. The two methods mirror each other, so a field added to
 * one must be added at the same position in the other.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Tools;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Structures;
using JalbeVia.Data.Attainments.SaveData;
using JalbeVia.Data.Attainments;

namespace WelleMex.Packets.WebServer
{
    public class WbAuthResp : WbPacket
    {
        public bool Success;
        public AuthInfo Info;

        public override WbPacketType Type
        {
            get { return WbPacketType.AuthResp; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Success);
            // On failure nothing follows the flag, so the receiver must not read Info.
            if (Success)
                Info.Write(w);
        }

        public override void Read(ByteReader r)
        {
            Success = r.ReadBool();
            // When Success is false, Info is left as it was, which for a new packet is the default
            // AuthInfo with null members.
            if (Success)
            {
                Info = new AuthInfo();
                Info.Read(r);
            }
        }
    }

    public struct AuthInfo
    {
        public string Email { get; set; }
        public string Username { get; set; }
        public long[] LockedPlayers { get; set; }
        public long[] MutedPlayers { get; set; }
        public ChallengeInfo[] Challenges { get; set; }
        public short[] UnlockedCharacters { get; set; }
        public Essence[] Essences { get; set; }
        public byte EssenceSlotCount { get; set; }
        public HashSet<EssenceType> DiscoveredEssences { get; set; }
        public PackageProduct[] Packages { get; set; }
        public HashSet<int> PurchasedPackages { get; set; }
        public Attainment[] Attainments { get; set; }
        public AttainmentSaveData[] AttainmentsSaveData { get; set; }
        public int Gold { get; set; }
        public int Platinum { get; set; }
        public List<short> Emotes { get; set; }
        public List<short> TitlesUnlocked { get; set; }
        public Dictionary<short, byte> EssenceRewardClaimCount { get; set; }

        /// <summary>
        /// Marked obsolete, so callers get a compiler warning; the layout it writes must still
        /// match Read below.
        /// </summary>
        [Obsolete]
        public void Write(ByteWriter w)
        {
            w.WriteString8(Email);
            w.WriteString8(Username);

            // Locked, muted and challenge counts are four-byte ints, unlike the single-byte counts
            // used from unlocked characters onward.
            w.Write(LockedPlayers.Length);
            foreach (long i in LockedPlayers)
                w.Write(i);

            w.Write(MutedPlayers.Length);
            foreach (long i in MutedPlayers)
                w.Write(i);

            w.Write(Challenges.Length);
            for (int i = 0; i < Challenges.Length; i++)
                Challenges[i].Write(w);

            // The byte cast limits this and the following lists to 255 entries for Read to size
            // them correctly.
            w.Write((byte)UnlockedCharacters.Length);
            for (int i = 0; i < UnlockedCharacters.Length; i++)
                w.Write(UnlockedCharacters[i]);

            w.Write((byte)Essences.Length);
            for (int i = 0; i < Essences.Length; i++)
                Essences[i].Write(w);

            // Essence types go out as shorts in the set's enumeration order, which does not matter
            // because Read collects them back into a set.
            w.Write((byte)DiscoveredEssences.Count);
            foreach (EssenceType i in DiscoveredEssences)
                w.Write((short)i);

            w.Write((byte)Packages.Length);
            foreach (PackageProduct p in Packages)
                p.Write(w);

            w.Write((byte)PurchasedPackages.Count);
            foreach (int i in PurchasedPackages)
                w.Write(i);
        }

        [Obsolete]
        public void Read(ByteReader r)
        {
            Email = r.ReadString8();
            Username = r.ReadString8();

            // Each count is read before its elements, and the list becomes an array once it is
            // filled.
            int lockedCount = r.ReadInt32();
            var locked = new List<long>();
            for (int i = 0; i < lockedCount; i++)
                locked.Add(r.ReadInt64());
            LockedPlayers = locked.ToArray();

            int mutedCount = r.ReadInt32();
            var muted = new List<long>();
            for (int i = 0; i < mutedCount; i++)
                muted.Add(r.ReadInt64());
            MutedPlayers = muted.ToArray();

            int challengeCount = r.ReadInt32();
            var challenges = new List<ChallengeInfo>();
            for (int i = 0; i < challengeCount; i++)
            {
                var info = new ChallengeInfo();
                info.Read(r);
                challenges.Add(info);
            }
            Challenges = challenges.ToArray();

            // The array length comes straight from the one-byte count, matching the byte-sized
            // prefix Write produced.
            UnlockedCharacters = new short[r.ReadByte()];
            for (int i = 0; i < UnlockedCharacters.Length; i++)
                UnlockedCharacters[i] = r.ReadInt16();

            Essences = new Essence[r.ReadByte()];
            for (int i = 0; i < Essences.Length; i++)
            {
                var essence = new Essence();
                essence.Read(r);
                Essences[i] = essence;
            }

            // Duplicate ids in the stream collapse into one entry, because HashSet.Add ignores
            // repeats.
            DiscoveredEssences = new HashSet<EssenceType>();
            var discoveredCount = r.ReadByte();
            for (int i = 0; i < discoveredCount; i++)
                DiscoveredEssences.Add((EssenceType)r.ReadInt16());

            var packageCount = r.ReadByte();
            Packages = new PackageProduct[packageCount];
            for (int i = 0; i < Packages.Length; i++)
            {
                var package = new PackageProduct();
                package.Read(r);
                Packages[i] = package;
            }

            // Purchased package ids are four-byte ints after a one-byte count, the same shape
            // Write uses.
            var purchasedCount = r.ReadByte();
            PurchasedPackages = new HashSet<int>();
            for (int i = 0; i < purchasedCount; i++)
                PurchasedPackages.Add(r.ReadInt32());
        }
    }
}
