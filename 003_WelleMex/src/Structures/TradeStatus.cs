namespace WelleMex.Structures
{
    /// <summary>
    /// Canceled is 0, so an unset TradeStatus reads as Canceled.
    /// </summary>
    public enum TradeStatus
    {
        Canceled,
        Changed,
        Accepted,
        Confirmed
    }
}
