/*
 * Byte-backed trade outcome: Canceled is zero and Accepted is one.
 */
using FensaLia.Main.Src.GameObjects;

namespace FensaLia.Main.Src.Menus
{
    public enum TradeStatus : byte
    {
        Canceled, Accepted
    }
}
