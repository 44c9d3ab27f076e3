/*
 * Defines a grid cell for one item and a price tag. For an item that gives a title, the cell shows
 * the sprite, the title name in the title's colour above it, and a price tag when the title is
 * locked and has a nonzero price. Locked titles with price 0 are dimmed, ignore hover and do
 * nothing on tap. Tapping a priced locked title asks for confirmation, then sends a buy request
 * whose successful acknowledgment removes the price tag. Tapping an unlocked title passes
 * TitleType to OnMouseClick.
 */
using JalbeVia.Tools;
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Graphics;

namespace FensaLia.Darza.Game.UI.IxvatecPages.Titles
{
    public class TitleItemNode : Node
    {
        public short Type;
        /// <summary>
        /// Stays -1 unless the item gives a title.
        /// </summary>
        public short TitleType = -1;
        public ItemObject Sprite;
        public LabelNode TitleLabel;
        public PriceNode Price;
        /// <summary>
        /// Set by the page's SetShopItemCallback; it receives TitleType, not the item Type.
        /// </summary>
        public Action<short> OnMouseClick;

        public TitleItemNode(short type, float height, GameObjectLayer textGol, GameObjectLayer gol)
        {
            Touchable = true;
            GrowScale = 1f;
            Type = type;
            ItemData itemData = GameData.Shared.Items[type];
            Sprite = new ItemObject(TextureManager.GetSprite(itemData.Id));
            Sprite.Origin = new Vector2(0.5f, 1f);
            Sprite.ParentAnchor = new Vector2(0.5f, 1f);
            Sprite.ScaleAspectHeight(height);
            AddChild(Sprite);
            // The sprite is a child of this node but is also registered with the caller's layer,
            // which draws it.
            gol.AddDrawOnly(Sprite);

            if (itemData.GivesTitle)
            {
                TitleData titleData = GameData.Shared.Titles[itemData.TitleType];
                bool hasTitle = Player.UnlockedTitles.Contains(titleData.Type);
                TitleType = titleData.Type;

                TitleLabel = new LabelNode();
                TitleLabel.Font = GameFont.Jaunt32;
                TitleLabel.Text = titleData.Id;
                // The label height is a third of the sprite's unscaled height.
                TitleLabel.ScaleAspectHeight(Sprite.Size.Y * 0.33f);
                TitleLabel.ForceGameObjectDraw = true;
                TitleLabel.Origin = new Vector2(0.5f, 1f);
                TitleLabel.ParentAnchor = new Vector2(0.5f, 0f);
                TitleLabel.ParagraphWidth = 200;
                TitleLabel.Alignment = Alignment.Center;
                TitleLabel.Color = ColorUtils.GetColor(titleData.Color);
                // A locked title with price 0 has no price tag and no tap action, so it is dimmed
                // to look unavailable.
                if (!hasTitle && itemData.Price == 0)
                {
                    TitleLabel.Color = ColorUtils.DarkenColor(TitleLabel.Color, ColorUtils.DimAmount);
                    Sprite.Color = Color.DimGray;
                }
                Sprite.AddChild(TitleLabel);
                textGol.AddDrawOnly(TitleLabel);

                if (itemData.Price != 0 && !hasTitle)
                {
                    Price = new PriceNode(Sprite.Size.Y * 0.33f, itemData.Currency, itemData.Price, textGol, gol);
                    Price.Origin = new Vector2(0.5f, 1f);
                    Price.ParentAnchor = new Vector2(0.5f, 0f);
                    // Offset from the label's position by the label's scaled height, so the price
                    // stacks beyond the label.
                    Price.Position = new Vector3(0, TitleLabel.Position.Y - TitleLabel.ScaledSize.Y, 0f);
                    Sprite.AddChild(Price);
                }
            }

            // Starting height: the sprite's scaled height, or, when there is a price tag, the
            // larger of that and |price height − price Y|. The width comes from the label, so the
            // item must give a title. LateUpdate recomputes this every frame.
            float height2 = Sprite.ScaledSize.Y;
            if (Price != null)
                height2 = MathF.Max(height2, MathF.Abs(Price.ScaledSize.Y - Price.Position.Y));
            Size = new Vector2(TitleLabel.Size.X, height2);
        }

        public override void MouseEntered()
        {
            // No hover effect for a locked title without a price tag.
            if (!Player.UnlockedTitles.Contains(TitleType) && Price == null)
            {
                return;
            }
            Highlight();
        }

        public override void MouseExited()
        {
            if (!Player.UnlockedTitles.Contains(TitleType) && Price == null)
            {
                return;
            }
            ReturnToNormal();
        }

        /// <summary>
        /// Handles a tap released inside the node. A priced locked title opens a purchase
        /// confirmation and stops there. Only an unlocked title reaches OnMouseClick.
        /// </summary>
        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            if (!contains)
                return;

            bool hasTitle = Player.UnlockedTitles.Contains(TitleType);

            if (Price != null && !hasTitle)
            {
                Alert.Present(Scene, "Purchase Confirmation", $"Are you sure you want to purchase this title for {Price.Amount} {Price.Currency.GetDeclaredName()}?", (n) =>
                {
                    // Index 0 is the first button, "Yes"; any other answer cancels.
                    if (n != 0)
                        return;
                    // The acknowledgment handler is registered just before the request is sent.
                    Client.AddHandler(GmPacketType.GmBuyItemAck, HandleBuyItem);
                    Client.SendPacket(new GmBuyItem() { ItemType = Type });
                }, "Yes", "No");
            }

            if (!hasTitle)
                return;

            OnMouseClick?.Invoke(TitleType);
        }

        /// <summary>
        /// Returns true. The result is processed on the main thread: on success the price tag is
        /// detached from its parent and layers and Price is set to null, so hover effects apply
        /// again.
        /// </summary>
        private bool HandleBuyItem(GmPacket packet)
        {
            GmBuyItemAck ack = (GmBuyItemAck)packet;
            World.Shared.RunOnMainThread((w =>
            {
                if (!ack.Success)
                    return;
                Price?.RemoveFromLayers();
                Price?.RemoveFromParent();
                Price = null;
            }));
            return true;
        }
        /// <summary>
        /// Cancels any running scale action before scaling to 1.2 × GrowScale over 0.2 s.
        /// ReturnToNormal eases back to GrowScale the same way.
        /// </summary>
        public void Highlight()
        {
            RemoveAllActions();
            RunAction(NodeAction.ScaleTo(GrowScale * 1.2f, StepModifier.Linear, 0.2f));
        }

        private void ReturnToNormal()
        {
            RemoveAllActions();
            RunAction(NodeAction.ScaleTo(GrowScale, StepModifier.EaseOut, 0.2f));
        }

        /// <summary>
        /// Each frame the size becomes the sum of the part heights and the widest part, and this
        /// node's Alpha is copied to the label and price so fades reach them. A sprite of 80 × 80
        /// plus a label 30 high and 120 wide gives 120 × 110. The label counts its unscaled width.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            float height = Sprite.ScaledSize.Y;
            float width = Sprite.ScaledSize.X;

            if (TitleLabel != null)
            {
                height += TitleLabel.ScaledSize.Y;
                width = Math.Max(width, TitleLabel.Size.X);
                TitleLabel.Alpha = Alpha;
            }

            if (Price != null)
            {
                height += Price.ScaledSize.Y;
                width = Math.Max(width, Price.ScaledSize.X);
                Price.Alpha = Alpha;
            }

            Size = new Vector2(width, height);
        }
    }

    public class PriceNode : Node
    {
        public Currency Currency;
        public int Amount;
        public LabelNode Label;
        public ItemObject Sprite;

        /// <summary>
        /// Places the currency icon on the left and the amount label after it, offset by the icon
        /// width plus 2 scaled units and lowered 2 units. The node's width ends at the label's
        /// right edge.
        /// </summary>
        public PriceNode(float height, Currency currency, int amount, GameObjectLayer textGol, GameObjectLayer spriteGol)
        {
            Currency = currency;
            Amount = amount;

            Sprite = new ItemObject(GetSprite(currency));
            Sprite.Origin = new Vector2(0f, 0.5f);
            Sprite.ParentAnchor = new Vector2(0f, 0.5f);
            Sprite.ScaleAspectHeight(height);
            AddChild(Sprite);
            spriteGol.AddDrawOnly(Sprite);

            Label = new LabelNode();
            Label.Font = GameFont.Jaunt32;
            // An amount of -1 shows "Free"; any other amount uses group separators, so 12500
            // becomes "12,500" under an English culture.
            Label.Text = amount == -1 ? "Free" : amount.ToString("n0");
            Label.Color = Color.White;
            Label.Position = new Vector3(0, 0, 0);
            Label.ForceGameObjectDraw = true;
            Label.ScaleAspectHeight(height);
            Label.Origin = new Vector2(0f, 0.5f);
            Label.ParentAnchor = new Vector2(0f, 0.5f);
            Label.Position = new Vector3(Sprite.ScaledSize.X + (Sprite.Scale.X * 2), (Sprite.Scale.X * -2), 0f);
            AddChild(Label);
            textGol.AddDrawOnly(Label);

            Size = new Vector2(Label.Position.X + Label.ScaledSize.X, Sprite.ScaledSize.Y);
        }

        public void RemoveFromLayers()
        {
            Sprite.RemoveFromParent();
            Label.RemoveFromParent();
        }

        /// <summary>
        /// Maps each listed currency to a sprite name; any other value throws.
        /// </summary>
        private Sprite GetSprite(Currency currency)
        {
            switch (currency)
            {
                case Currency.Gold:
                    return TextureManager.GetSprite("Buy Gold");
                case Currency.Glory:
                    return TextureManager.GetSprite("Glory");
                case Currency.RealMoney:
                    return TextureManager.GetSprite("Buy Platinum");
                case Currency.Score:
                    return TextureManager.GetSprite("Score");
            }
            throw new Exception("Currency Type not found");
        }
    }
}
