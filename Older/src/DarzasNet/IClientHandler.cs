namespace DarzasNet
{
    /// <summary>
    /// What a DarzasClient reports to: errors to log, a connection lost without Disconnect, and
    /// bytes ready to Read.
    /// </summary>
    public interface IClientHandler
    {
        void Log(object obj);
        void LostConnection();
        void DataAvailable();
    }
}
