/*
 * Draws one attainment reward as an icon with an optional count label. The icon and label are
 * children of the node and are also registered as draw-only on a shared GameObjectLayer. MakeIcon
 * must run before MakeLabel and SetSize, because both read Icon, and MakeLabel also reads the data
 * MakeIcon found. RemoveFromLayer unregisters both from the layer. Update and Draw copy the
 * parent's alpha and push this node's color onto both children.
 */
using System;

using JalbeVia.Data;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Items;

using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;

using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Attainments {
    public class RewardNode : Node {
        public AttainmentReward Reward;
        public ItemObject Icon;
        public LabelNode Count;
        private GameObjectLayer _gol;

        private GameObjectData _data;

        public RewardNode(AttainmentReward reward, GameObjectLayer gol) {
            Reward = reward;
            _gol = gol;
        }

        /// <summary>
        /// Picks game data and a sprite by reward type, then builds the icon at 25 units high. EXP
        /// uses a particle sprite with no data, so the textile and stack checks later see null.
        /// </summary>
        public void MakeIcon() {
            GameObjectData data = null;
            Sprite sprite = null;

            switch ( Reward.Type ) {
                case AttainmentRewardEnum.Score:
                    data = GameData.Shared.ObjectsId["Score"];
                    sprite = TextureManager.GetSprite(data.File, data.Index);
                    break;
                // EXP is the only case that leaves data null.
                case AttainmentRewardEnum.EXP:
                    sprite = TextureManager.GetParticle(Particle.Exp);
                    break;
                case AttainmentRewardEnum.Gold:
                    data = GameData.Shared.ObjectsId["Buy Gold"];
                    sprite = TextureManager.GetSprite(data.File, data.Index);
                    break;
                case AttainmentRewardEnum.Item:
                    data = GameData.Shared.ItemsId[Reward.Item];
                    // Skin items are drawn from the character sprite sheet. Other items use the
                    // regular item sprites.
                    if ( data is SkinData )
                        sprite = TextureManager.GetCharacterSprite(data.File, data.Index);
                    else
                        sprite = TextureManager.GetSprite(data.File, data.Index);
                    break;
                case AttainmentRewardEnum.VaultDividerUnlock:
                    data = GameData.Shared.ObjectsId["Vault Unlock Slot"];
                    sprite = TextureManager.GetSprite(data.File, data.Index);
                    break;
                case AttainmentRewardEnum.CharacterDividerUnlock:
                    data = GameData.Shared.ObjectsId["Character Unlock Slot"];
                    sprite = TextureManager.GetSprite(data.File, data.Index);
                    break;
                case AttainmentRewardEnum.CharacterSkin:
                    data = GameData.Shared.CharactersIds[Reward.Item];
                    sprite = TextureManager.GetCharacterSprite(data.File, data.Index);
                    break;
            }

            // Kept for MakeLabel, which reads the stack size from it.
            _data = data;
            Icon = new ItemObject(sprite);
            Icon.ScaleAspectHeight(25f);

            // Textile items show their textile pattern through both masks.
            if ( data is TextileData textile ) {
                Icon.Mask1 = textile.Textile;
                Icon.Mask2 = textile.Textile;
            }

            AddChild(Icon);
            _gol.AddDrawOnly(Icon);
        }

        /// <summary>
        /// Builds the count label under the icon. For most rewards the amount goes through
        /// AttainmentRewardNode.ToKMB. Item and skin rewards use their own text rules, below.
        /// </summary>
        public void MakeLabel() {
            var hasstack = false;

            // Only ItemData can report stacking. Other data, or null, counts as not stackable.
            if ( _data is ItemData item )
                hasstack = item.MaxStack > 1;

            Count = new LabelNode();
            Count.Font = Graphics.GameFont.Jaunt;
            Count.ScaleTo(15f);

            var displaycount = AttainmentRewardNode.ToKMB(Reward.Amount);

            // A stackable item with 5 shows "x5". A non-stackable reward with 3 shows "3". An
            // amount of 1 or less shows nothing.
            if ( Reward.Type == AttainmentRewardEnum.Item || Reward.Type == AttainmentRewardEnum.CharacterSkin ) {
                if ( hasstack )
                    displaycount = $"x{Reward.Amount}";
                else if ( Reward.Amount > 1 )
                    displaycount = $"{Reward.Amount}";
                else
                    displaycount = "";
            }

            Count.Text = displaycount;
            // The label is lowered by a third of the icon's scaled height, 8.25 for a 25-high icon
            // at scale 1.
            Count.Position = new Vector3(0f, -Icon.ScaledSize.Y * 0.33f, 0f);
            Count.ForceGameObjectDraw = true;
            AddChild(Count);
            _gol.AddDrawOnly(Count);
        }


        /// <summary>
        /// Reverses the AddDrawOnly calls in MakeIcon and MakeLabel. Both must have run.
        /// </summary>
        public void RemoveFromLayer() {
            _gol.RemoveDrawOnly(Icon);
            _gol.RemoveDrawOnly(Count);
        }

        /// <summary>
        /// The node ends up the same size as the icon's scaled size. Comparing with 0 only keeps
        /// the width from being negative.
        /// </summary>
        public void SetSize() {
            var width = 0;
            var single = Icon.ScaledSize.X;
            var max = MathF.Max(width, single);
            Size = new Vector2(max, Icon.ScaledSize.Y);
        }

        /// <summary>
        /// Needs a parent and both children. Alpha follows the parent, and this node's color is
        /// copied to the label and icon.
        /// </summary>
        public override void Update(ClientTime time) {
            base.Update(time);
            Alpha = Parent.Alpha;
            Count.Color = Color;
            Icon.Color = Color;
        }

        /// <summary>
        /// Repeats the Update syncing after drawing, so the values match when the layer draws the
        /// children.
        /// </summary>
        public override void Draw(GameRenderer renderer, float alpha) {
            base.Draw(renderer, alpha);
            Alpha = Parent.Alpha;
            Count.Color = Color;
            Icon.Color = Color;
        }
    }
}
