/*
 * Builds a touchable "Buy Gold" button from an icon and a label laid out side by side on a child
 * layer. Each LateUpdate copies the node's colour onto both parts and hides the button when
 * Prefs.access_token is null or empty. Every touch end adds a new gold products screen to the
 * scene.
 */
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Desktop;
using FensaLia.Darza.Game.UI.Products;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Object = System.Object;

namespace FensaLia.Darza.Game.UI
{
    public class BuyGoldNode : Node
    {
        private ItemObject _icon;
        private LabelNode _label;

        public BuyGoldNode(float height)
        {
            GameObjectLayer layer = new GameObjectLayer();
            AddChild(layer);

            _icon = new ItemObject(TextureManager.GetSprite("Buy Gold"));
            _icon.ScaleAspectHeight(height);
            _icon.Origin = new Vector2(0, 0.5f);
            _icon.ParentAnchor = new Vector2(0, 0.5f);
            layer.AddChild(_icon);

            _label = new LabelNode();
            _label.Font = GameFont.Jaunt32;
            _label.Text = "Buy Platinum";
            _label.ForceGameObjectDraw = true;
            _label.Origin = new Vector2(0, 0.5f);
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.ScaleAspectHeight(height * 0.5f);
            layer.AddChild(_label);

            // The label starts 10 units to the right of the scaled icon.
            _label.Position = new Vector3(_icon.ScaledSize.X + 10, 0, 0);

            // Size is measured while the text still reads "Buy Platinum", so the button keeps that
            // wider footprint after the text changes below.
            Size = new Vector2(_label.Position.X + _label.ScaledSize.X, _icon.ScaledSize.Y);
            layer.Size = Size;

            _label.Text = "Buy Gold";
            Touchable = true;
            TouchColorShift = true;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // Copying the node's Color onto both children makes any tint applied to the node, such
            // as the touch colour shift, show on the icon and label.
            _icon.Color = Color;
            _label.Color = Color;
            Hidden = string.IsNullOrEmpty(Prefs.access_token);
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);

            // Each touch end creates a separate GoldProducts instance and adds it to the scene's
            // screens.
            GoldProducts products = new GoldProducts(Scene.Size, null);
            products.Layer = 1000;
            Scene.Screens.AddChild(products);
        }
    }
}
