/*
 * Defines the abstract in-game HUD that concrete layouts implement. The abstract members cover
 * stat bars, currencies, guild info, gauges, fades, trackers and the quest arrow, while the shared
 * code here handles chat input. SendChat takes text typed by the player, strips slash commands and
 * offers them to HandleCommand. Any text that is not consumed is wrapped in a GmChat packet by
 * SendChatToServer. Some commands only change local state or preferences, while lock and unlock
 * also forward a rebuilt command to the server.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Menus.Requests;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Node = FensaLia.Nodes.Node;
using JalbeVia.Tools;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI
{
    public abstract class GameUI : Node
    {
        public static GameUI UI;

        public SideChat Chat;
        public TextFieldNode ChatBox;
        public string LastPm;

        public GameRequestsManager RequestsManager;
        public InstanceGaugesManager GaugesManager;

        public static bool Cheat = false;

        private static Dictionary<PlayerStat, string> Stats = new Dictionary<PlayerStat, string>()
        {
            { PlayerStat.Health, "Hp" },
            { PlayerStat.Mana, "Mp" },
            { PlayerStat.Attack, "Att" },
            { PlayerStat.Armor, "Arm" },
            { PlayerStat.Dexterity, "Dex" },
            { PlayerStat.Speed, "Spd" },
            { PlayerStat.Vitality, "Vit" },
            { PlayerStat.Wisdom, "Wis" }
        };

        public SpriteNode BlackScreen;

        /// <summary>
        /// Applies the upper bound first and then the lower, so when min exceeds max the result is
        /// min: Clamp(12, 0, 10) gives 10, and Clamp(5, 8, 3) gives 8.
        /// </summary>
        public static float Clamp(float value, float min, float max)
        {
            return Math.Max(Math.Min(value, max), min);
        }

        public abstract ItemDrawLayer ItemLayer { get; }

        public abstract void UpdateShield(int value);
        public abstract void UpdateHealth(int value, int max, int addition);
        public abstract void UpdateMana(int value, int max, int addition);
        public abstract void HideMana(bool hidden);
        public abstract void UpdateExp(int value, int max, int level);
        public abstract void UpdateGold(int value);
        public abstract void UpdatePlatinum(int value);
        public abstract void UpdateGlory(int value);
        public abstract void UpdateCharacterUnlocks(int value);
        public abstract void UpdateVaultUnlocks(int value);
        public abstract void SetHidden(bool hidden);
        public abstract void SetText(string input);
        public abstract void UpdateGuild(string name, int rank, int level);
        public abstract void UpdateLootBoost(double time);
        public abstract void SetCutsceneMode(bool hidden);

        public abstract void SetQuest(GameObject quest);
        public abstract void NewWorld(GmMapInfo mapInfo);
        public abstract void SetHasBackpack(bool value);
        public abstract void SetGauge(string key, string name, byte max, byte count, int sort);
        public abstract void RemoveGauge(string name);
        public abstract void ClearGauges();

        public abstract void CloseWidgets();

        public abstract void FadeIn(float time);
        public abstract void FadeOut(float time);
        public abstract void FadeInOut(float time);

        public abstract void ReceivedTradeRequest(string fromPlayer);
        public abstract void ReceivedGuildInvite(string fromPlayer, string guild);

        public abstract BossHealthBar GetBoss();

        public abstract void UpdateTimer(DateTime time);
        public abstract void UpdateDPS(float dps);
        public abstract void UpdateTPS(float tps);
        public abstract void UpdateHPS(float tps);
        public abstract void UpdateMPS(float tps);
        public abstract void UpdateBossDamage(int damage);

        public abstract void RepositionIconInfos();

        public abstract void TimerHidden(bool hidden);
        public abstract void DPSTrackerHidden(bool hidden);
        public abstract void HPSTrackerHidden(bool hidden);
        public abstract void MPSTrackerHidden(bool hidden);
        public abstract void TPSTrackerHidden(bool hidden);

        public abstract void SetQuestArrowHidden(bool hidden);

        public abstract void SetQuestArrowScale(float scale);

        public abstract Vector3 GetUIScale(float height);

        /// <summary>
        /// On desktop the scale grows linearly with height against an 800 reference, so a height of
        /// 1200 gives 1.5 on every axis; on other platforms the UI keeps scale one.
        /// </summary>
        public static Vector3 GetUiScale(float height)
        {
            if (DarzaWindow.Desktop)
                return new Vector3(height / 800f);

            return Vector3.One;
        }

        public abstract void OptionsPressed();

        /// <summary>
        /// Whitespace-only text is dropped. Text counts as a command only when a slash is followed
        /// directly by a non-space character, so "/lock Bob" gives command "lock" with args
        /// ["Bob"]. Plain "/" or "/ hi" is sent as ordinary chat. A command that HandleCommand does
        /// not consume still reaches the server as the original text.
        /// </summary>
        protected void SendChat(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;

            // dirty commands
            if (text.StartsWith("/") && text.Length > 1 && text[1] != ' ')
            {
                // Splitting on single spaces means repeated spaces produce empty arguments; args
                // holds every token after the command.
                var spl = text.Split(' ');
                var command = spl[0].Substring(1);
                var args = new string[spl.Length - 1];
                if (args.Length > 0)
                    Array.Copy(spl, 1, args, 0, args.Length);

                if (HandleCommand(command, args))
                    return;
            }

            SendChatToServer(text);
        }

        /// <summary>
        /// Sends the text as given, with no command parsing, so callers can pass server-side
        /// commands straight through.
        /// </summary>
        public void SendChatToServer(string text)
        {
            var packet = new GmChat()
            {
                Text = text
            };
            Client.SendPacket(packet);
        }

        /// <summary>
        /// Returns true when the command is handled locally and must not go out as chat, and false
        /// to let SendChat forward the raw text. Matching is case-sensitive because it is a plain
        /// string switch.
        /// </summary>
        protected bool HandleCommand(string command, string[] args)
        {
            switch (command)
            {
                case "downloadDrawCalls":
                    DarzaWindow.TakeDrawCallPictures = true;
                    return true;
                case "dupe":
                    ((Node)null).AddChild((Node)null);
                    return true;
                // With no name the command is swallowed. An unknown name returns false, so the
                // typed text goes to the server unchanged. Otherwise the account joins
                // Player.LockedPlayers and the character is flagged. It is made visible when the
                // hide_players preference is on, and the server receives /lock with the name as
                // the world stores it.
                case "lock":
                    if(args.Length == 0)
                    {
                        return true;
                    }
                    var name = args[0];
                    var character = World.Shared.GetCharacter(name);
                    if(character == null)
                    {
                        return false;
                    }
                    Player.LockedPlayers.Add(character.AccountId);
                    character.Locked = true;
                    if (Prefs.hide_players)
                    {
                        character.SetHidden(false);
                    }
                    SendChatToServer("/lock " + character.Name);
                    return true;
                // Mirrors lock: removes the account and clears the flag, hides the character again
                // when hide_players is on, and forwards /unlock.
                case "unlock":
                    if (args.Length == 0)
                    {
                        return true;
                    }
                    var name2 = args[0];
                    var character2 = World.Shared.GetCharacter(name2);
                    if (character2 == null)
                    {
                        return false;
                    }
                    Player.LockedPlayers.Remove(character2.AccountId);
                    character2.Locked = false;
                    if (Prefs.hide_players)
                    {
                        character2.SetHidden(true);
                    }
                    SendChatToServer("/unlock " + character2.Name);
                    return true;
                // Works out for each stat how far the base is from the maximum and shows the
                // result only as a local chat line; nothing is sent to the server.
                case "lefttomax":
                    if (World.Shared?.Player == null)
                    {
                        return false;
                    }
                    var player = World.Shared.Player;
                    var output = new List<string>();
                    var data = (CharacterData)player.Data;
                    // Health uses its base stat minus the stat increase, while mana uses the base
                    // stat as it is.
                    var hpBase = player.GetBaseStat(PlayerStat.Health) - player.GetStatIncrease(PlayerStat.Health);
                    var mpBase = player.GetBaseStat(PlayerStat.Mana);
                    // Health and mana are counted in steps of five, rounded down, plus one when
                    // the maximum is not an exact multiple of the base. For example, max 700 and
                    // base 600 give 100 / 5 + 1 = 21.
                    var hpExtra = (hpBase > 0 && data.Stats[PlayerStat.Health].Max % hpBase > 0) ? 1 : 0;
                    var mpExtra = (mpBase > 0 && data.Stats[PlayerStat.Mana].Max % mpBase > 0) ? 1 : 0;
                    var hpNeeded = (data.Stats[PlayerStat.Health].Max - hpBase) / 5 + hpExtra;
                    var mpNeeded = (data.Stats[PlayerStat.Mana].Max - mpBase) / 5 + mpExtra;
                    // The remaining six stats report the plain difference between maximum and
                    // base.
                    var spd = data.Stats[PlayerStat.Speed].Max - player.GetBaseStat(PlayerStat.Speed);
                    var dex = data.Stats[PlayerStat.Dexterity].Max - player.GetBaseStat(PlayerStat.Dexterity);
                    var arm = data.Stats[PlayerStat.Armor].Max - player.GetBaseStat(PlayerStat.Armor);
                    var att = data.Stats[PlayerStat.Attack].Max - player.GetBaseStat(PlayerStat.Attack);
                    var vit = data.Stats[PlayerStat.Vitality].Max - player.GetBaseStat(PlayerStat.Vitality);
                    var wis = data.Stats[PlayerStat.Wisdom].Max - player.GetBaseStat(PlayerStat.Wisdom);
                    output.Add($"Hp ({hpNeeded})");
                    output.Add($"Mp ({mpNeeded})");
                    output.Add($"Spd ({spd})");
                    output.Add($"Dex ({dex})");
                    output.Add($"Arm ({arm})");
                    output.Add($"Att ({att})");
                    output.Add($"Vit ({vit})");
                    output.Add($"Wis ({wis})");
                    var joined = "Left to Max: " + output.ToElementsSplitByCharacter(", ");
                    // OwnerId -1 and the yellow color mark the line as a local informational
                    // message for the world's chat processing.
                    var chat = new ChatItem()
                    {
                        OwnerId = -1,
                        Text = joined,
                        Color = GameColor.InformativeYellow
                    };
                    World.Shared.ProcessChat(chat);
                    return true;
                case "sao":
                    // Toggles the preference and saves settings at once so the change persists.
                    Prefs.sao = !Prefs.sao;
                    GameSettings.Flush();
                    return true;
                case "options":
                    OptionsPressed();
                    return true;
            }
            return false;
        }
    }
}
