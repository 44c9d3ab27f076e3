/*
 * Shows a randomly chosen non-admin emote icon, followed by a label that counts unlocked emotes
 * against the non-admin total. Both are built only when the node is added to a GameScene. The
 * sprite is built first, because the label's X position depends on its width. Each Update rebuilds
 * the label text, adds the admin-emote count in another colour for players of rank 2 or above, and
 * resizes the node to fit. It also advances the emote animation, whose frame callback copies each
 * new frame onto the sprite.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using System;
using System.Linq;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace FensaLia.Darza.Game.UI.Menus.Emotes
{
    public class EmotesUnlockedNode : Node
    {
        private ItemObject _sprite;
        private LabelNode _label;
        private InfoButton _info;
        private Animation _animation;

        /// <summary>
        /// A shared size unit: it sets the label scale, and the sprite side is size + 2 = 14.
        /// </summary>
        private float size => 12;

        public EmotesUnlockedNode() : base() { }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            if (scene is not GameScene gs) return;
            MakeRandomEmoteSprite(gs);
            MakeLabel(gs);
        }

        private void MakeRandomEmoteSprite(GameScene gs)
        {
            var emotes = GameData.Shared.Emotes;
            if (emotes.Count == 0) return;
            // Picks a key by a random index and draws again while the picked emote is marked
            // Admin.
            var key = emotes.Keys.ElementAt(dRandom.Next(emotes.Count));
            while(emotes.TryGetValue(key, out var emote) && emote.Admin)
                key = emotes.Keys.ElementAt(dRandom.Next(emotes.Count));
            if(emotes.TryGetValue(key, out var item))
            {
                _animation = new Animation(item.File, item.Textures[0], item, false);
                // The animation runs in its Attack state, and FrameIncremented passes each frame
                // to SetItemSprite.
                _animation.SetState(AnimationState.Attack, false);
                _animation.FrameIncremented = SetItemSprite;
                // The sprite shows the item's sprite at the item's Index until the first frame
                // callback replaces it.
                _sprite = new ItemObject(TextureManager.GetSprite(item.File, item.Index, false));
                _sprite.Origin = new XnaVector2(0, 0.5f);
                _sprite.ParentAnchor = new(0, 0.5f);
                _sprite.Size = new(size + 2);
                AddChild(_sprite);
            }
        }

        private void MakeLabel(GameScene gs)
        {
            var total = GameData.Shared.Emotes.Values.Count(emote => !emote.Admin);
            var color = "0xf6ca00";
            _label = new LabelNode();
            _label.Font = GameFont.Jaunt;
            _label.ScaleTo(size);
            _label.Origin = new XnaVector2(0, 0.5f);
            _label.ParentAnchor = new XnaVector2(0, 0.5f);
            _label.Alignment = Alignment.Left;
            // The <c#…> markup colours the count, e.g. "Unlocked: 3/10" with 3/10 in yellow.
            _label.Text = $"Unlocked: <c#{color}>{Player.UnlockedEmotes.Count}/{total}<c/>";
            _label.SampleState = SampleStates.Point;
            _label.ForceGameObjectDraw = true;
            // _sprite stays null when no emotes exist, and the label then starts at 0; otherwise
            // it starts one unit past the sprite's width.
            _label.Position = new((_sprite?.ScaledSize.X ?? 0) + 1, -1, 0);
            AddChild(_label);
        }

        private void SetItemSprite(int id, Sprite sprite)
        {
            var texture = sprite.Texture;
            var coords = sprite.Coords;
            _sprite.Texture = texture;
            _sprite.Coords = coords;
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
            // Outside a GameScene nothing was built, so the update stops here.
            if (_label == null) return;
            var total = GameData.Shared.Emotes.Values.Count(emote => !emote.Admin);
            var color = "0xf6ca00";
            var text = $"Unlocked: <c#{color}>{Player.UnlockedEmotes.Count}/{total}<c/>";
            // With no player, the nullable comparison is false and no admin count is added.
            if(World.Shared.Player?.Rank >= 2)
            {
                var count = GameData.Shared.Emotes.Values.Count(emote => emote.Admin);
                if (count > 0)
                    text += $"<c#ff008b>+{count}<c/>";
            }
            _label.Text = text;
            // The width runs from the node's left edge to the end of the label, e.g. label X 15
            // and width 60 give 75.
            Size = new(_label.Position.X + _label.ScaledSize.X, _label.ScaledSize.Y);
            _animation?.Update(time.ElapsedSec);
        }
    }
}
