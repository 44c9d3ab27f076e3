/*
 * Mirrors an eight-slot container from the server. ProcessStat copies the InventoryData00 to
 * InventoryData07 stats into Items and notifies a single listener. LateUpdate refreshes BottomCrop
 * from the tile underneath whenever the whole-tile position changes.
 */
using JalbeVia.Data;

using JalbeVia.Geometry;
using WelleMex.Packets;
using WelleMex.Packets.Stats;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Graphics;
using JalbeVia.Structures;

using System;

using static WelleMex.Packets.StatsType;

namespace FensaLia.Darza.Game.Objects.Containers
{
    public class Container : GameObject, IContainer
    {
        /// <summary>
        /// Eight slots, one per InventoryData stat.
        /// </summary>
        public Item[] Items = new Item[8];

        private Action<int, Item> _itemEvent;

        public Container(GameObjectData data) : base(data) {}

        public int GetGameId()
        {
            return GameId;
        }

        public Item GetItem(int slot)
        {
            // A slot at or past 8 reads as Item.Blank.
            if (slot >= Items.Length)
                return Item.Blank;

            return Items[slot];
        }

        /// <summary>
        /// Only one listener is kept, so adding another replaces the first.
        /// </summary>
        public void AddItemEvent(Action<int, Item> action)
        {
            _itemEvent = action;
        }

        public void ClearItemEvent()
        {
            _itemEvent = null;
        }

        public override void ProcessStat(Stat stat, bool first, int dt, int tick)
        {
            base.ProcessStat(stat, first, dt, tick);
            switch (stat.Type)
            {
                case InventoryData00:
                case InventoryData01:
                case InventoryData02:
                case InventoryData03:
                case InventoryData04:
                case InventoryData05:
                case InventoryData06:
                case InventoryData07:
                    // The slot is the stat's offset from InventoryData00, which relies on the
                    // eight values being consecutive: InventoryData03 gives slot 3.
                    var slot = stat.Type - InventoryData00;
                    var data = (Item)stat.Value;
                    Items[slot] = data;
                    _itemEvent?.Invoke(slot, data);
                    break;
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            int x = (int)Position.X;
            int y = (int)Position.Y;
            // The tile lookup runs only when the truncated position moves to a new tile.
            if (lastX == x && lastY == y)
                return;

            lastX = x;
            lastY = y;

            var tile = World.Tilemap.GetTile(x, y);
            // BottomCrop takes the tile's Sink value, or 0 where there is no tile.
            BottomCrop = tile != null ? tile.Sink : 0;
        }

        private int lastX;
        private int lastY;
    }
}
