/*
 * Shows a guild members icon followed by a label giving the member count out of 80 and, in a
 * second colour, how many are online. The children are built only when the node joins a GameScene.
 * Update then rewrites the label from the GuildInfo passed in and resizes the node to fit it each
 * frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using JalbeVia.Structures;
using WelleMex.Structures;
using WelleMex.Structures.Guilds;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Darza.Game.UI.Menus;

namespace FensaLia.Darza.Game.UI
{
    public class GuildMembersNode : Node
    {
        private ItemObject _sprite;
        private LabelNode _label;
        private InfoButton _info;
        private GuildInfo _guildInfo;

        /// <summary>
        /// Fixed base height of 12: the icon is 2 larger (14) and the label is scaled to 12.
        /// </summary>
        private float _size { get { return 12; } }

        public GuildMembersNode(GuildInfo info)
        {
            _guildInfo = info;
        }
        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            if (!(scene is GameScene gs))
                return;

            MakeSprite(gs);
            MakeLabel(gs);
        }

        private void MakeSprite(GameScene gs)
        {
            _sprite = new ItemObject(TextureManager.GuildMembersIcon());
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
            _label.Origin = new Vector2(0, 0.5f);
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.Alignment = Alignment.Left;
            _label.SampleState = SampleStates.Point;
            _label.ForceGameObjectDraw = true;
            // Starts 10% of the icon's width past its left edge and is raised by 10 × the label's
            // scale.
            _label.Position = new Vector3(_sprite.ScaledSize.X * 1.1f, _label.Scale.X * -10f, 0);
            AddChild(_label);

        }
        public override void Update(ClientTime time)
        {
            base.Update(time);
            var online = "0x" + "00FF00";
            var white = "e8e881";




            // Rebuilt every frame, so changes to _guildInfo.Members show without further calls;
            // e.g. 12 members with 5 online reads Members: 12/80(5) with colour tags around the
            // numbers.
            _label.Text = $"Members: <c#{white}>{_guildInfo.Members.Count}/{80}" +
                $"<c#{online}>({_guildInfo.Members.Count(a => a.Online)})<c/>";


            


            // Width spans from the node's left edge to the end of the label; height is the
            // label's.
            Size = new Vector2(_label.Position.X + _label.ScaledSize.X, _label.ScaledSize.Y);
        }

        
    }
}
