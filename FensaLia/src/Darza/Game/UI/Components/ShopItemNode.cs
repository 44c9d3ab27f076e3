/*
 * Builds a shop tile that stacks an icon, a name label and a price node, and asks for purchase
 * confirmation when tapped. The two constructors run the same layout, one from an Item and one
 * from a raw item type, so a layout change must go into both. Only the type is stored, and a tap
 * looks the item data up again to fill the alert text. Choosing button index 0 in the alert sends
 * a buy packet for that type. Hover grows the tile to 1.2 and leaving shrinks it back to 1. Both
 * first clear running actions so the two tweens never run at once.
 */
using JalbeVia.Tools;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.IxvatecPages.Titles;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using System;

namespace FensaLia.Darza.Game.UI.Components {

    public class ShopItemNode : Node {
        public ItemObject Icon;
        public LabelNode Name;
        public PriceNode Price;

        /// <summary>
        /// The only state needed after construction; the tap handler and the buy packet both use
        /// it.
        /// </summary>
        private short Type;

        public ShopItemNode(Item item, float height, GameObjectLayer iconLayer, GameObjectLayer textLayer) {
            Type = item.Type;

            ItemData data = GameData.Shared.Items[item.Type];
            Icon = new ItemObject(TextureManager.GetSprite(data.Id));
            Icon.ScaleAspectHeight(height);
            Icon.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Icon.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);

            AddChild(Icon);
            iconLayer.AddDrawOnly(Icon);

            Name = new LabelNode();
            Name.Font = Graphics.GameFont.Jaunt32;
            Name.ForceGameObjectDraw = true;
            Name.ParagraphWidth = 205f;
            Name.Alignment = Alignment.Center;
            Name.Text = data.Id;
            // Same scale formula as the item tiles: LineHeight × height × 0.0002.
            Name.Scale = new Microsoft.Xna.Framework.Vector3(Name.Font.LineHeight * height * 0.0002f);
            Name.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Name.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Name.Position.Y = Icon.Position.Y - Icon.ScaledSize.Y;

            AddChild(Name);
            textLayer.AddDrawOnly(Name);

            Price = new PriceNode(height, data.Currency, data.Price, iconLayer, textLayer);
            // The price is scaled to 0.4 of the tile height, e.g. a height of 50 gives 20.
            Price.ScaleAspectHeight(height * 0.4f);
            Price.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Price.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            // The price sits a further Name.Scale.X × 65 past the name, e.g. about 20.8 units at a
            // name scale of 0.32.
            Price.Position.Y = Name.Position.Y - Name.Scale.X * 65f;
            Price.Layer = 2;

            AddChild(Price);

            // Width is the widest of the three parts, and height is the sum of all three.
            float width = MathF.Max(MathF.Max(Icon.ScaledSize.X, Name.ScaledSize.X), Price.ScaledSize.X);
            float height2 = Icon.ScaledSize.Y + Name.ScaledSize.Y + Price.ScaledSize.Y;
            Size = new Microsoft.Xna.Framework.Vector2(width, height2);

            Touchable = true;
        }

        /// <summary>
        /// Same layout as the Item constructor, starting from a bare item type.
        /// </summary>
        public ShopItemNode(short type, float height, GameObjectLayer iconLayer, GameObjectLayer textLayer) {
            Type = type;

            ItemData data = GameData.Shared.Items[type];
            Icon = new ItemObject(TextureManager.GetSprite(data.Id));
            Icon.ScaleAspectHeight(height);
            Icon.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Icon.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);

            AddChild(Icon);
            iconLayer.AddDrawOnly(Icon);

            Name = new LabelNode();
            Name.Font = Graphics.GameFont.Jaunt32;
            Name.ForceGameObjectDraw = true;
            Name.ParagraphWidth = 205f;
            Name.Alignment = Alignment.Center;
            Name.Text = data.Id;
            Name.Scale = new Microsoft.Xna.Framework.Vector3(Name.Font.LineHeight * height * 0.0002f);
            Name.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Name.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Name.Position.Y = Icon.Position.Y - Icon.ScaledSize.Y;

            AddChild(Name);
            textLayer.AddDrawOnly(Name);

            Price = new PriceNode(height, data.Currency, data.Price, iconLayer, textLayer);
            Price.ScaleAspectHeight(height * 0.4f);
            Price.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Price.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            Price.Position.Y = Name.Position.Y - Name.Scale.X * 65f;
            Price.Layer = 2;

            AddChild(Price);

            float width = MathF.Max(MathF.Max(Icon.ScaledSize.X, Name.ScaledSize.X), Price.ScaledSize.X);
            float height2 = Icon.ScaledSize.Y + Name.ScaledSize.Y + Price.ScaledSize.Y;
            Size = new Microsoft.Xna.Framework.Vector2(width, height2);

            Touchable = true;
        }

        public override void TouchEnded(Microsoft.Xna.Framework.Input.Touch.TouchLocation touch, bool contains) {
            base.TouchEnded(touch, contains);
            if (!contains) return;

            var data = GameData.Shared.Items[Type];
            // OnPurchase receives the index of the button chosen in this alert.
            Alert.Present(Scene, "Purchase Confirmation", $"Are you sure you want to buy <c#e8e881>{data.Id}<c/> for {data.Price} {data.Currency.GetDeclaredName()}?", OnPurchase, "Yes", "No");
        }

        public override void LateUpdate(ClientTime time) {
            base.LateUpdate(time);

            // The price copies the tile's alpha each frame so fades reach it.
            Price.Alpha = Alpha;
        }

        public override void MouseEntered() {
            base.MouseEntered();
            // Clears any unfinished shrink so the grow tween starts from the current scale.
            RemoveAllActions();
            RunAction(NodeAction.ScaleTo(1.2f, StepModifier.EaseOutCubic, 0.2f));
        }

        public override void MouseExited() {
            base.MouseExited();
            RemoveAllActions();
            RunAction(NodeAction.ScaleTo(1f, StepModifier.EaseOutCubic, 0.2f));
        }

        /// <summary>
        /// Only index 0 sends the buy request; every other index, such as the second button, does
        /// nothing.
        /// </summary>
        void OnPurchase(int i) {
            switch (i) {
                case 0:
                    Client.SendPacket(new WelleMex.Packets.Game.Client.GmBuyItem() {
                        ItemType = Type
                    });
                    break;
            }
        }
    }
}
