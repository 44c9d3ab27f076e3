// Stand-in for the game server (stubs/Server), not the real one: the characters it keeps per
// account, in memory only.
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Structures;

namespace Server.Game
{
    /// <summary>
    /// One character of an account. Items holds the 4 equipment slots, the 8 inventory slots
    /// and the 8 backpack slots, in the client's slot numbering (0-3, 4-11, 12-19).
    /// </summary>
    public class Character
    {
        public const int Slots = 20;

        public long Id;
        public int AccountId;
        public short Type;
        public byte Level = 1;
        public int Exp;
        public short Hp, Mp;
        public short MaxHp, MaxMp, Attack, Armor, Speed, Dexterity, Vitality, Wisdom;
        public Item[] Items = Enumerable.Repeat(Item.Blank, Slots).ToArray();
        public bool Dead;
        public short Killer = -1;
        public int Glory;

        /// <summary>
        /// Experience needed for the next level. The code leaves the curve open; the plainest
        /// is 100 per level.
        /// </summary>
        public int MaxExp => Level * 100;

        /// <summary>
        /// A level 1 character of the class with the class's starting equipment (Equips). The
        /// data gives only the Health a class starts with and each stat's maximum; the other stats
        /// start, plainest choice, at a fifth of their maximum, and Mana is full.
        /// </summary>
        public static Character New(CharacterData data, long id, int accountId)
        {
            short Start(PlayerStat stat) => (short)(data.Stats.TryGetValue(stat, out var desc) ? desc.Max / 5 : 0);

            var character = new Character
            {
                Id = id,
                AccountId = accountId,
                Type = data.Type,
                MaxHp = (short)data.MaxHealth,
                MaxMp = Start(PlayerStat.Mana),
                Attack = Start(PlayerStat.Attack),
                Armor = Start(PlayerStat.Armor),
                Speed = Start(PlayerStat.Speed),
                Dexterity = Start(PlayerStat.Dexterity),
                Vitality = Start(PlayerStat.Vitality),
                Wisdom = Start(PlayerStat.Wisdom)
            };
            character.Hp = character.MaxHp;
            character.Mp = character.MaxMp;
            for (var i = 0; i < data.Equips.Length && i < 4; i++)
                if (data.Equips[i] > 0)
                    character.Items[i] = new Item(data.Equips[i]);
            return character;
        }
    }

    /// <summary>
    /// Characters by id and each account's number of character slots, guarded by the game
    /// server's lock.
    /// </summary>
    public class Characters
    {
        /// <summary>
        /// Slots an account starts with; the code leaves the number open, two is the plainest
        /// that lets a CharacterSlot matter.
        /// </summary>
        public const int StartingSlots = 2;

        private readonly Dictionary<long, Character> _byId = new Dictionary<long, Character>();
        private readonly Dictionary<int, int> _slots = new Dictionary<int, int>();
        private long _nextId = 1;

        public IEnumerable<Character> Of(int accountId) => _byId.Values.Where(a => a.AccountId == accountId).OrderBy(a => a.Id).ToList();

        public Character Find(int accountId, long id) => _byId.TryGetValue(id, out var c) && c.AccountId == accountId ? c : null;

        public int SlotCount(int accountId) => _slots.TryGetValue(accountId, out var n) ? n : StartingSlots;

        public void AddSlot(int accountId) => _slots[accountId] = SlotCount(accountId) + 1;

        /// <summary>
        /// A new character, or null when the account's living characters fill its slots.
        /// </summary>
        public Character Create(int accountId, CharacterData data)
        {
            if (Of(accountId).Count(a => !a.Dead) >= SlotCount(accountId))
                return null;
            var character = Character.New(data, _nextId++, accountId);
            _byId[character.Id] = character;
            return character;
        }
    }
}
