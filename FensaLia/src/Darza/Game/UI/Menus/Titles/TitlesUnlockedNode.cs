/*
 * Shows a title-progress line in a GameScene: the icon of a random non-admin title's item,
 * followed by an "Unlocked: x/y" label. Nothing is built when the node is added to any other kind
 * of scene. Each title is linked to its item through TitleToItem and Items, and the item's Admin
 * flag decides whether the title counts. Update rebuilds the label text every frame and, for
 * players of rank 2 or more, appends the number of admin titles. It then resizes the node to cover
 * the icon and the label.
 */
using JalbeVia.Data;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System.Linq;

namespace FensaLia.Darza.Game.UI.Menus.Titles
{
    public class TitlesUnlockedNode : Node
    {
        private ItemObject _sprite;
        private LabelNode _label;
        private InfoButton _info;

        /// <summary>
        /// The shared base size: the label is scaled to 12 and the icon is drawn at 14.
        /// </summary>
        private float size
        {
            get { return 12; }
        }

        public TitlesUnlockedNode()
        {
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            if(!(scene is GameScene gs))
                return;

            MakeRandomEmoteSprite(gs);
            MakeLabel(gs);
        }

        private void MakeRandomEmoteSprite(GameScene gs)
        {
            var titles = GameData.Shared.Titles;

            if (titles.Count == 0)
                return;

            // Picks a random key by position in the key collection, drawing again while the picked
            // title's item is marked Admin.
            short id = titles.Keys.ElementAt(dRandom.Next(titles.Count));

            while (titles.TryGetValue(id, out var t) &&
                GameData.Shared.Items[GameData.Shared.TitleToItem[t.Type]].Admin)
            {
                id = titles.Keys.ElementAt(dRandom.Next(titles.Count));
            }

            if (titles.TryGetValue(id, out var title))
            {
                var itemData = GameData.Shared.Items[GameData.Shared.TitleToItem[title.Type]];
                _sprite = new ItemObject(TextureManager.GetSprite(itemData.File, itemData.Index))
                {
                    Origin = new Vector2(0, 0.5f),
                    ParentAnchor = new Vector2(0, 0.5f),
                    Size = new Vector2(size + 2),
                };

                AddChild(_sprite);
            }
        }

        private void MakeLabel(GameScene gs)
        {
            // The total counts only titles whose item is not Admin, so admin titles never enter
            // the denominator.
            int total = GameData.Shared.Titles.Values.Count(title => !GameData.Shared.Items[GameData.Shared.TitleToItem[title.Type]].Admin);
            string color = "0xf6ca00";
            
            _label = new LabelNode
            {
                Font = GameFont.Jaunt,
            };
            _label.ScaleTo(size);
            _label.Origin = new Vector2(0, 0.5f);
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.Alignment = Alignment.Left;
            _label.Text = $"Unlocked: <c#{color}>{Objects.Entities.Player.UnlockedTitles.Count}/{total}<c/>";
            _label.SampleState = SampleStates.Point;
            _label.ForceGameObjectDraw = true;
            // Puts the label 1 unit to the right of the icon's scaled width.
            _label.Position = new Vector3(_sprite.ScaledSize.X + 1, -1, 0);

            AddChild(_label);
        }

        private void SetItemSprite(int id, Sprite sprite)
        {
            var tex = sprite.Texture;
            var coords = sprite.Coords;

            _sprite.Texture = tex;
            _sprite.Coords = coords;
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            string color = "0xf6ca00";
            int total = GameData.Shared.Titles.Values.Count(title => !GameData.Shared.Items[GameData.Shared.TitleToItem[title.Type]].Admin);

            string newText = $"Unlocked: <c#{color}>{Objects.Entities.Player.UnlockedTitles.Count}/{total}<c/>";

            // For rank 2 and above, the admin title count is shown as a separate "+n" after the
            // total, only when it is above zero.
            if (World.Shared.Player?.Rank >= 2)
            {
                int adminTotal = GameData.Shared.Titles.Values.Count(title => GameData.Shared.Items[GameData.Shared.TitleToItem[title.Type]].Admin);

                if (adminTotal > 0)
                {
                    newText += $"<c#ff008b>+{adminTotal}<c/>";
                }
            }

            _label.Text = newText;
            // Width runs from the node's left edge to the label's right edge, and height matches
            // the label.
            Size = new Vector2(_label.Position.X + _label.ScaledSize.X, _label.ScaledSize.Y);
        }
    }
}
