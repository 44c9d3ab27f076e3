/*
 * Keeps three attainments (easy, medium, hard), a next reset time and an id, and turns them into a
 * Base64 string and back. Write and Read stream the fields in one fixed order, and the static
 * buffer helpers wrap that same order in a MemoryStream. Any change to the field order must
 * therefore be made in every reader and writer together.
 */
using JalbeVia.Data.Attainments;
using JalbeVia.Tools;
using System;
using System.IO;

namespace JalbeVia.Structures
{
    public class DailyGold
    {
        /// <summary>
        /// Maps the codes -1, -2 and -3 to the easy, medium and hard attainments. Any other code
        /// throws in both get and set, so index 1 does not reach EasyAttainment.
        /// </summary>
        public Attainment this[short type]
        {
            get
            {
                switch (type)
                {
                    case -1:
                        return this.EasyAttainment;
                    case -2:
                        return this.MediumAttainment;
                    case -3:
                        return this.HardAttainment;
                    default:
                        throw new IndexOutOfRangeException("Indexes should only be -1, -2 or -3");
                }
            }
            set
            {
                switch (type)
                {
                    case -1:
                        this.EasyAttainment = value;
                        break;
                    case -2:
                        this.MediumAttainment = value;
                        break;
                    case -3:
                        this.HardAttainment = value;
                        break;
                    default:
                        throw new IndexOutOfRangeException("Indexes should only be -1, -2 or -3");
                }
            }
        }

        public Attainment EasyAttainment { get; set; }
        public Attainment MediumAttainment { get; set; }
        public Attainment HardAttainment { get; set; }
        public DateTime NextReset { get; set; }
        public string Id;

        /// <summary>
        /// Writes Id, then easy, medium and hard, then NextReset. Each attainment must be set
        /// beforehand, since calling Write on a null one throws.
        /// </summary>
        public void Write(ByteWriter w)
        {
            w.WriteString8(this.Id);
            this.EasyAttainment.Write(w);
            this.MediumAttainment.Write(w);
            this.HardAttainment.Write(w);
            w.Write(this.NextReset);
        }

        /// <summary>
        /// Creates fresh attainments before reading, so it needs no prior setup and replaces any
        /// existing ones.
        /// </summary>
        public void Read(ByteReader r)
        {
            this.Id = r.ReadString8();
            this.EasyAttainment = new Attainment();
            this.EasyAttainment.Read(r);
            this.MediumAttainment = new Attainment();
            this.MediumAttainment.Read(r);
            this.HardAttainment = new Attainment();
            this.HardAttainment.Read(r);
            this.NextReset = r.ReadDateTime();
        }

        /// <summary>
        /// A null object gives null rather than an empty string, and ReadFromBuffer maps that back
        /// to null.
        /// </summary>
        public static string WriteToBuffer(DailyGold dailyGold)
        {
            if (dailyGold == null)
                return null;

            using (MemoryStream ms = new MemoryStream())
            using (ByteWriter w = new ByteWriter(ms))
            {
                dailyGold.Write(w);

                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static DailyGold ReadFromBuffer(string buffer)
        {
            // Null or empty input gives null. Text that is not valid Base64 makes
            // Convert.FromBase64String throw a FormatException.
            if(string.IsNullOrEmpty(buffer))
                return null;

            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(buffer)))
            using (ByteReader r = new ByteReader(ms))
            {
                DailyGold dailyGold = new DailyGold()
                {
                    EasyAttainment = new Attainment(),
                    MediumAttainment = new Attainment(),
                    HardAttainment = new Attainment()
                };
                
                // Follows the same field order as Read, step by step.
                dailyGold.Id = r.ReadString8();
                dailyGold.EasyAttainment.Read(r);
                dailyGold.MediumAttainment.Read(r);
                dailyGold.HardAttainment.Read(r);
                dailyGold.NextReset = r.ReadDateTime();

                return dailyGold;
            }
        }
    }
}
