/*
 * Builds a tooltip for a player selected on the map, with a character preview, name and guild
 * display at the top. Below them is a column of tappable actions placed at fixed fractions of the
 * height. Each action's callback sends a chat command or packet through the shared client, or
 * toggles local state, and then closes the tooltip through the scene cast to GameScene.
 */
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace FensaLia.Main.Src.Menus.Tooltips
{
    public class PlayerToolTip : ToolTip
    {
        /// <summary>
        /// The tooltip is 30% of the scene's width and its full height.
        /// </summary>
        public PlayerToolTip(IMapSelectable c, Scene scene) : base(new Vector2(scene.size.X * 0.3f, scene.size.Y))
        {
            String name = c.GetName();
            int id = c.GetId();
            FensaLia.Main.Src.GameObjects.Character source = c.GetCharacter();

            CharacterNode character = new CharacterNode(size.Y * 0.17f, c.GetCharacterType(), c.GetSkin(), c.GetMask1(), c.GetMask2());
            // Anchoring at the bottom makes position.Y mark the character's feet, at 22% of the
            // height.
            character.anchorPoint.Y = 1;
            character.position.Y = size.Y * 0.22f;
            character.position.X = size.X / 2;
            addElement(character);

            PlayerName pName = new PlayerName(name, c.GetChallengeLevel(), false, size.Y * 0.09f);
            pName.touchable = false;
            pName.position = new Vector2(size.X * 0.45f, size.Y * 0.28f);
            addElement(pName);

            GuildDisplay gName = new GuildDisplay(c.GetGuildName(), c.GetGuildLevel(), c.GetGuildRank(), size.Y * 0.06f, HorizontalAlignment.Center);
            gName.position = new Vector2(size.X * 0.45f, size.Y * 0.36f);
            addElement(gName);

            createText("Teleport", 0.5f, () =>
            {
                sendChat("/teleport " + name);
                MainGame.Log($"Sent '/teleport {name}'", true);
                (scene as Src.GameScenes.GameScene).closeTooltip();
                (scene as Src.GameScenes.GameScene).tabs.closeTab(null);
            });

            // lck is declared before the call so that the lambda can capture the label createText
            // returns.
            LabelNode lck = null;
            lck = createText(c.GetLocked() ? "Unlock" : "Lock", 0.6f, () => 
            {
                // The text is set from the state before the toggle, so it ends up naming the
                // action for the new state: an unlocked player becomes locked and the label reads
                // "Unlock".
                lck.text = !c.GetLocked() ? "Unlock" : "Lock";
                c.ToggleLocked();
                sendChat("/lock " + name);
                (scene as Src.GameScenes.GameScene).closeTooltip();
            });

            createText("Trade", 0.7f, () =>
            {
                TradeRequestPacket tr = new TradeRequestPacket();
                tr.objId = id;
                Networking.Client.shared.Send(tr);
                (scene as Src.GameScenes.GameScene).closeTooltip();
            });

            LabelNode mute = null;
            mute = createText(c.GetMuted() ? "Unmute" : "Mute", 0.8f, () =>
            {
                c.ToggleMute();
                // Here the toggle runs first and the label reads the new state, which gives the
                // same result as the lock action.
                mute.text = c.GetMuted() ? "Unmute" : "Mute";
                (scene as Src.GameScenes.GameScene).closeTooltip();
            });

            if (source != null)
            {
                // Invite appears only for a character with no guild, and only when the local
                // player has a guild and a guildRank of at least 2.
                if (source.guildName == "" && (scene as Src.GameScenes.GameScene).map.player.guildName != "" && (scene as Src.GameScenes.GameScene).map.player.guildRank >= 2)
                {
                    createText("Invite", 0.9f, () =>
                    {
                        GuildInvitePacket invite = new GuildInvitePacket();
                        invite.counter = source.name;
                        Client.shared.Send(invite);
                        (scene as Src.GameScenes.GameScene).closeTooltip();
                    });
                }
            }

            //id is set to the name of the character this is attached to.
            this.id = name;
        }

        private void sendChat(String text)
        {
            ChatPacket chat = new ChatPacket();
            chat.text = text;
            Client.shared.Send(chat);
        }

        /// <summary>
        /// Makes a centred bold label at pos times the height and returns it so callers can change
        /// its text later. The callback runs only when the third argument passed to onTouchEnd is
        /// true.
        /// </summary>
        private LabelNode createText(String text, float pos, Callback onTouch)
        {
            LabelNode nameNode = new LabelNode();
            nameNode.textSize = size.Y * 0.06f;
            nameNode.bold = true;
            nameNode.position = new Vector2(size.X / 2, size.Y * pos);
            nameNode.touchable = true;
            nameNode.text = text;
            nameNode.onTouchEnd = delegate (Node n, TouchLocation th, bool c) 
            {
                if (c)
                {
                    onTouch();
                }
            };

            addElement(nameNode);

            return nameNode;
        }
    }
}
