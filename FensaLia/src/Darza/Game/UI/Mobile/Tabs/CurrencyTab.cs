/*
 * Shows a tab with essences, gold, platinum and glory stacked on the right edge, sliding in and
 * out horizontally. The constructor builds the four displays around one shared GameObjectLayer. It
 * records each display's resting X through AddElement and pushes it off-screen by Width. OnOpen
 * and OnClose move the displays in staggered order between those positions. While the tab is
 * visible, LateUpdate sends fresh formatted totals to the gold, platinum and glory displays. The
 * essence display is given Player.Essences only when it is constructed.
 */
using System;
using System.Collections.Generic;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Mobile.Tabs
{
    class CurrencyTab : Tab
    {
        private readonly EssencesDisplayNode _essenceNodes;
        private readonly GoldDisplay _gold;
        private readonly PlatinumDisplay _platinum;
        private readonly GloryDisplay _glory;
        private readonly GameObjectLayer _gol;
        /// <summary>
        /// Width is 70% of the tab's height, and AddElement reads it during the constructor. For
        /// example, a Size.Y of 720 gives 504.
        /// </summary>
        public override float Width => (Size.Y * 0.7f) ;
        public override float ButtonScale => 1.3f;
        protected override bool BackgroundTouchable => false;

        private readonly List<Node> _elements = new List<Node>();
        private readonly Dictionary<Node, float> _positions = new Dictionary<Node, float>();

        public CurrencyTab(Vector2 screenSize) : base(screenSize)
        {
            // All four displays are anchored and originated at their bottom-right corner, inset 1%
            // of the screen width plus WidthOffset. They sit at 2%, 25%, 35% and 45% of the screen
            // height from the bottom edge.
            float x = -screenSize.X * 0.01f;
            _gol = new GameObjectLayer();

            _essenceNodes = new EssencesDisplayNode(Player.Essences, 80f, _gol);
            _essenceNodes.Origin = new Vector2(1, 1);
            _essenceNodes.ParentAnchor = new Vector2(1, 1);
            _essenceNodes.Position = new Vector3(x - DarzaWindow.WidthOffset, -screenSize.Y * 0.02f, 0);

            AddChild(_essenceNodes);
            AddElement(_essenceNodes);

            _gold = new GoldDisplay(80f, _gol);
            _gold.Origin = new Vector2(1, 1);
            _gold.ParentAnchor = new Vector2(1, 1);
            _gold.Position = new Vector3(x - DarzaWindow.WidthOffset, -screenSize.Y * 0.25f, 0);
            AddChild(_gold);
            AddElement(_gold);

            _platinum = new PlatinumDisplay(80f, _gol);
            _platinum.Origin = new Vector2(1, 1);
            _platinum.ParentAnchor = new Vector2(1, 1);
            _platinum.Position = new Vector3(x - DarzaWindow.WidthOffset, -screenSize.Y * 0.35f, 0);
            AddChild(_platinum);
            AddElement(_platinum);

            _glory = new GloryDisplay(80f, _gol);
            _glory.Origin = new Vector2(1, 1);
            _glory.ParentAnchor = new Vector2(1, 1);
            _glory.Position = new Vector3(x - DarzaWindow.WidthOffset, -screenSize.Y * 0.45f, 0);
            AddChild(_glory);
            AddElement(_glory);

            AddChild(_gol);
        }
       
        /// <summary>
        /// Stores the resting X and pushes the node right by Width only. OnOpen first places each
        /// node at 1.2 times the larger of Width and the node width, so the first open starts
        /// further out. For example, Width 504 gives a 504 push but a 604.8 open start.
        /// </summary>
        private void AddElement(Node element)
        {
            _elements.Add(element);
            _positions.Add(element, element.Position.X);
            element.Position.X += Width;
        }

        public override Node CreateButton()
        {
            return new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Gold));
        }

        protected override void OnClose(float time)
        {
            float optionTime = time * 0.65f;
            // The close stagger uses 10% of the time, while the open stagger uses 24%. For
            // example, with time 1 and 4 elements, close waits 0, 0.025, 0.05 and 0.075, and open
            // waits 0, 0.06, 0.12 and 0.18.
            float pause = (time * 0.1f);

            int count = _elements.Count;
            float contentWidth = Width;
            for (int i = 0; i < count; i++)
            {
                Node element = _elements[i];
                float pos = _positions[element];

                // Snaps the node to its resting X and cancels running actions before sliding it
                // out, so an interrupted open still closes from a known spot.
                element.Position.X = pos;
                element.RemoveAllActions();
                element.RunAction(
                    NodeAction.Sequence(
                        NodeAction.Wait(pause * (i / (float)count)),
                        NodeAction.MoveXTo(pos + Math.Max(contentWidth * 1.2f, element.Size.X * 1.2f), StepModifier.SlowStart, optionTime)
                    )
                );
            }
        }

        protected override void OnOpen(float time)
        {
            float optionTime = time * 0.65f;
            float pause = (time * 0.24f);

            int count = _elements.Count;
            float contentWidth = Width;
            for (int i = 0; i < count; i++)
            {
                Node element = _elements[i];
                float pos = _positions[element];

                // Starts the node off to the right and eases it back to the X recorded by
                // AddElement.
                element.Position.X = pos + Math.Max(contentWidth * 1.2f, element.Size.X * 1.2f);
                element.RemoveAllActions();
                element.RunAction(
                    NodeAction.Sequence(
                        NodeAction.Wait(pause * (i / (float)count)),
                        NodeAction.MoveXTo(pos, StepModifier.SlowFinish, optionTime)
                    )
                );
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // Skips updates while there is no world or player, or while the tab is hidden.
            if (World.Shared == null || World.Shared.Player == null)
                return;

            if (Hidden)
                return;

            // The "n0" format adds the current culture's group separators and drops decimals. For
            // example, 1234567 becomes "1,234,567" in cultures that group with commas.
            _platinum.UpdatePlatinum(Player.MyPlatinum.ToString("n0"));
            _gold.UpdateGold(Player.MyGold.ToString("n0"));
            _glory.UpdateGlory(Player.MyGlory.ToString("n0"));
        }
    }
}
