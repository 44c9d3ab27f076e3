/*
 * Shows a loot boost's remaining time as an icon with an mm:ss countdown. Once the node is added
 * to a scene it is registered for per-frame updates. Each step takes the elapsed milliseconds off
 * the time, refreshes the label, and when time goes below zero clears the GameScene's lootBoost
 * and disposes itself.
 */
using System;
using System.Linq;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Data;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Src.GameScenes;

namespace FensaLia.Main.Src.CustomNodes
{
    public class LootBoostUI : Node
    {
        private LabelNode lbl;

        /// <summary>
        /// The remaining time in milliseconds.
        /// </summary>
        private double time;

        public LootBoostUI(float size, int time)
        {
            this.time = time;

            GameObjectNode go = new GameObjectNode();
            ObjStruct os = DataLibrary.objects[2572];
            go.setup(os.File, os.Index);
            go.scale = new Vector2(size / go.src.Height);
            addChild(go);

            lbl = new LabelNode();
            lbl.bold = true;
            lbl.outlined = true;
            lbl.textSize = size;
            lbl.hAlign = HorizontalAlignment.Left;
            lbl.position.X = go.size.X;
            addChild(lbl);
        }

        public override void stepActions(float step)
        {
            base.stepActions(step);

            // Subtracts the frame step converted to whole milliseconds.
            time -= (int)(step * 1000);

            if (time < 0)
            {
                (scene as GameScene).lootBoost = null;
                dispose();
            }
            else
            {
                // Drops the partial second, then splits the remainder into minutes and seconds.
                // For example, 125,400 ms is 125 s, which shows as "02:05".
                int secs = (int)(time - (time % 1000)) / 1000;
                int seconds = secs % 60;
                int minutes = secs / 60;

                lbl.text = format(minutes, 2) + ":" + format(seconds, 2);
            }
        }

        /// <summary>
        /// Left-pads with zeros up to minZero characters. Longer values, such as 120 minutes, keep
        /// all their digits.
        /// </summary>
        public static string format(int val, int minZero)
        {
            string val1 = val.ToString();
            while (val1.Length < minZero)
            {
                val1 = "0" + val1;
            }
            return val1;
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
    }
}
