/*
 * Shows a guild's name centred near the top, with its rank icon at the top-right. The node's
 * height is 40% of the screen height and is recomputed in SceneResized.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Components;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class LeaveGuildDisplay : Node
    {
        readonly LabelNode _title;
        readonly ItemObject _rank;
        
        float _height;
        private GameObjectLayer gol;
        
        public LeaveGuildDisplay(Vector2 screenSize, string guildName, int guildRank)
        {
            gol = new GameObjectLayer();
        
            AddChild(gol);
            _height = screenSize.Y * .4f;
        
            _title = new LabelNode()
            {
                Font = GameFont.Jaunt,
                ParentAnchor = new Vector2(0.5f, 0.95f),
                Text = guildName,
                Position = new Vector3(0, -8, 0)
            };
            gol.AddChild(_title);

            _rank = new ItemObject(TextureManager.GetGuildRank(guildRank))
            {
                ParentAnchor = new Vector2(1, 0.95f),
                SampleState = SampleStates.Point
            };
            gol.AddChild(_rank);
        
            Resize();
        }
        void Resize()
        {
            // Both items are scaled to 16% of the node height, for example 64 units on a screen
            // 1000 high. Width is their combined scaled widths plus 35 units of spacing.
            _title.ScaleAspectHeight(_height * .16f);
            _rank.ScaleAspectHeight(_height * .16f);
            Size = new Vector2(_rank.Size.X * _rank.Scale.X + _title.Size.X * _title.Scale.X + 35, _height);

            gol.Size = Size;
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
            // Uses the new scene height, so the display follows resizes the same way it was sized
            // at construction.
            _height = height * .4f;
            Resize();
        }
    }
}
