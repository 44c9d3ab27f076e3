/*
 * A 9-slice panel that stacks essences, gold, platinum and glory displays sharing one object
 * layer, with pop-in and shrink-out animations. Every AddChild grows Size through ProcessSize so
 * the child fits inside a 22-unit margin. LateUpdate refreshes the three currency texts from the
 * player's totals and then refits the size. Show and Hide are guarded by the Opened and Closing
 * flags, and both clear running actions before starting their own, so a call made mid-animation
 * replaces the other.
 */
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Darza.Game.UI.Desktop.Menus
{
    public class CurrenciesWidget: Sprite9SliceNode
    {
        private readonly EssencesDisplayNode _essences;
        private readonly GloryDisplay _glory;
        private readonly GoldDisplay _gold;
        private readonly PlatinumDisplay _platinum;
        public bool Closing;
        public bool Opened;

        public CurrenciesWidget(float height): base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Desktop_Tooltip, TextureManager.LocalSprites.Desktop_Tooltip_Insets)
        {
            Color = UIColors.AccentGray;
            // The row height is enlarged by half before it is passed to each display.
            height *= 1.5f;
            SampleState = SampleStates.Point;

            var layer = new GameObjectLayer();
            AddChild(layer);
            
            _essences = new EssencesDisplayNode(Player.Essences, height, layer)
            {
                Origin = new Vector2(0, 1),
                ParentAnchor = new Vector2(0.1f, 1),
                Position = new Vector3(0, -height * 0.75f, 0)
            };
            AddChild(_essences);

            // Each display is anchored 10% across the bottom edge and placed above the one before:
            // its Y is the previous Y minus the previous scaled height, with an extra gap of 3
            // only under gold.
            _gold = new GoldDisplay(height, layer)
            {
                Origin = new Vector2(0, 1),
                ParentAnchor = new Vector2(0.1f, 1),
                Position = new Vector3(0, _essences.Position.Y - _essences.ScaledSize.Y - 3, 0)
            };
            AddChild(_gold);
            
            _platinum = new PlatinumDisplay(height, layer)
            {
                Origin = new Vector2(0, 1),
                ParentAnchor = new Vector2(0.1f, 1),
                Position = new Vector3(0, _gold.Position.Y - _gold.ScaledSize.Y, 0)
            };

            AddChild(_platinum);
            
            // This offset equals platinum's Y minus platinum's height, since platinum sits at
            // gold's Y minus gold's height.
            _glory = new GloryDisplay(height, layer)
            {
                Origin = new Vector2(0, 1),
                ParentAnchor = new Vector2(0.1f, 1),
                Position = new Vector3(0, _gold.Position.Y - _gold.ScaledSize.Y - _platinum.ScaledSize.Y, 0)
            };

            AddChild(_glory);
        }

        public void Show()
        {
            if (Opened)
                return;

            Opened = true;
            // From zero scale the node overshoots to 1.3 and settles at 1, two steps of 0.15 each,
            // while a 0.15 fade-in runs alongside.
            Scale = Vector3.Zero;
            Hidden = false;
            RemoveAllActions();
            RunAction(NodeAction.Sequence
            (
                NodeAction.ScaleTo(1.3f, StepModifier.QuadraticOut, 0.15f),
                NodeAction.ScaleTo(1f, StepModifier.QuadraticIn, 0.15f)
            ));
            RunAction(NodeAction.FadeIn(0.15f, StepModifier.QuadraticOut));
        }

        public void Hide()
        {
            // Returns only while a close is running on a widget that is not open; a Hide on a
            // hidden, idle widget replays the close animation.
            if (Closing && !Opened)
                return;

            Opened = false;
            Closing = true;
            RemoveAllActions();
            RunAction(NodeAction.Sequence
            (
                NodeAction.ScaleTo(0.3f, StepModifier.QuadraticIn, 0.15f),
                NodeAction.RunAction(() =>
                {
                    Hidden = true;
                    Closing = false;
                })
            ));
            RunAction(NodeAction.FadeOut(0.15f, StepModifier.QuadraticIn));
        }

        public override void AddChild(Node child)
        {
            base.AddChild(child);
            ProcessSize(child);
        }

        private void ProcessSize(Node node)
        {
            // The child's extent is its X offset plus width and its negated Y offset plus height,
            // since the displays sit at negative Y above the bottom anchor.
            var edge = new Vector2(node.Position.X, -node.Position.Y) + node.ScaledSize;
            // The margin is subtracted before comparing and added back after, so Size never
            // shrinks. Example: Size (100,80), extent (90,70) gives max(78,90)=90 and
            // max(58,70)=70, plus 22 makes (112,92).
            Size = new Vector2(Math.Max(Size.X - 22, edge.X), Math.Max(Size.Y - 22, edge.Y)) + new Vector2(22, 22);
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            // The parent's alpha is multiplied by this node's own Alpha, so FadeIn and FadeOut
            // also fade the children.
            var alphaMod = alpha * Alpha;

            if (Hidden)
                return;

            Draw9Slice(renderer, alphaMod);

            DrawChildren(renderer, alphaMod);
        }

        public override void LateUpdate(ClientTime time)
        {
            if (Hidden)
                return;

            base.LateUpdate(time);

            // Currency texts refresh only once a shared world with a player exists.
            if (World.Shared == null)
                return;
            
            if (World.Shared.Player == null)
                return;
            
            // "n0" formats with group separators and no decimals in the current culture, e.g.
            // 1234567 becomes "1,234,567".
            _gold.UpdateGold(Player.MyGold.ToString("n0"));
            _platinum.UpdatePlatinum(Player.MyPlatinum.ToString("n0"));
            _glory.UpdateGlory(Player.MyGlory.ToString("n0"));
            
            // The displays are refitted after their texts change, in case a new text altered a
            // display's size.
            ProcessSize(_gold);
            ProcessSize(_platinum);
            ProcessSize(_glory);
        }
    }
}
