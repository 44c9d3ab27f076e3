/*
 * Base class for every packet, and the factory that turns received bytes into the matching
 * subclass. Create skips a 4-byte size, reads one id byte and casts it to PacketType.
 * GetPacketType then scans the assembly's Packet types for the one whose Type matches, and Create
 * runs that type's Read. Subclasses override Type and either Read or Write; the base returns
 * UNKNOWN and does nothing.
 */
namespace FensaLia.Networking.Packets
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using FensaLia.Networking.Packets.Utils;

  public class Packet
  {
    private static Type tPacket = typeof(Packet);
    /// <summary>
    /// Includes Packet itself, since a type is assignable from itself.
    /// </summary>
    private static Type[] packetTypes = Assembly.GetExecutingAssembly().GetTypes().Where(t => tPacket.IsAssignableFrom(t)).ToArray();

    public byte Id
    {
      get
      {
        return (byte)this.Type;
      }
    }

    public virtual PacketType Type
    {
      get
      {
        return PacketType.UNKNOWN;
      }
    }

    public virtual void Read(PacketReader r)
    {
    }

    public virtual void Write(PacketWriter w)
    {
    }

    public static Packet Create(byte[] data)
    {
      using (PacketReader r = new PacketReader(new MemoryStream(data)))
      {
        r.ReadInt32(); // size

        // An id with no matching class gives null, which Handle ignores.
        Type packetType = GetPacketType(FromId(r.ReadByte()));
        if (packetType == null)
          return null;
        Packet packet = (Packet)Activator.CreateInstance(packetType);
        packet.Read(r);
        return packet;
      }
    }

    public static Type GetPacketType(PacketType t)
    {
      foreach (var type in packetTypes)
      {
        // Builds a throwaway instance of each candidate just to read its Type, so every type here
        // needs a public parameterless constructor; the first match in GetTypes order wins.
        Packet packet = Activator.CreateInstance(type) as Packet;
        if (packet.Type == t)
          return type;
      }
      return null;
    }

    public static PacketType FromId(byte id)
    {
      return (PacketType)id;
    }
  }
}
