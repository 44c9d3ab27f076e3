/*
 * Shows three essence slots, rebuilt from Player.Essences in the constructor and whenever the
 * client receives an EssenceUpdate packet. The packet handler is registered in the constructor and
 * removed in OnRemoveFromScene, so a display taken out of its scene stops rebuilding. Every
 * rebuild discards the previous three EssenceNode children of the inner GameObjectLayer and
 * creates new ones.
 */
using JalbeVia.Data;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Darza.Networking;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using WelleMex.Packets;
using WelleMex.Packets.Game;

namespace FensaLia.Darza.Game.UI.Mobile.Tabs
{
    class EssenceNodesDisplay : Node
    {
        internal EssenceNode[] essenceNodes;
        internal GameObjectLayer gol;

        internal EssenceNodesDisplay()
        {
            essenceNodes = new EssenceNode[3];
            gol = new GameObjectLayer();
            this.AddChild(gol);

            // Must run before Size is set, because Size reads the positions and sizes of nodes 0
            // and 2.
            UpdateEssences();

            // Width is node 2's X plus three times node 2's width. Height is taken from node 0.
            this.Size = new Vector2(essenceNodes[2].Position.X + essenceNodes[2].Size.X * 3, essenceNodes[0].Size.Y);
            Client.AddHandler(GmPacketType.EssenceUpdate, this.UpdateDisplays);
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);

            Client.RemoveHandler(GmPacketType.EssenceUpdate, this.UpdateDisplays);
        }

        public void UpdateEssences()
        {
            //Cleanse the existing nodes
            for (int i = 0; i < essenceNodes.Length; i++)
            {
                // Removes the old nodes from the layer first, so repeated updates do not stack
                // duplicate nodes.
                EssenceNode on = essenceNodes[i];
                if (on != null)
                {
                    gol.RemoveChild(on);
                    essenceNodes[i] = null;
                }
            }


            //calculate new positions of essence nodes.
            for (int i = essenceNodes.Length - 1; i >= 0; i--)
            {
                EssenceNode display = new EssenceNode(Player.Essences[2 - i], 100f);
                display.Origin = new Vector2(1, 1);
                display.Position = new Vector3(25, 0, 0) - new Vector3(133 * (i + 1), 0, 0);
                display.Touchable = true;
                // Hover text is the essence type's name plus " Essence", or "Empty Essence Slot"
                // when the slot has no essence.
                display.HoverText = (display.Essence != null) ? Utils.GetEssenceName(display.Essence.Value.EssenceType) + " Essence" : "Empty Essence Slot";

                gol.AddChild(display);
                essenceNodes[i] = display;

            }

        }
        /// <summary>
        /// Rebuilds all three nodes whatever the packet contains.
        /// </summary>
        private bool UpdateDisplays(GmPacket arg)
        {
            UpdateEssences();

            return true;
        }
    }
}
