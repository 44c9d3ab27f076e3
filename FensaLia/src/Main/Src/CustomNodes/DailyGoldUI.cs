/*
 * Shows the player's daily gold reward as a gold icon and a label, which either counts down to the
 * next claim or offers a collect action. The packet's time field holds the milliseconds remaining,
 * and this node changes it in place. Once the node is added to a scene it is registered for
 * per-frame updates, and stepActions subtracts the elapsed time and redraws the label. Touching
 * the label when no time remains sends a collect request, then restarts the countdown locally
 * until the next UTC midnight.
 */
using System;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Engine.Scenes;

namespace FensaLia.Main.Src.CustomNodes
{
    public class DailyGoldUI : Node
    {
        private DailyGoldPacket pkt;
        private LabelNode text;

        /// <summary>
        /// Clears the references after the base teardown so the label and packet are not kept alive
        /// through this node.
        /// </summary>
        public override void dispose()
        {
            base.dispose();

            text = null;
            pkt = null;
        }

        public DailyGoldUI(DailyGoldPacket pkt, float size)
        {
            this.pkt = pkt;

            SpriteNode img = new SpriteNode(TextureLibrary.gold);
            // Scales the icon so its height equals size, and anchors it at the left edge,
            // vertically centred.
            img.scale = new Vector2(size / img.texture.Height);
            img.anchorPoint = new Vector2(0, 0.5f);
            addChild(img);

            text = new LabelNode();
            text.bold = true;
            text.textSize = size;
            text.hAlign = Engine.Nodes.HorizontalAlignment.Left;
            addChild(text);
            // Set after the icon is scaled, so the label starts 20% of the icon's width past the
            // icon's right edge.
            text.position.X = img.size.X * 1.2f;

            // A remaining time of zero or less means the gold can be collected now.
            if (pkt.time > 0)
            {
                setTime();
            }
            else
            {
                setCollect();
            }

            text.touchable = true;
            text.onTouchEnd = (Node n, TouchLocation t, bool contains) =>
            {
                // Only reacts when the touch ends inside the label and the countdown has run out,
                // so touches during the countdown send nothing.
                if (contains && pkt.time <= 0)
                {
                    Client.shared.Send(new CollectGoldPacket());
                    DateTime now = DateTime.UtcNow;
                    DateTime then;
                    // Adding one to the day throws ArgumentOutOfRangeException on a month's last
                    // day. The catch then rolls over to the first of the next month, or to 1
                    // January of the next year in December.
                    try
                    {
                        then = new DateTime(now.Year, now.Month, now.Day + 1);
                    }
                    catch
                    {
                        if (now.Month != 12) then = new DateTime(now.Year, now.Month + 1, 1);
                        else then = new DateTime(now.Year + 1, 1, 1);
                    }

                    // Milliseconds until the next UTC midnight. For example, at 23:30 UTC this is
                    // 1,800,000, which setTime shows as "30 Min".
                    pkt.time = (long)(then - now).TotalMilliseconds;
                    setTime();
                }
            };
        }

        private void setCollect()
        {
            text.text = String.Format("{0} - Collect", pkt.gold + pkt.bonus);
        }

        private void setTime()
        {
            // Only the largest nonzero unit is shown, and it is truncated. For example, 5,400,000
            // ms is 5400 s, then 90 min, then 1 hour, so the label reads "1 Hours".
            int timeRem = (int)(pkt.time / 1000);
            int secs = timeRem % 60;
            int mins = timeRem / 60;
            int hours = mins / 60;

            if (hours > 0)
            {
                text.text = String.Format("{0} Hours", hours);
            }
            else if (mins > 0)
            {
                text.text = String.Format("{0} Min", mins);
            }
            else
            {
                text.text = String.Format("{0} Sec", secs);
            }
        }

        /// <summary>
        /// Keeps the scene that registered this node, so onRemove unregisters from that same scene.
        /// </summary>
        private Scene _registered;
        public override void onAdd()
        {
            base.onAdd();
            scene.registerForUpdate(this);
            _registered = scene;
        }

        public override void onRemove()
        {
            base.onRemove();
            _registered.removeUpdatingNode(this);
            _registered = null;
        }

        public override void stepActions(float step)
        {
            base.stepActions(step);

            // Takes away the frame's step converted to whole milliseconds, so the countdown runs
            // on frame time rather than on the wall clock.
            pkt.time -= (int)(step * 1000);
            if (pkt.time > 0)
            {
                setTime();
            }
            else
            {
                setCollect();
            }
        }
    }
}
