// Stand-in for the game server (stubs/Server), not the real one: entering (GmHello) and the
// character-select map: the account's characters, creating, loading, changing character and
// buying character slots.
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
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
        /// Price of a character slot in gold; the code leaves it open (CharacterSlot shows what
        /// the server sends). Slots are not sold for character unlocks, which no account has.
        /// </summary>
        public const int SlotCost = 1000;

        /// <summary>
        /// The login's access token names the account, the queue's token is redeemed once for
        /// this server. LoadId -1 enters the select map, a living character's id plays it.
        /// A refusal is GmMessage, which the client shows as an error whose Okay disconnects.
        /// </summary>
        [Handles(GmPacketType.Hello)]
        private void Hello(Session session, GmHello hello)
        {
            if (session.Account != null)
                return;

            var account = State.Accounts.FindByToken(hello.AccessToken);
            if (account == null)
            {
                Refuse(session, "Your login has expired. Please log in again.");
                return;
            }

            if (!State.QueueTokens.Redeem(hello.QueueToken, State.Servers[0].ServerName))
            {
                Refuse(session, "Please join through the queue.");
                return;
            }

            session.Account = account;
            Log($"{session.Address} entered as account {account.Id}");
            var character = hello.LoadId >= 0 ? Characters.Find(account.Id, hello.LoadId) : null;
            if (character != null && !character.Dead)
                Play(session, character);
            else
                EnterSelectMap(session);
        }

        public void Refuse(Session session, string message)
        {
            Log($"{session.Address} refused: {message}");
            session.Send(new GmMessage { Key = message, HasValue = false, Value = "" });
        }

        /// <summary>
        /// A line in the client's chat from the system.
        /// </summary>
        public void Tell(Session session, string text, GameColor color)
        {
            session.Send(new GmChats { Chats = new[] { new ChatItem { Color = color, OwnerId = -1, Text = text, Icon = "" } } });
        }

        /// <summary>
        /// The first playable class the account has unlocked: the class of the player object
        /// standing on the select map, which the code needs but does not name.
        /// </summary>
        private CharacterData SelectMapClass(Account account)
        {
            return account.UnlockedCharacters.Select(a => Data.Objects.TryGetValue(a, out var data) ? data as CharacterData : null)
                .FirstOrDefault(a => a != null && !a.NotPlayable)
                ?? Data.CharactersTypes.Values.OfType<CharacterData>().First(a => !a.NotPlayable);
        }

        /// <summary>
        /// A select map of the client's own, from Maps.xml, with a SelectCharacter per living
        /// character in a row above the spawn and a DeathDisplay per dead one in a row below.
        /// </summary>
        public void EnterSelectMap(Session session)
        {
            session.Character = null;
            var map = NewMap(SelectMapName);
            var characters = Characters.Of(session.Account.Id).ToList();
            var living = characters.Where(a => !a.Dead).ToList();
            var dead = characters.Where(a => a.Dead).ToList();

            for (var i = 0; i < living.Count; i++)
            {
                var c = living[i];
                var obj = AddObject(map, TypeOfClass("SelectCharacter"), Row(map, i, living.Count, -3));
                obj.Set(StatsType.PlayerType, c.Type);
                obj.Set(StatsType.Player, c.Id);
                obj.Set(StatsType.Hp, c.MaxHp);
                obj.Set(StatsType.Mp, c.MaxMp);
                obj.Set(StatsType.Attack, c.Attack);
                obj.Set(StatsType.Armor, c.Armor);
                obj.Set(StatsType.Dexterity, c.Dexterity);
                obj.Set(StatsType.Speed, c.Speed);
                obj.Set(StatsType.Vitality, c.Vitality);
                obj.Set(StatsType.Wisdom, c.Wisdom);
                for (var slot = 0; slot < 4; slot++)
                    obj.Set(StatsType.Inventory0 + slot, c.Items[slot]);
                obj.Set(StatsType.Revived, (byte)0);
            }

            for (var i = 0; i < dead.Count; i++)
            {
                var c = dead[i];
                var obj = AddObject(map, TypeOfClass("DeathDisplay"), Row(map, i, dead.Count, 3));
                obj.Set(StatsType.GR_TYPE, c.Type);
                obj.Set(StatsType.GR_SKIN, (short)-1);
                obj.Set(StatsType.GR_KILLER, c.Killer);
                obj.Set(StatsType.GR_MAXHP, c.MaxHp);
                obj.Set(StatsType.GR_MAXMP, c.MaxMp);
                obj.Set(StatsType.GR_ATTACK, c.Attack);
                obj.Set(StatsType.GR_ARMOR, c.Armor);
                obj.Set(StatsType.GR_DEXTERITY, c.Dexterity);
                obj.Set(StatsType.GR_SPEED, c.Speed);
                obj.Set(StatsType.GR_VITALITY, c.Vitality);
                obj.Set(StatsType.GR_WISDOM, c.Wisdom);
                for (var slot = 0; slot < 4; slot++)
                    obj.Set(StatsType.EQUIP_0 + slot, c.Items[slot]);
                obj.Set(StatsType.NAME, session.Account.Username);
                obj.Set(StatsType.GR_GLORY, c.Glory);
            }

            foreach (var slot in map.Objects.Values.Where(a => a.Data.Class == "CharacterSlot"))
            {
                slot.Set(StatsType.COST, SlotCost);
                slot.Set(StatsType.CHAR_COST, 1);
            }

            SwitchMap(session, map);
        }

        private static GamePoint Row(GameMap map, int index, int count, int dy)
        {
            return new GamePoint(map.Spawn.X - (count - 1) + 2 * index, map.Spawn.Y + dy);
        }

        /// <summary>
        /// The first object type of GameData.Objects with that data Class.
        /// </summary>
        public short TypeOfClass(string className)
        {
            return Data.Objects.Values.Where(a => a.Class == className).Select(a => a.Type).First();
        }

        /// <summary>
        /// Plays the character: the client goes to the hub with it.
        /// </summary>
        public void Play(Session session, Character character)
        {
            session.Character = character;
            SwitchMap(session, SharedMap(HubMapName));
        }

        /// <summary>
        /// Creates a character of a class the account has unlocked while it has a free slot;
        /// GmCreateResp carries its id, or -1 when refused.
        /// </summary>
        [Handles(GmPacketType.Create)]
        private void Create(Session session, GmCreate create)
        {
            Character character = null;
            if (session.Character == null && session.Account.UnlockedCharacters.Contains(create.CharacterType)
                && Data.Objects.TryGetValue(create.CharacterType, out var data) && data is CharacterData characterData && !characterData.NotPlayable)
                character = Characters.Create(session.Account.Id, characterData);

            Log($"{session.Address} create {create.CharacterType}: {(character == null ? "refused" : character.Id.ToString())}");
            session.Send(new GmCreateResp { CharacterId = character?.Id ?? -1 });
        }

        [Handles(GmPacketType.Load)]
        private void Load(Session session, GmLoad load)
        {
            var character = Characters.Find(session.Account.Id, load.CharacterId);
            if (character == null || character.Dead)
            {
                Tell(session, "That character cannot be played.", GameColor.ErrorRed);
                return;
            }

            Play(session, character);
        }

        [Activates("ChangeCharacter")]
        private void ChangeCharacter(Session session, MapObject obj, GmActivateObject activate)
        {
            EnterSelectMap(session);
        }

        /// <summary>
        /// Buys a character slot for SlotCost gold; short gold is told in the chat.
        /// </summary>
        [Activates("CharacterSlot")]
        private void CharacterSlot(Session session, MapObject obj, GmActivateObject activate)
        {
            var account = session.Account;
            if (activate.Value != "gold" || account.Gold < SlotCost)
            {
                Tell(session, activate.Value == "gold" ? "Not enough gold." : "No character unlocks.", GameColor.ErrorRed);
                return;
            }

            account.Gold -= SlotCost;
            Characters.AddSlot(account.Id);
            session.Player?.Set(StatsType.Gold, account.Gold);
            Tell(session, $"You now have {Characters.SlotCount(account.Id)} character slots.", GameColor.SuccessGreen);
        }
    }
}
