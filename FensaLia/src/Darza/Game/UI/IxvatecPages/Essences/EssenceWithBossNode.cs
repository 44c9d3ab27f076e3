/*
 * Builds a bottom-anchored vertical stack: the essence icon at the base, the boss sprite for that
 * essence directly above it, and the boss's name label on top. The children are created only when
 * the node enters a scene, and they are detached when it leaves. Each child is added to this node
 * for placement and registered with a separate icon or text layer for drawing. Hover scaling runs
 * only while the collect page has an emote slot selected. A touch that ends inside the node
 * reports the essence type through OnMouseClick.
 */
using System;
using JalbeVia.Data;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.IxvatecPages.Essences
{
    public class EssenceWithBossNode : Node
    {
        /// <summary>
        /// Read without a null check on every hover, so it must be assigned before mouse events
        /// arrive.
        /// </summary>
        public IxvatecEssenceCollectPage CollectPage;

        public EssenceType EssenceType;
        public ItemObject EssenceIcon;
        public ItemObject BossIcon;
        public LabelNode BossName;
        public Action<EssenceType> OnMouseClick;

        private GameObjectLayer _iconLayer;
        private GameObjectLayer _textLayer;
        private float _height;

        public EssenceWithBossNode(EssenceType essenceType, float height, GameObjectLayer iconLayer, GameObjectLayer textLayer)
        {
            EssenceType = essenceType;
            _height = height;
            _iconLayer = iconLayer;
            _textLayer = textLayer;
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            // The essence type maps to a boss type, which is cast to short to index the shared
            // object table.
            var bossType = (short)Utils.GetEssenceBoss(EssenceType);
            var bossGameData = GameData.Shared.Objects[bossType];

            EssenceIcon = new ItemObject(TextureManager.GetEssence(EssenceType));
            // The essence icon is half the node height and the boss icon is the full height, so
            // the icons stack to 1.5 times height; with height 100 that is 50 plus 100.
            EssenceIcon.ScaleAspectHeight(_height*0.5f);
            EssenceIcon.Origin = new Vector2(0.5f, 1f);
            EssenceIcon.ParentAnchor = new Vector2(0.5f, 1f);
            AddChild(EssenceIcon);
            _iconLayer.AddDrawOnly(EssenceIcon);

            BossIcon = new ItemObject(TextureManager.GetSprite(bossGameData.Id));
            BossIcon.ScaleAspectHeight(_height);
            BossIcon.Origin = new Vector2(0.5f, 1f);
            BossIcon.ParentAnchor = new Vector2(0.5f, 1f);
            // A negative Y moves the boss up from the bottom anchor, so it sits directly on the
            // essence icon.
            BossIcon.Position.Y = -EssenceIcon.ScaledSize.Y;
            AddChild(BossIcon);
            _iconLayer.AddDrawOnly(BossIcon);

            BossName = new LabelNode();
            BossName.Font = GameFont.Jaunt32;
            BossName.ForceGameObjectDraw = true;
            BossName.ParagraphWidth = 250;
            BossName.Alignment = Alignment.Center;
            BossName.Text = bossGameData.Id;
            // The label's scale grows with both the font's line height and the node height; a line
            // height of 32 and a height of 100 give 32 × 100 × 0.0002 = 0.64.
            BossName.Scale = new Vector3(BossName.Font.LineHeight*_height*0.0002f);

            BossName.Origin = new Vector2(0.5f, 1f);
            BossName.ParentAnchor = new Vector2(0.5f, 1f);
            BossName.Position.Y = BossIcon.Position.Y - BossIcon.ScaledSize.Y;
            AddChild(BossName);
            _textLayer.AddDrawOnly(BossName);

            float width = MathF.Max(MathF.Max(EssenceIcon.ScaledSize.X, BossIcon.ScaledSize.X), BossIcon.ScaledSize.X);
            float height = EssenceIcon.ScaledSize.Y + BossIcon.ScaledSize.Y + BossName.ScaledSize.Y;
            // The size sums all three heights, but only the icons' widths are compared, so a wider
            // label is not covered.
            Size = new Vector2(width, height);
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            EssenceIcon.RemoveFromParent();
            BossIcon.RemoveFromParent();
            BossName.RemoveFromParent();
            base.OnRemoveFromScene(scene);
        }

        public override void MouseEntered()
        {
            base.MouseEntered();

            // When CurrentEmoteSlotSelected is -1, no scale animation plays.
            if(CollectPage.CurrentEmoteSlotSelected == -1)
                return;

            // Cancelling running actions first stops an unfinished enter or exit scale from
            // competing with the new one.
            RemoveAllActions();
            RunAction(NodeAction.ScaleTo(1.2f, StepModifier.Overshoot, 0.2f));
        }

        public override void MouseExited()
        {
            base.MouseExited();

            if (CollectPage.CurrentEmoteSlotSelected == -1)
                return;

            RemoveAllActions();
            RunAction(NodeAction.ScaleTo(1f, StepModifier.Overshoot, 0.2f));
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            // Touches released outside the node are ignored.
            if (!contains)
                return;

            OnMouseClick?.Invoke(EssenceType);
        }
    }
}
