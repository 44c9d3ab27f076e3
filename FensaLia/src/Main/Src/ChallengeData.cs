/*
 * Holds a challenge's Id, Tier and Value, read from and written back to colon-separated text:
 * "3:1:500" gives Id 3, Tier 1, Value 500.
 */
namespace FensaLia.Main.Src
{
    public struct ChallengeData
    {
        public byte Id;
        public byte Tier;
        public int Value;

        public ChallengeData(string Value)
        {
            string[] parsed = Value.Split(':');

            Id = byte.Parse(parsed[0]);
            Tier = byte.Parse(parsed[1]);
            this.Value = int.Parse(parsed[2]);
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}:{2}", Id, Tier, Value);
        }
    }
}
