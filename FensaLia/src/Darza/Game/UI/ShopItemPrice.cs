/*
 * Lays out a price as a text label followed by a currency icon, both centred vertically on this
 * node and also handed to the text and currency layers through AddDrawOnly. The icon sprite comes
 * from the GameData object entry for currencyType. LateUpdate moves the icon to the label's right
 * edge every frame and resizes the node, so changing the label text later keeps the icon adjacent.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class ShopItemPrice : Node
    {
        public LabelNode Label { get; set; }
        public ItemObject Currency { get; set; }

        public ShopItemPrice(short currencyType, float height, GameObjectLayer textLayer, GameObjectLayer currencyLayer)
        {
            Label = new LabelNode();
            Label.Font = GameFont.Jaunt;
            Label.ScaleAspectHeight(height);
            Label.Origin = new Vector2(0, 0.5f);
            Label.ParentAnchor = new Vector2(0, 0.5f);
            Label.ForceGameObjectDraw = true;
            AddChild(Label);
            textLayer.AddDrawOnly(Label);

            GameObjectData imgData = GameData.Shared.Objects[currencyType];
            Currency = new ItemObject(TextureManager.GetSprite(imgData.File, (int)imgData.Index));
            Currency.ScaleAspectHeight(height);
            Currency.Origin = new Vector2(0, 0.5f);
            Currency.ParentAnchor = new Vector2(0, 0.5f);
            Currency.Position = new Vector3(Label.ScaledSize.X, 0, 0);
            AddChild(Currency);
            currencyLayer.AddDrawOnly(Currency);            
            
            // The width runs from the label's start to the icon's right edge; the height is the
            // icon's alone.
            Size = new Vector2(Currency.Position.X + Currency.ScaledSize.X, Currency.ScaledSize.Y);
        }
        
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            Currency.Position = new Vector3(Label.ScaledSize.X, 0, 0);
            Size = new Vector2(Currency.Position.X + Currency.ScaledSize.X, Currency.ScaledSize.Y);
        }
    }
}
