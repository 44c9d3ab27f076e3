/*
 * Eleven value kinds, numbered by default from Byte at 0 to Marks at 10.
 */
namespace WelleMex.Packets
{
    public enum DataType
    {
        Byte,
        Short,
        Int,
        Long,
        String,
        Item,
        Point,
        Color,
        StatusEffect,
        Float,
        Marks
    }
}
