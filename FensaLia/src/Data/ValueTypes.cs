/*
 * Byte-sized tag for a stored value's kind: String 0, Int 1, Bool 2, Float 3.
 */
namespace FensaLia.Data;

public enum ValueTypes : byte
{
    String,
    Int,
    Bool,
    Float
}
