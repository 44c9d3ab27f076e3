/*
 * Pairs a boxed value, Obj, with a ValueTypes tag naming its kind.
 */
namespace FensaLia.Data;

public struct SavableData
{
    public ValueTypes Type;
    public object Obj;
}
