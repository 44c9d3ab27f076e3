/*
 * Shows the player's guild rank as a rank icon followed by a "Your Rank:" label. The children are
 * built only when the node is added to a GameScene: first the icon, taken from the member entry
 * whose name matches the player's, then the label placed after it. Update rewrites the label text
 * and resizes the node every frame, so a change in Player.MyGuildRank shows without rebuilding
 * anything.
 */
using JalbeVia.Tools;
using System.Linq;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using WelleMex.Structures.Guilds;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using JalbeVia.Data;
using FensaLia;

namespace FensaLia.Darza.Game.UI
{
    public class YourGuildRankNode : Node
	{
        private ItemObject _sprite;
        private LabelNode _label;
        private InfoButton _info;
        private GuildInfo _guildInfo;

        private float size => 12f;

        public YourGuildRankNode(GuildInfo info) 
        {
            _guildInfo = info;
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            var gs = scene as GameScene;

            if (gs == null) return;

            MakeSprite(gs);
            // MakeLabel reads _sprite's scaled width, so MakeSprite must run first.
            MakeLabel(gs);
        }

        private void MakeSprite(GameScene gs)
        {
            var playerName = Player.MyName;

            var myGuildMember = _guildInfo.Members.FirstOrDefault(member => member.Name == playerName);

            // The rank's numeric value selects the rank texture.
            _sprite = new FensaLia.Darza.Game.Objects.ItemObject(TextureManager.GetGuildRank((int)myGuildMember.Rank));

            _sprite.Origin = new Vector2(0, 0.5f);
            _sprite.ParentAnchor = new Vector2(0, 0.5f);
            // The icon is 14 units square, two more than the label height.
            _sprite.Size = new Vector2(size + 2);
            AddChild(_sprite);
        }

        private void MakeLabel(GameScene gs)
        {
            _label = new LabelNode();
            _label.Font = GameFont.Jaunt;
            _label.ScaleTo(size);
            _label.Origin = new Vector2(0, 0.5f);
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.Alignment = Alignment.Left;
            _label.SampleState = SampleStates.Point;
            _label.ForceGameObjectDraw = true;
            // The label starts 10% past the icon's width, and its Y is shifted by -10 times its
            // own scale.
            _label.Position = new Vector3(_sprite.ScaledSize.X * 1.1f, _label.Scale.X * -10, 0);

            AddChild(_label);

        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            var numberColor = "e8e881";

            // The rank name is wrapped in a color tag that uses the hex value in numberColor.
            _label.Text = $"Your Rank: <c#{numberColor}>{Player.MyGuildRank.GetDeclaredName()}<c/>";

            // The width covers the icon, the gap and the text, and the height matches the text.
            Size = new Vector2(_label.Position.X + _label.ScaledSize.X, _label.ScaledSize.Y);
        }
	}
}
