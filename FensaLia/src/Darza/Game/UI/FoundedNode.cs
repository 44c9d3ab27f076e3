/*
 * Shows a guild's founding date as an icon followed by a "Founded: date" label. The children are
 * built only when the node is added to a GameScene. Update then reformats the date every frame
 * using the device culture's short date pattern and resizes the node to fit the label.
 */
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using WelleMex.Structures.Guilds;

namespace FensaLia.Darza.Game.UI
{
    public class FoundedNode :Node
    {
        private FensaLia.Darza.Game.Objects.ItemObject _sprite;
        private LabelNode _label;
        private InfoButton _info;

        GuildInfo _guildInfo;

        /// <summary>
        /// The base height: the icon is 2 units larger, and the label is scaled to this value.
        /// </summary>
        private float _size => 12;


        public FoundedNode(GuildInfo info)
        {
        _guildInfo = info;
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            // For scenes other than GameScene, no icon or label is created.
            if (scene is not GameScene gs) return;
            MakeSprite(gs);
            // MakeLabel places the label using `_sprite.ScaledSize`, so MakeSprite must run first.
            MakeLabel(gs);
        }

        private void MakeSprite(GameScene gs)
        {
            _sprite = new FensaLia.Darza.Game.Objects.ItemObject(TextureManager.GuildFoundedIcon());
            _sprite.Origin = new Vector2(0, 0.5f);
            _sprite.ParentAnchor = new Vector2(0, 0.5f);
            _sprite.Size = new Vector2(_size + 2);
            AddChild(_sprite);
        }

        private void MakeLabel(GameScene gs)
        {
            _label = new LabelNode();
            _label.Font = GameFont.Jaunt;
            _label.ScaleTo(_size);
            _label.Origin = new Vector2(0f, 0.5f);
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.Alignment = Alignment.Left;
            _label.SampleState = SampleStates.Point;
            _label.ForceGameObjectDraw = true;
            // The label sits right of the icon with a 10% gap and is raised by 10 times its own
            // scale.
            _label.Position = new Vector3(_sprite.ScaledSize.X * 1.1f, (_label.Scale.X * -10), 0);
            AddChild(_label);
        }
        public override void Update(ClientTime time)
        {
            base.Update(time);
            string founded = _guildInfo.CreationDate.ToString(DarzaWindow.Broker.GetCultureInfo().DateTimeFormat.ShortDatePattern);
            string text_color = "e8e881";
            // The <c#…><c/> markup colors only the date part of the label.
            _label.Text = "Founded: <c#" + text_color + ">" + founded + "<c/>";
            // The width runs from the node's left edge to the end of the label, since the label
            // starts at its X offset.
            Size = new Vector2(_label.Position.X + _label.ScaledSize.X, _label.ScaledSize.Y);
        }
    }
}
