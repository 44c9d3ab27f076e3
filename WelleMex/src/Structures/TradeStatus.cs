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
        Confirmed,

        // Names the trade menu sends: Finished when it cancels the trade, Selected when the
        // offered items change.
        Finished = Canceled,
        Selected = Changed
    }
}
