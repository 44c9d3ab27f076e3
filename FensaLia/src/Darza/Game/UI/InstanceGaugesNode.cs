/*
 * Shows a title label above a row of gauge icons, each full or empty, inside a GameObjectLayer
 * anchored to the bottom-left. The constructor creates MaxGauges empty gauges, places them with
 * GetPosition and sizes the node through UpdateSize. UpdateCount later swaps sprites so the first
 * count gauges read full, and Bounce plays a brief scale pulse.
 */
using System;
using System.Linq;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using static FensaLia.Data.TextureManager;

namespace FensaLia.Darza.Game.UI
{
    public class InstanceGaugesNode : Node
    {
        public int MaxGauges, Count, Sort;
        public LabelNode Title;
        public ItemObject[] GaugeSprites;
        private GameObjectLayer _gol;

        /// <summary>
        /// max must be at least one, since GetPosition and UpdateSize both read GaugeSprites[0].
        /// </summary>
        public InstanceGaugesNode(string name, int max)
        {
            _gol = new GameObjectLayer();
            _gol.ParentAnchor = new Vector2(0f, 1f);
            _gol.Origin = new Vector2(0f, 1f);
            AddChild(_gol);
            MaxGauges = max;
            Title = new LabelNode();
            Title.Font = Graphics.GameFont.Jaunt32;
            Title.Text = name;
            Title.ParentAnchor = new Vector2(0f, 1f);
            Title.Origin = new Vector2(0f, 1f);
            Title.ScaleTo(20);
            _gol.AddChild(Title);
            GaugeSprites = new ItemObject[MaxGauges];
            for (int i = 0; i < MaxGauges; i++)
            {
                ItemObject newGauge = MakeGauge(false);
                GaugeSprites[i] = newGauge;
                _gol.AddChild(newGauge);
                // GetPosition reads GaugeSprites[0], which is assigned on the first pass before
                // its position is computed.
                newGauge.Position = GetPosition(i);
            }
            UpdateSize();
        }

        /// <summary>
        /// Gauges sit side by side, spaced by the first gauge's width: with a gauge 16 wide, index
        /// 3 lands at x = 48. Every gauge is offset on y by minus 10% of the title's scaled height.
        /// </summary>
        public Vector3 GetPosition(int index)
        {
            float x = GaugeSprites[0].ScaledSize.X * index;
            float y = -Title.ScaledSize.Y * .1f;
            return new Vector3(x, y, 0);
        }

        ItemObject MakeGauge(bool full)
        {
            ItemObject obj = new ItemObject(
                new Sprite(full ? LocalSprites.Instance_Gauge_Full : LocalSprites.Instance_Gauge_Empty, LocalTextures.UI, false)
            )
            {
                ParentAnchor = new Vector2(0, .5f),
                Origin = new Vector2(0f, 1f)
            };
            return obj;
        }

        public void UpdateSize()
        {
            // Width allows one gauge more than MaxGauges, or the title width if that is wider: 4
            // gauges 16 wide give max(80, title width). Height stacks one gauge on the title.
            float x = Math.Max((GaugeSprites[0].ScaledSize.X * (MaxGauges + 1)), Title.ScaledSize.X);
            float y = GaugeSprites[0].ScaledSize.Y + Title.ScaledSize.Y;
            Size = new Vector2(x, y);
            _gol.Size = Size;
        }

        public void UpdateCount(int count)
        {
            // Counts above MaxGauges are clamped, so 7 with 5 gauges fills all five; a negative
            // count leaves every gauge empty.
            count = Math.Min(count, MaxGauges);
            Count = count;
            Sprite sprite = new Sprite(LocalSprites.Instance_Gauge_Full, LocalTextures.UI, true);
            Sprite empty = new Sprite(LocalSprites.Instance_Gauge_Empty, LocalTextures.UI, true);
            // Gauges below count show full; the rest are set back to empty.
            for (int i = 0; i < MaxGauges; i++)
                GaugeSprites[i].SetSprite(i < count ? sprite : empty, false);
        }
        public void Bounce()
        {
            // The running grow action is removed first, so repeated calls restart the pulse
            // instead of stacking two scale sequences.
            this.RemoveAction("grow");
            this.RunAction(NodeAction.Sequence(
                NodeAction.ScaleTo(1.05f, JalbeVia.Structures.StepModifier.EaseOut, 0.1f),
                NodeAction.ScaleTo(1f, JalbeVia.Structures.StepModifier.EaseIn, 0.1f)
            ), "grow");
        }
    }
}
