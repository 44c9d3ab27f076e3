/*
 * Mutable value type pairing a string id with an integer cost.
 */
namespace FensaLia.Main.Src.GameObjects
{
    public struct BoughtItem
    {
        public string Id;
        public int Cost;
    }
}
