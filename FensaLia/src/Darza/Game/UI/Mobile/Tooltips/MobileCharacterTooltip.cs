/*
 * Builds a mobile tooltip for a character: its sprite, then name with level, then guild display,
 * each offset from the one before, followed by a column of tappable options. An option's action
 * runs only if the touch ends on its label. Command options send a slash command as a chat packet,
 * then close the tooltip and the mobile tab. Lock and Mute also update local lists or preferences
 * and swap their own label text. Tooltips compare equal by the character's GameId.
 */
using System.Collections.Generic;
using JalbeVia.Data;
using WelleMex.Packets.Game.Client;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Mobile.Tooltips
{
    public class MobileCharacterTooltip : MobileTooltip<Character>
    {
        public MobileCharacterTooltip(Vector2 screensize, Character value) : base(screensize, value)
        {
            var container = new GameObjectLayer();
            container.Size = Size;
            AddChild(container);

            var bg = new ItemObject();
            bg.ParentAnchor = new Vector2(0.0f, 1.0f);
            bg.Origin = new Vector2(0.5f, 1.0f);
            bg.Position = new Vector3(Size.X * 0.5f + DarzaWindow.WidthOffset, -Size.Y * 0.04f, 0);
            // A positive Skin picks that item's sprite data, otherwise the character's own data is
            // used, taking frame 0 of its file and index.
            bg.SetSprite(TextureManager.GetCharacterSprite((value.Skin > 0 ? Data.DataManager.Data.Items[value.Skin] : value.Data).File, (value.Skin > 0 ? Data.DataManager.Data.Items[value.Skin] : value.Data).Index, 0), false);
            bg.Mask1 = value.Mask1;
            bg.Mask2 = value.Mask2;
            bg.ScaleAspectHeight(Size.Y * 0.14f);

            container.AddChild(bg);
            AddElement(bg);

            var pn = new PlayerName(value.Name + " - Lvl " + value.Level, value.ShieldTier, Size.Y * 0.04f, value.Rank == 4);
            pn.ParentAnchor = new Vector2(0.0f, 1.0f);
            pn.Origin = new Vector2(0.5f, 1.0f);
            // Offset from the sprite by its scaled height plus 2% of the tooltip height; the guild
            // display repeats this from the name with a 3% gap, so resizing one element shifts
            // those after it.
            pn.Position = new Vector3(bg.Position.X, bg.Position.Y - bg.Size.Y * bg.Scale.Y - Size.Y * 0.02f, 0);
            AddChild(pn);
            AddElement(pn);

            var gd = new GuildDisplay(Size.Y * 0.05f, value.GuildName, value.GuildRank, value.GuildLevel);
            gd.ParentAnchor = new Vector2(0.0f, 1.0f);
            gd.Origin = new Vector2(0.5f, 1.0f);
            gd.Position = new Vector3(bg.Position.X, pn.Position.Y - pn.Size.Y * pn.Scale.Y - Size.Y * 0.03f, 0);
            AddChild(gd);
            AddElement(gd);

            // Teleport is offered only on maps that allow it.
            if (World.Shared.MapInfo.CanTeleport)
            {
                CreateOption("Teleport", (lbl) =>
                {
                    SendCommand("tp", value.Name);
                });
            }

            // Labels show the action available for the current state, and the toggles swap them.
            CreateOption(value.Locked ? "Unlock" : "Lock", (lbl) =>
            {
                LockToggle(value, lbl);
            });

            CreateOption("Trade", (lbl) =>
            {
                SendCommand("trade", value.Name);
            });

            CreateOption(value.Muted ? "Unmute" : "Mute", (lbl) =>
            {
                MuteToggle(value, lbl);
            });

            // Invite requires the local player to have a guild with rank at least 2 and the target
            // to have no guild name.
            if (World.Shared.Player != null && !string.IsNullOrWhiteSpace(World.Shared.Player.GuildName) && World.Shared.Player.GuildRank >= 2 && string.IsNullOrWhiteSpace(value.GuildName))
            {
                CreateOption("Invite", (lbl) =>
                {
                    SendCommand("invite", value.Name);
                });
            }

            CreateOption("Cancel", (lbl) =>
            {
                World.Shared.CloseTooltip();
            });
        }

        private void LockToggle(Character ch, LabelNode lbl)
        {
            // No toggling for a Player instance.
            if (ch is Player) return;

            if (ch.Locked)
            {
                lbl.Text = "Lock";
                SendCommand("unlock", ch.Name);
                Player.LockedPlayers.Remove(ch.AccountId);
                ch.Locked = false;
                // With hide_players on, unlocking hides the character again and locking reveals
                // it.
                if (Prefs.hide_players) ch.SetHidden(true);
            }
            else
            {
                lbl.Text = "Unlock";
                SendCommand("lock", ch.Name);
                Player.LockedPlayers.Add(ch.AccountId);
                ch.Locked = true;
                if (Prefs.hide_players) ch.SetHidden(false);
            }
        }

        private void MuteToggle(Character ch, LabelNode lbl)
        {
            // Muting is local: it updates preferences and the flag and sends no packet.
            if (ch is Player) return;

            if (ch.Muted)
            {
                lbl.Text = "Mute";
                Prefs.UnmutePlayer(ch.AccountId);
                ch.Muted = false;
            }
            else
            {
                lbl.Text = "Unmute";
                Prefs.MutePlayer(ch.AccountId);
                ch.Muted = true;
            }
        }

        private void SendCommand(string command, string parameters)
        {
            // Trim drops the trailing space when parameters are empty, so ("trade", "") gives
            // "/trade".
            var packet = ("/" + command + " " + parameters).Trim();

            Client.SendPacket(new GmChat() { Text = packet });
            // Every command closes the tooltip and, in a game scene with mobile UI, the open tab.
            World.Shared?.CloseTooltip();
            var gameScene = Scene as GameScene;
            if (gameScene != null)
            {
                var ui = gameScene.GameUI as MobileUI;
                if (ui != null) ui.Tabs.CloseTab();
            }

        }

        private void CreateOption(string text, System.Action<LabelNode> onTouch)
        {
            var lbl = new LabelNode();
            lbl.Font = GameFont.Jaunt32;
            lbl.SampleState = SampleStates.Point;
            // Each label is 6% of the tooltip height and sits 8% of the height past _lastElement's
            // Y.
            lbl.ScaleTo(Size.Y * 0.06f);
            lbl.Origin = new Vector2(0.5f, 1.0f);
            lbl.ParentAnchor = new Vector2(0.0f, 1.0f);
            lbl.Position = new Vector3(Size.X / 2 + DarzaWindow.WidthOffset, _lastElement.Position.Y - Size.Y * 0.08f, 0);
            lbl.Text = text;
            lbl.Touchable = true;
            lbl.TouchColorShift = true;
            lbl.OnTouchEnd = (n, t, c) =>
            {
                // c is the contains flag, so a touch that slides off the label before lifting does
                // nothing.
                if (!c) return;
                onTouch?.Invoke(lbl);
            };

            AddChild(lbl);
            AddElement(lbl);
        }

        public override bool ValueEquals(object other)
        {
            if (!(other is Character fav)) return false;
            // Matches when the other character's GameId equals the stored _hash; anything that is
            // not a Character never matches.
            return GetHash(fav) == _hash;
        }

        protected override int GetHash(Character value)
        {
            return value.GameId;
        }
    }
}
