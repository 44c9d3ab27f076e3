/*
 * Buffers packets that may arrive out of order and releases them strictly by sequence id, starting
 * at 0. ProcessPacket stores each packet under its id, and TryDequeuePacket hands out the packet
 * for the next expected id only once it is present, then moves the expected id forward. The locked
 * pair uses the dictionary as its lock; the Unsafe pair does the same work without locking, so its
 * callers must keep access to one thread at a time.
 */
using JalbeVia.Tools;
using System;
using System.Collections.Generic;

namespace WelleMex.Packets {
    public class PacketSequence<T> where T : ISequencedPacket {
        private int _nextPacketId = 0;
        private readonly Dictionary<int, T> _packetQueue = new Dictionary<int, T>();

        public void ProcessPacket(T packet) {
            var packetId = packet.GetSequenceId();

            lock (_packetQueue) {
                Logger.Log("PacketSequence", "Received: " + packetId, ConsoleColor.Gray);

                // Ids already released or already buffered are dropped, so when a packet arrives
                // twice the first copy is kept.
                if ((packetId >= _nextPacketId) && !_packetQueue.ContainsKey(packetId))
                    _packetQueue[packetId] = packet;
            }
        }

        public bool TryDequeuePacket(out T packet) {
            lock (_packetQueue) {
                if (!_packetQueue.ContainsKey(_nextPacketId)) {
                    packet = default;
                    return false;
                }
                packet = _packetQueue[_nextPacketId];
                _packetQueue.Remove(_nextPacketId++);
            }
            return true;
        }

        public void UnsafeProcess(T packet) {
            _packetQueue[packet.GetSequenceId()] = packet;
        }

        public bool UnsafeTryDequeue(out T packet) {
            if (!_packetQueue.ContainsKey(_nextPacketId)) {
                packet = default;
                return false;
            }

            packet = _packetQueue[_nextPacketId];
            _packetQueue.Remove(_nextPacketId++);
            return true;
        }
    }
}
