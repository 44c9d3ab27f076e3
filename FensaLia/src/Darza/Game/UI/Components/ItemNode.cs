/*
 * Builds a display tile for either a currency amount or an inventory item. The icon is anchored
 * bottom-centre, a count badge is pinned to the icon's top corner, a name label is offset by the
 * icon's height, and the node is sized to fit. Each child is also registered draw-only on the
 * caller's icon or text layer. Item tiles can carry an animation that plays only while hovered and
 * swaps the icon's sprite on every frame. They can also carry a particle effect that LateUpdate
 * keeps aligned with the icon. Tapping an item tile asks the world to show that item's tooltip.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using System;

namespace FensaLia.Darza.Game.UI.Components {

    public class ItemNode : Node {
        /// <summary>
        /// Set only by the item constructor; the currency constructor leaves it at its default.
        /// </summary>
        public Item Item;
        public ItemObject Icon;
        public LabelNode Name;
        public LabelNode Count;

        private bool _mouseHovered;

        private Animation _animation;
        private ParticleSystem<ParticleData> _particleSystem;

        /// <summary>
        /// Currency tiles always get a count badge showing the bare amount, with no "x" prefix,
        /// whatever that amount is.
        /// </summary>
        public ItemNode(Currency currency, int amount, float height, GameObjectLayer iconLayer, GameObjectLayer textLayer) {
            Icon = new ItemObject(TextureManager.GetSprite(currency));
            Icon.ScaleAspectHeight(height);
            Icon.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Icon.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);

            AddChild(Icon);
            iconLayer.AddDrawOnly(Icon);

            Count = new LabelNode();
            Count.Font = Graphics.GameFont.Jaunt32;
            Count.ForceGameObjectDraw = true;
            Count.Text = $"{amount}";
            // The badge height is a fixed 4, independent of the tile height passed in.
            Count.ScaleAspectHeight(4);
            Count.ParentAnchor = new Microsoft.Xna.Framework.Vector2(1f, 0f);
            Count.Origin = new Microsoft.Xna.Framework.Vector2(0.77f, 0.2f);

            Icon.AddChild(Count);
            textLayer.AddDrawOnly(Count);

            // Coin badges are centred along the icon's top edge instead of sitting at its corner.
            if (currency == Currency.Coins) {
                Count.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 0f);
                Count.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 0.2f);
            }

            string name = currency.ToString();

            // Two slot currencies get readable names; every other currency shows its enum name
            // unchanged.
            if (currency == Currency.CharSlot) name = "Character Unlock";
            else if (currency == Currency.VaultSlot) name = "Vault Unlock";

            Name = new LabelNode();
            Name.Font = Graphics.GameFont.Jaunt32;
            Name.ForceGameObjectDraw = true;
            Name.ParagraphWidth = 205f;
            Name.Alignment = Alignment.Center;
            Name.Text = name;
            // Name scale is LineHeight × height × 0.0002, e.g. a line height of 32 and a height of
            // 50 give 0.32.
            Name.Scale = new Microsoft.Xna.Framework.Vector3(Name.Font.LineHeight * height * 0.0002f);
            Name.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Name.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            // Offsetting by the icon's scaled height stacks the name against the icon instead of
            // overlapping it, since both share the bottom-centre anchor.
            Name.Position.Y = Icon.Position.Y - Icon.ScaledSize.Y;

            AddChild(Name);
            textLayer.AddDrawOnly(Name);

            // Width is the wider of icon and name, and height is their sum; the badge is not
            // counted.
            float width = MathF.Max(Icon.ScaledSize.X, Name.ScaledSize.X);
            float height2 = Icon.ScaledSize.Y + Name.ScaledSize.Y;
            Size = new Microsoft.Xna.Framework.Vector2(width, height2);

            Touchable = true;
        }

        public ItemNode(Item item, float height, GameObjectLayer iconLayer, GameObjectLayer textLayer) {
            Item = item;

            ItemData data = JalbeVia.Data.GameData.Shared.Items[item.Type];
            Icon = new ItemObject(TextureManager.GetSprite(data.Id));
            Icon.ScaleAspectHeight(height);
            Icon.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Icon.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);

            // Textile items use the same textile for both masks.
            if (data is TextileData td) {
                Icon.Mask1 = td.Textile;
                Icon.Mask2 = td.Textile;
            }

            AddChild(Icon);
            iconLayer.AddDrawOnly(Icon);

            // The badge appears only for stacks above one, e.g. a count of 5 shows "x5".
            if (item.Count > 1) {
                Count = new LabelNode();
                Count.Font = Graphics.GameFont.Jaunt32;
                Count.ForceGameObjectDraw = true;
                Count.Text = $"x{item.Count}";
                Count.ScaleAspectHeight(4);
                Count.ParentAnchor = new Microsoft.Xna.Framework.Vector2(1f, 0f);
                Count.Origin = new Microsoft.Xna.Framework.Vector2(0.77f, 0.2f);

                Icon.AddChild(Count);
                textLayer.AddDrawOnly(Count);
            }

            // Skins build their animation from their own data; other items with textures animate
            // from the first texture. Both start in the Attack state, and each frame change calls
            // OnFrameIncremented to update the icon.
            if (data is SkinData || data.Textures.Length > 0) {
                if (data is SkinData) _animation = new Animation(data);
                else _animation = new Animation(data.File, data.Textures[0], data, false);
                _animation.SetState(AnimationState.Attack, false);
                _animation.FrameIncremented = OnFrameIncremented;
            }

            if (!string.IsNullOrEmpty(data.Effect)) {
                _particleSystem = ParticleSystem<ParticleData>.GetParticleSystem(data.Effect);
                _particleSystem.SetExactScale(Icon.ExactScale);
                // Initial effect placement, 0.4 of the icon's Y scale below the icon position;
                // LateUpdate recomputes it every frame.
                _particleSystem.SetExactPosition(Icon.ExactPosition - new Microsoft.Xna.Framework.Vector3(0f, Icon.Scale.Y, 0f) * 0.4f);
                iconLayer.AddDrawOnly(_particleSystem);
            }

            Name = new LabelNode();
            Name.Font = Graphics.GameFont.Jaunt32;
            Name.ForceGameObjectDraw = true;
            Name.ParagraphWidth = 205f;
            Name.Alignment = Alignment.Center;
            Name.Text = data.Id;
            Name.Scale = new Microsoft.Xna.Framework.Vector3(Name.Font.LineHeight * height * 0.0002f);
            Name.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Name.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Name.Position.Y = Icon.Position.Y - Icon.ScaledSize.Y;

            if (data is SkinData skinData) {
                // Skin names are tinted by their character class through GetColor.
                Name.Color = GetColor(skinData.CharacterType);
            }

            AddChild(Name);
            textLayer.AddDrawOnly(Name);

            float width = MathF.Max(Icon.ScaledSize.X, Name.ScaledSize.X);
            float height2 = Icon.ScaledSize.Y + Name.ScaledSize.Y;
            Size = new Microsoft.Xna.Framework.Vector2(width, height2);

            Touchable = true;
        }

        /// <summary>
        /// Puts the animation's current frame on the icon and keeps its height. The height is read
        /// before the sprite swap so every frame is fitted to the same height. Large sprites get a
        /// 0.25 horizontal origin in place of the centre. Both branches set width = height × frame
        /// width ÷ frame height: a 16×8 frame at height 40 gives 80×40, and an 8×16 frame gives
        /// 20×40.
        /// </summary>
        private void OnFrameIncremented(int frame, Sprite sprite) {
            Graphics.GameTexture texture = sprite.Texture;
            Microsoft.Xna.Framework.Rectangle coords = sprite.Coords;
            float height = Icon.Size.Y;

            if (sprite.Large)
                Icon.Origin = new Microsoft.Xna.Framework.Vector2(0.25f, 1f);
            else
                Icon.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);

            Icon.SetSprite(new Graphics.Data.SpriteData() {
                Texture = texture,
                Coords = coords
            });

            if (Icon.Coords.Width > Icon.Coords.Height) {
                float s = (float)Icon.Coords.Height / Icon.Coords.Width;
                Icon.Size = new Microsoft.Xna.Framework.Vector2(height / s, height);
            }
            else {
                float s = (float)Icon.Coords.Width / Icon.Coords.Height;
                Icon.Size = new Microsoft.Xna.Framework.Vector2(height * s, height);
            }
        }

        public override void TouchEnded(Microsoft.Xna.Framework.Input.Touch.TouchLocation touch, bool contains) {
            base.TouchEnded(touch, contains);
            if (!contains) return;

            // Only non-blank items open a tooltip.
            if (Item != Item.Blank)
                World.Shared.ShowTooltip(Item, true);
        }

        public override void LateUpdate(ClientTime time) {
            base.LateUpdate(time);

            // The badge copies the node's alpha so fades on the tile reach it too.
            if (Count != null) Count.Alpha = Alpha;

            // The effect is updated here, between its Update and LateUpdate calls, and then
            // rescaled to the icon's scale times its size. It is also moved 0.4 of the icon's
            // scaled height from the icon position, so it keeps up with icon resizes from
            // OnFrameIncremented.
            if (_particleSystem != null) {
                _particleSystem.Update(time);
                _particleSystem.SetExactScale(Icon.ExactScale * new Microsoft.Xna.Framework.Vector3(Icon.Size.X, Icon.Size.Y, Icon.Size.Y));
                _particleSystem.SetExactPosition(Icon.ExactPosition - new Microsoft.Xna.Framework.Vector3(0f, Icon.Size.Y * Icon.ExactScale.Y, 0f) * 0.4f);
                _particleSystem.LateUpdate(time);
            }

            // The animation advances only while hovered. The overrides below set and clear
            // _mouseHovered.
            if (_mouseHovered) _animation?.Update(time.ElapsedSec);
        }

        public override void MouseEntered() {
            base.MouseEntered();
            _mouseHovered = true;
        }

        public override void MouseExited() {
            base.MouseExited();
            _mouseHovered = false;
        }

        /// <summary>
        /// Maps a character-class type code to its name colour; any type not listed falls back to
        /// white.
        /// </summary>
        public Microsoft.Xna.Framework.Color GetColor(short type) {
            ObjectType mtype = (ObjectType)type;

            switch (mtype) {
                case ObjectType.Wizard_s: return new(132, 67, 171);
                case ObjectType.Archer_s: return new(199, 37, 57);
                case ObjectType.Knight_s: return new(77, 133, 208);
                case ObjectType.Priest_s: return new(115, 124, 129);
                case ObjectType.Prisoner_s: return new(120, 67, 67);
                case ObjectType.Gravedigger_s: return new(132, 89, 58);
                case ObjectType.Jouster_s: return new(76, 93, 155);
                case ObjectType.Summoner_s: return new(242, 190, 33);
                case ObjectType.Mender_s: return new(175, 55, 39);
                default: return Microsoft.Xna.Framework.Color.White;
            }
        }
    }
}
