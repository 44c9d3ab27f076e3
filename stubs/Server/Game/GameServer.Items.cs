// Stand-in for the game server (stubs/Server), not the real one: using items (ability, potions),
// moving items between slots and loot bags, dropping them.
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;

namespace Server.Game
{
    public partial class GameServer
    {
        /// <summary>
        /// GmSwap's OwnerB for dropping the item on the ground.
        /// </summary>
        private const int Ground = -2;

        private const int BagSlots = 8;

        /// <summary>
        /// The ability (slot 1) costs its ManaCost, refused while the mana is short; a
        /// consumable restores its RestoreHP/RestoreMP and is used up. GmUseItemAck always
        /// answers, with the mana left, as the client waits for it before the next ability.
        /// </summary>
        [Handles(GmPacketType.UseItem)]
        private void UseItem(Session session, GmUseItem use)
        {
            var character = session.Character;
            if (session.Player == null)
                return;
            if (character == null || use.SlotId >= Character.Slots)
            {
                // The select map's player plays no character: nothing is used.
                session.Send(new GmUseItemAck { Mana = session.Player.Get<short>(StatsType.Mp) });
                return;
            }

            var item = character.Items[use.SlotId];
            var data = item.IsBlank ? null : Data.Items.GetValueOrDefault(item.Type);
            if (use.SlotId == 1 && data is EquipmentData ability)
            {
                if (character.Mp >= ability.ManaCost)
                {
                    character.Mp -= ability.ManaCost;
                    if (ability.Projectiles.Length > 0)
                        session.AbilityDamage = _random.Next(ability.Projectiles[0].MinDamage, ability.Projectiles[0].MaxDamage + 1);
                }
                else
                    Tell(session, "Not enough mana.", GameColor.ErrorRed);
            }
            else if (data != null && data.Consumable)
            {
                character.Hp = (short)Math.Min(character.MaxHp, character.Hp + data.RestoreHp);
                character.Mp = (short)Math.Min(character.MaxMp, character.Mp + data.RestoreMp);
                character.Items[use.SlotId] = Item.Blank;
            }

            UpdatePlayer(session);
            session.Send(new GmUseItemAck { Mana = character.Mp });
        }

        /// <summary>
        /// Swaps two slots of the player (0-3 equipment, 4-11 inventory, 12-19 backpack) or of a
        /// loot bag on its map (0-7), or drops the item into a new bag at the player (OwnerB -2).
        /// Refused (GmSwapAck false) when a slot does not exist or an equipment slot gets an item
        /// of another slot type than the class's. An emptied bag goes away.
        /// </summary>
        [Handles(GmPacketType.Swap)]
        private void Swap(Session session, GmSwap swap)
        {
            var ok = session.Player != null && session.Character != null;
            var a = ok ? SlotOf(session, swap.OwnerA, swap.SlotA) : null;
            ok = a != null;

            if (ok && swap.OwnerB == Ground)
            {
                var item = a.Get();
                ok = !item.IsBlank;
                if (ok)
                {
                    a.Set(Item.Blank);
                    DropBag(session.Map, session.Player.Position, new[] { item });
                }
            }
            else if (ok)
            {
                var b = SlotOf(session, swap.OwnerB, swap.SlotB);
                var itemA = a.Get();
                var itemB = b?.Get() ?? Item.Blank;
                ok = b != null && b.Fits(itemA) && a.Fits(itemB);
                if (ok)
                {
                    a.Set(itemB);
                    b.Set(itemA);
                }
            }

            if (ok)
            {
                UpdatePlayer(session);
                foreach (var bag in session.Map.Objects.Values.Where(IsEmptyBag).ToList())
                    session.Map.Remove(bag);
            }

            session.Send(new GmSwapAck { Success = ok });
        }

        /// <summary>
        /// A new loot bag on the map holding the items (at most eight).
        /// </summary>
        public MapObject DropBag(GameMap map, GamePoint position, IEnumerable<Item> items)
        {
            var bag = AddObject(map, TypeOfClass("LootBag"), position);
            var list = items.Take(BagSlots).ToList();
            for (var i = 0; i < BagSlots; i++)
                bag.Set(StatsType.Inventory0 + i, i < list.Count ? list[i] : Item.Blank);
            return bag;
        }

        private static bool IsEmptyBag(MapObject obj)
        {
            return obj.Data.Class == "LootBag" && Enumerable.Range(0, BagSlots).All(i => obj.Get<Item>(StatsType.Inventory0 + i).IsBlank);
        }

        /// <summary>
        /// One slot a swap names: read, written, and whether an item may go in.
        /// </summary>
        private class ItemSlot
        {
            public Func<Item> Get;
            public Action<Item> Set;
            public Func<Item, bool> Fits;
        }

        /// <summary>
        /// The slot of the session's player or of a loot bag on its map; null if there is none.
        /// </summary>
        private ItemSlot SlotOf(Session session, int owner, int slot)
        {
            var character = session.Character;
            if (owner == session.Player.Id && slot < Character.Slots)
            {
                var slotTypes = ((CharacterData)Data.Objects[character.Type]).SlotTypes;
                return new ItemSlot
                {
                    Get = () => character.Items[slot],
                    Set = item => character.Items[slot] = item,
                    Fits = item => item.IsBlank || slot >= 4 || slot >= slotTypes.Length
                                   || (Data.Items.TryGetValue(item.Type, out var data) && data.SlotType == slotTypes[slot])
                };
            }

            if (session.Map.Objects.TryGetValue(owner, out var bag) && bag.Data.Class == "LootBag" && slot < BagSlots)
            {
                return new ItemSlot
                {
                    Get = () => bag.Get<Item>(StatsType.Inventory0 + slot),
                    Set = item => bag.Set(StatsType.Inventory0 + slot, item),
                    Fits = item => true
                };
            }

            return null;
        }
    }
}
