/*
 * Builds a mock chat line that previews how the player's name looks with a given title. The line
 * holds a label with the name in green followed by a fixed message, with the title icon and the
 * player's shield-tier icon placed to its left. The title icon is skipped when titleType is -1.
 * Every piece is sized to 3.5% of the given height.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.IxvatecPages.Titles
{
    public class ChatPreview : Node
    {
        private LabelNode _text;
        private ItemObject _shield;
        private ItemObject _titleSprite;

        public ChatPreview(Vector2 size, short titleType)
        {
            string username = World.Shared.Player.Name;
            float scaleFactor = 0.035f;
            
            _text = new LabelNode();
            _text.Font = GameFont.Jaunt;
            _text.ScaleTo(size.Y * scaleFactor);
            _text.ParentAnchor = new Vector2(0f, 0.5f);
            _text.Origin = new Vector2(0f, 0.5f);
            _text.Position = new Vector3(0, 0, 0);
            _text.Text = $"<c#00FF00>{username}<c/> Wow! What a cool title.";
            _text.SampleState = SampleStates.Point;
            _text.Layer = 99999;
            _text.ForceGameObjectDraw = true;
            AddChild(_text);

            // With a title icon, the shield is pushed further left by the icon's X offset, so the
            // line reads shield, title, text. With -1 the offset stays zero and the shield sits
            // directly left of the text.
            Vector3 titleOffset = Vector3.Zero;
            if (titleType != -1)
            {
                TitleData titleData = GameData.Shared.Titles[titleType];
                _titleSprite = new ItemObject(TextureManager.GetSprite(titleData.Icon));
                _titleSprite.ScaleAspectHeight(size.Y * scaleFactor);
                _titleSprite.Origin = new Vector2(0f, 0.5f);
                _titleSprite.ParentAnchor = new Vector2(0f, 0.5f);
                // Placed left of the text by its own scaled width plus 2 scaled units of gap, and
                // raised by 1 unit.
                _titleSprite.Position = new Vector3(-(_titleSprite.ScaledSize.X + (2 * _titleSprite.Scale.X)),  1 * _titleSprite.Scale.X, 0f);
                AddChild(_titleSprite);
                titleOffset = new Vector3(_titleSprite.Position.X, 0, _titleSprite.Position.Z);
            }

            _shield = new ItemObject(TextureManager.GetShieldTier(World.Shared.Player.ShieldTier));
            _shield.ScaleAspectHeight(size.Y * scaleFactor);
            _shield.Origin = new Vector2(0f, 0.5f);
            _shield.ParentAnchor = new Vector2(0f, 0.5f);
            _shield.Position = new Vector3(-(_shield.ScaledSize.X + (2 * _shield.Scale.X)),  1 * _shield.Scale.X, 0f) + titleOffset;
            AddChild(_shield);
        }
    }
}
