/*
 * Static registry of callbacks per packet type. Handle passes a packet to each callback registered
 * for its Type and drops those that return true. Every access takes a lock on the shared
 * dictionary.
 */
namespace FensaLia.Networking.Packets.Utils
{
  using System.Collections.Generic;

  public class PacketHandler
  {
    private static Dictionary<PacketType, List<HandlePacket>> _handlers = new Dictionary<PacketType, List<HandlePacket>>();

    // returns true to remove self from queue
    public static void AddHandler(PacketType type, HandlePacket func)
    {
      lock (_handlers)
      {
        if (!_handlers.ContainsKey(type))
          _handlers[type] = new List<HandlePacket>();

        // Duplicates are allowed; the same callback added twice runs twice per packet.
        _handlers[type].Add(func);
      }
    }

    public static void RemoveHandler(PacketType type, HandlePacket func)
    {
      lock (_handlers)
      {
        if (!_handlers.ContainsKey(type))
          return;

        // List.Remove drops only the first matching entry; an emptied list also removes its key.
        if (_handlers[type].Contains(func))
          _handlers[type].Remove(func);

        if (_handlers[type].Count == 0)
          _handlers.Remove(type);
      }
    }

    public static void RemoveAllHandlers()
    {
      lock (_handlers)
        _handlers.Clear();
    }

    public static void Handle(Packet packet)
    {
      if (packet == null)
        return;

      lock (_handlers)
      {
        List<HandlePacket> removals = new List<HandlePacket>();
        if (_handlers.ContainsKey(packet.Type))
        {
          // Iterates over a copy so callbacks may add or remove handlers. The lock is reentrant,
          // but callbacks run while it is held, which blocks other threads until they finish.
          foreach (HandlePacket func in _handlers[packet.Type].ToArray())
            if (func(packet))
              removals.Add(func);
        }

        // Handlers that returned true are removed after all have run; here the list stays in the
        // dictionary even when emptied.
        foreach (HandlePacket func in removals)
          _handlers[packet.Type].Remove(func);
      }
    }
  }

}
