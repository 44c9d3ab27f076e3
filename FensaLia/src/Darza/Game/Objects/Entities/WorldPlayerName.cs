using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using WelleMex.Packets;

namespace FensaLia.Darza.Game.Objects.Entities
{
    /// <summary>
    /// The name plate shown above another player in the world: the name, with the shield tier
    /// badge on its left and the platform badge on its right. It is the character's Label, so the
    /// character keeps it placed above itself.
    /// </summary>
    public class WorldPlayerName : LabelNode
    {
        private readonly Character _owner;
        private readonly ItemObject _shield;
        private readonly ItemObject _platform;

        public WorldPlayerName(Character owner)
        {
            _owner = owner;

            Alignment = Alignment.Center;
            Font = GameFont.Jaunt32;
            ScaledParagraphWidth = 500;
            Outlined = true;
            ScaleTo(0.4f);
            Origin = new Vector2(0.5f, 1);
            LockRotation = true;

            // Badges are children, so they take the plate's scale and sit beside the text at
            // 80% of the line height.
            _shield = new ItemObject
            {
                Origin = new Vector2(1, 0.5f),
                ParentAnchor = new Vector2(0, 0.5f),
                SampleState = SampleStates.Point,
                Hidden = true
            };
            AddChild(_shield);

            _platform = new ItemObject
            {
                Origin = new Vector2(0, 0.5f),
                ParentAnchor = new Vector2(1, 0.5f),
                SampleState = SampleStates.Point,
                Hidden = true
            };
            AddChild(_platform);
        }

        public void SetText(string name)
        {
            Text = name;
        }

        /// <summary>
        /// Admins (rank 4) always show tier 8, as name plates do elsewhere in the game.
        /// </summary>
        public void SetShieldTier(int shieldTier)
        {
            if (_owner.Rank == 4)
                shieldTier = 8;
            SetBadge(_shield, TextureManager.GetShieldTier(shieldTier));
        }

        public void SetPlatform(GamePlatform platform)
        {
            SetBadge(_platform, TextureManager.GetPlatformSprite(platform));
        }

        private void SetBadge(ItemObject badge, Sprite sprite)
        {
            badge.SetSprite(sprite);
            badge.ScaleAspectHeight(Font.LineHeight * 0.8f);
            badge.Hidden = false;
        }
    }
}
