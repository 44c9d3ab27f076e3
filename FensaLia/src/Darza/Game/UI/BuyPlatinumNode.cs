/*
 * A touchable "Buy Platinum" entry: an icon with a caption half the icon's height, laid out side
 * by side in a child GameObjectLayer. Every late update it copies its own tint to both children
 * and hides itself while no access token is stored. Ending a touch on it opens a PlatinumProducts
 * screen above the current scene.
 */
namespace FensaLia.Darza.Game.UI
{
    using Data;
    using Graphics;
    using Nodes;
    using Nodes.Actions;
    using FensaLia;
    using FensaLia.Darza.Game.Objects;
    using FensaLia.Darza.Game.UI.Products;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;

    public class BuyPlatinumNode : Node
    {
        private ItemObject _icon;
        private LabelNode _label;

        public BuyPlatinumNode(float height)
        {
            var gol = new GameObjectLayer();
            this.AddChild(gol);

            _icon = new ItemObject(TextureManager.GetSprite("Buy Platinum"));
            _icon.ScaleAspectHeight(height);
            _icon.Origin = new Vector2(0, 0.5f);
            _icon.ParentAnchor = new Vector2(0, 0.5f);
            gol.AddChild(_icon);

            _label = new LabelNode();
            _label.Font = GameFont.Jaunt32;
            _label.Text = "Buy Platinum";
            _label.ForceGameObjectDraw = true;
            _label.Origin = new Vector2(0, 0.5f);
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.ScaleAspectHeight(height * 0.5f);
            gol.AddChild(_label);
            // The caption is placed 10 units right of the icon's scaled width, and Size spans from
            // the icon's left edge to the caption's right edge.
            _label.Position = new Vector3(_icon.ScaledSize.X + 10, 0, 0);

            this.Size = new Vector2(_label.Position.X + _label.ScaledSize.X, _icon.ScaledSize.Y);
            gol.Size = this.Size;

            this.Touchable = true;
            this.TouchColorShift = true;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // The touch colour shift changes this node's Color; copying it to the icon and caption
            // makes the tint show on what is actually drawn.
            _icon.Color = this.Color;
            _label.Color = this.Color;

            // Visibility is rechecked every frame, so the entry appears or disappears as soon as
            // Prefs.access_token is set or cleared.
            this.Hidden = string.IsNullOrEmpty(Prefs.access_token);
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);

            // A new PlatinumProducts screen is added after the base handling on every touch end;
            // layer 1000 draws it above the other screens.
            var scene = new PlatinumProducts(this.Scene.Size);
            scene.Layer = 1000;
            this.Scene.Screens.AddChild(scene);
        }
    }
}
