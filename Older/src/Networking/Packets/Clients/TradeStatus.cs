namespace FensaLia.Networking.Packets.Clients
{
    /// <summary>
    /// The outcome a TradeResultPacket carries, one byte; Canceled is zero.
    /// </summary>
    public enum TradeStatus : byte
    {
        Canceled, Accepted
    }
}
