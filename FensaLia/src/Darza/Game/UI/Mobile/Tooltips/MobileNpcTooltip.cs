/*
 * Builds the tooltip for an NPC enemy: its sprite, its name, and Trade and Teleport options that
 * appear only when allowed. Choosing an option sends a slash command as a chat packet and then
 * closes the tooltip and the open tab. Elements are registered through the base AddElement in
 * building order, which drives the base slide animation. CreateOption places each option relative
 * to _lastElement, so options must be created after the name label. Two tooltips count as equal
 * when their enemies share a GameId.
 */
using System;
using System.Linq;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Darza.Game.UI.Mobile;
using FensaLia.Darza.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Mobile.Tooltips
{
    public class MobileNpcTooltip : MobileTooltip<Enemy>
    {
        public MobileNpcTooltip(Vector2 screensize, Enemy value) : base(screensize, value)
        {
            // this is used for separating out ItemObjects and other Nodes into separate draw layers
            var embedded = new GameObjectLayer { Size = Size };
            AddChild(embedded);

            var item = new ItemObject();
            item.ParentAnchor = new Vector2(0, 1f);
            item.Origin = new Vector2(0.5f, 1);
            // The sprite is centred on the tooltip width plus WidthOffset and offset by 4% of the
            // height from the parent's (0,1) corner.
            item.Position = new Vector3(Size.X * 0.5f + DarzaWindow.WidthOffset, -Size.Y * 0.04f, 0);

            item.SetSprite(value.DisplaySprite, false);
            item.Mask1 = value.Mask1;
            item.Mask2 = value.Mask2;

            item.ScaleAspectHeight(Size.Y * 0.14f);

            embedded.AddChild(item);
            AddElement(item);
            // label indicating NPC name

            var label = new PlayerName(value.Name, -1, Size.Y * 0.04f, false);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0.5f, 1);
            // The label goes one scaled sprite height plus 2% of the tooltip height past the
            // sprite in negative Y. item.Size.Y * item.Scale.Y is the sprite's drawn height.
            label.Position = new Vector3(item.Position.X,
                                         item.Position.Y - item.Size.Y * item.Scale.Y -
                                         Size.Y * 0.02f, 0);

            AddChild(label);
            AddElement(label);

            //Add interact option for trade
            if (World.WhiteListed_NPCs.Contains(value.Name))
            {
                CreateOption("Trade", (lbl) =>
                {
                    SendCommand("trade", value.GameId.ToString());
                });
            }

            //Add interact option for teleport
            if (value.CanTeleport)
            {
                CreateOption("Teleport", (lbl) =>
                {
                    SendCommand("teleport", value.GameId.ToString());
                });
            }
        }

        /// <summary>
        /// Send a command to the server.
        /// </summary>
        /// <param name="command">The command to send</param>
        /// <param name="parameters">Additional command parameters</param>
        private void SendCommand(string command, string parameters)
        {
            // For example, "trade" with GameId 42 gives "/trade 42". Trim removes the trailing
            // space when no parameters are given.
            var chatString = ("/" + command + " " + parameters).Trim();
            Client.SendPacket(new GmChat { Text = chatString });

            //Close the tooltip and any open tab.
            World.Shared?.CloseTooltip();

            // Closes the mobile tab only when this tooltip sits in a GameScene whose UI is a
            // MobileUI.
            if (this.Scene is GameScene g)
                if (g.GameUI is MobileUI m)
                    m.Tabs.CloseTab();
        }

        /// <summary>
        /// Creates a new option to select.
        /// </summary>
        /// <param name="text">Text to display</param>
        /// <param name="onTouch">Method that will be called when the label is pressed</param>
        private void CreateOption(string text, Action<LabelNode> onTouch)
        {
            LabelNode lbl = new LabelNode
            {
                Font = GameFont.Jaunt32,
                SampleState = SampleStates.Point
            };

            lbl.ScaleTo(Size.Y * 0.06f);
            lbl.Origin = new Vector2(0.5f, 1f);
            lbl.ParentAnchor = new Vector2(0f, 1f);
            // Each option is centred horizontally and placed 8% of the tooltip height past
            // _lastElement in negative Y. For example, at height 720 each option is 57.6 further
            // than the one before. AddElement then makes this label the new _lastElement.
            lbl.Position = new Vector3(Size.X / 2 + DarzaWindow.WidthOffset, _lastElement.Position.Y - Size.Y * 0.08f, 0);
            lbl.Text = text;

            lbl.Touchable = true;
            lbl.TouchColorShift = true;

            lbl.OnTouchEnd = (n, t, c) =>
            {
                // c reports whether the touch ended inside the label, so a release outside does
                // nothing.
                if (!c) return;

                if (onTouch != null)
                    onTouch(lbl);

            };


            AddChild(lbl);
            AddElement(lbl);

        }

        /// <summary>
        /// Anything that is not an Enemy is unequal. Otherwise the enemy's GameId is compared with
        /// the _hash stored in the base class.
        /// </summary>
        public override bool ValueEquals(object other)
        {
            if (!(other is Enemy character))
            {
                return false;
            }
            int hash = GetHash(character);
            return this._hash == hash;
        }

        protected override int GetHash(Enemy value)
        {
            return value.GameId;
        }
    }
}
