using System;

namespace DarzasNet
{
    /// <summary>
    /// A platform's socket to the game server, as the client drives it: Initialize with the
    /// address, Connect, then Send; incoming bytes are announced to the Handler and taken with
    /// Read while HasBytesAvailable.
    /// </summary>
    public interface DarzasClient
    {
        bool CanSend { get; }
        bool Connected { get; }
        IClientHandler Handler { get; set; }
        bool HasBytesAvailable { get; }

        void Initialize(string ip, int port);
        void Connect(Action<bool> callback);
        void Disconnect(bool reconnect);

        /// <summary>
        /// Copies at most length bytes into buffer and returns how many it copied.
        /// </summary>
        int Read(byte[] buffer, int length);
        void Send(byte[] bytes);
    }
}
