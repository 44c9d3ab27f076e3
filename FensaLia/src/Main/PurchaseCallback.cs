/*
 * Declares a two-value purchase result and a void delegate that receives one.
 */
namespace FensaLia.Main
{
    public enum PurchaseStatus
    {
        Success,
        Failed,
    }

    public delegate void PurchaseCallback(PurchaseStatus Status);
}
