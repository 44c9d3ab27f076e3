/*
 * Represents an item slot value that packs into one int. The low two bytes hold the type, the
 * third byte holds the count and the fourth holds a soulbound flag, and type -1 means an empty
 * slot. The int constructor and Value convert between the two forms, and Struct fetches the item's
 * definition lazily from DataLibrary by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FensaLia.Data
{
    public struct Item
    {
        public const short HEALTH_GEM = 544;
        public const short MANA_GEM = 545;
        public const short ARMOR_GEM = 546;
        public const short SPEED_GEM = 547;
        public const short DEXTERITY_GEM = 548;
        public const short WISDOM_GEM = 549;
        public const short ATTACK_GEM = 550;
        public const short VITALITY_GEM = 551;
        public const short HEALTH_POTION = 593;

        private short Type;
        public byte Count;
        public bool Soulbound;

        private ItemStruct _struct;

        public Item(int Value)
        {
            // -1 is checked first because unpacking it byte by byte would give count 255 and
            // soulbound true instead of an empty item.
            if(Value == -1)
            {
                Type = -1;
                Count = 0;
                Soulbound = false;
                _struct = null;
                return;
            }
            Byte[] thisWay = BitConverter.GetBytes(Value);
            Type = BitConverter.ToInt16(thisWay, 0);
            Count = thisWay[2];
            Soulbound = thisWay[3] > 0;
            _struct = null;
        }

        public Item(short Type, byte Count, bool Soulbound)
        {
            this.Type = Type;
            this.Count = Count;
            this.Soulbound = Soulbound;
            _struct = null;
        }

        public bool IsEqual(object obj)
        {
            if (obj == null)
                return false;
            if (obj is Item)
            {
                Item other = (Item)obj;
                return (other.GetItemType() == this.Type && other.Count == this.Count && other.Soulbound == this.Soulbound);
            }
            return base.Equals(obj);
        }

        public static implicit operator Item(short type)
        {
            return new Item { Type = type, Count = 0, Soulbound = false };
        }

        public short GetItemType()
        {
            return Type;
        }

        public static Item Blank
        {
            get { return new Item { Type = -1, Count = 0, Soulbound = false }; }
        }

        /// <summary>
        /// Packs the bytes in BitConverter's machine byte order. On little-endian hardware, type
        /// 544 with count 3, soulbound, gives the bytes 20 02 03 01, which is the int 16974368.
        /// </summary>
        public int Value
        {
            get
            {
                List<byte> ret = new List<byte>();
                ret.AddRange(BitConverter.GetBytes(Type));
                ret.Add(Count);
                ret.Add((byte)(Soulbound ? 0x1 : 0x00));
                return BitConverter.ToInt32(ret.ToArray(), 0);
            }
        }

        public bool Equals(Item other)
        {
            return other.Count == Count && other.Struct.Type == Type && other.Soulbound == Soulbound;
        }

        /// <summary>
        /// Because Item is a value type, the cached definition is stored only in the copy the
        /// getter runs on; copies made earlier still look it up again.
        /// </summary>
        public ItemStruct Struct
        {
            get
            {
                if (_struct == null)
                {
                    _struct = DataLibrary.items[Type];
                }
                return _struct;
            }
        }

        public bool IsBlank
        {
            get
            {
                return Type == -1;
            }
        }
    }
}
