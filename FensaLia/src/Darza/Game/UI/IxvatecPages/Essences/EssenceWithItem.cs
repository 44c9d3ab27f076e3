/*
 * Shows an item that can be bought with essence: the item sprite sits at the bottom, its name
 * label above it, and an EssenceNode showing the cost above that. The whole layout is built in the
 * constructor. CheckAffordable compares the cost with the player's matching essence, tints the
 * cost count, and stores the result in Affordable. That flag gates the hover scaling and the
 * confirmation dialog. Confirming sends a GmExchangeEssence packet naming the essence's position
 * in Player.Essences and the item type.
 */
using System;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using WelleMex.Packets.Game.Client;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.IxvatecPages.Essences
{
    public class EssenceWithItem : Node
    {
        public ItemData Data;
        public EssenceNode EssenceIcon;
        public LabelNode ItemName;
        public ItemObject ItemIcon;
        public Action<EssenceType> OnMouseClick;
        public bool Affordable;

        public EssenceWithItem(short type, float height, GameObjectLayer iconLayer, GameObjectLayer textLayer)
        {
            // Sorting by layer lets the cost badge (layer 2) draw over the item icon (layer 1).
            SortFunction = SortFunction.Layer;
            Data = JalbeVia.Data.GameData.Shared.Items[type];
            ItemIcon = new ItemObject(TextureManager.GetSprite(Data.Id));
            ItemIcon.ScaleAspectHeight(height);
            ItemIcon.Origin = new Vector2(0.5f, 1f);
            ItemIcon.ParentAnchor = new Vector2(0.5f, 1f);
            ItemIcon.Position.Y = 0f;
            ItemIcon.Layer = 1;
            AddChild(ItemIcon);
            iconLayer.AddDrawOnly(ItemIcon);

            // Textile items pass their textile into both mask slots of the icon.
            if (Data is TextileData textData)
            {
                ItemIcon.Mask1 = textData.Textile;
                ItemIcon.Mask2 = textData.Textile;
            }
            
            ItemName = new LabelNode();
            ItemName.Font = GameFont.Jaunt32;
            ItemName.ForceGameObjectDraw = true;
            ItemName.ParagraphWidth = 250;
            ItemName.Alignment = Alignment.Center;
            ItemName.Text = Data.Id;
            ItemName.Scale = new Vector3(ItemName.Font.LineHeight*height*0.0002f);

            ItemName.Origin = new Vector2(0.5f, 1f);
            ItemName.ParentAnchor = new Vector2(0.5f, 1f);
            ItemName.Position.Y = ItemIcon.Position.Y - ItemIcon.ScaledSize.Y;
            AddChild(ItemName);
            textLayer.AddDrawOnly(ItemName);

            // The badge is built from the item's reward cost and essence type, so it displays the
            // price.
            EssenceIcon = new EssenceNode(new Essence(){Amount = Data.Reward.Cost, EssenceType = Data.Reward.EssenceType},
                height*0.50f, iconLayer, textLayer);
            EssenceIcon.ScaleAspectHeight(height*0.4f);
            EssenceIcon.Origin = new Vector2(0.5f, 1f);
            EssenceIcon.ParentAnchor = new Vector2(0.5f, 1f);
            // The gap above the label is 65 times the label's scale; at a scale of 0.64 the badge
            // sits 41.6 units above the label.
            EssenceIcon.Position.Y = ItemName.Position.Y - ItemName.Scale.X*65f;
            EssenceIcon.Layer = 2;
            AddChild(EssenceIcon);
            iconLayer.AddChild(EssenceIcon);
            
            float width = MathF.Max(MathF.Max(EssenceIcon.ScaledSize.X, ItemIcon.ScaledSize.X), ItemIcon.ScaledSize.X);
            // The label's height is left out of the node's size.
            float h = EssenceIcon.ScaledSize.Y + ItemIcon.ScaledSize.Y;
            Size = new Vector2(width, h);

            CheckAffordable();
        }

        /// <summary>
        /// Only the first essence of the reward's type counts, and it is affordable when its amount
        /// is at least the cost; if no entry matches, the result is false. For example, a cost of
        /// 10 against an amount of 9 gives a red count and Affordable false.
        /// </summary>
        public void CheckAffordable()
        {
            var hasAffordable = false;

            foreach (var essence in Player.Essences)
            {
                if (essence.EssenceType != Data.Reward.EssenceType)
                    continue;

                hasAffordable = essence.Amount >= Data.Reward.Cost;
                break;
            }

            Color color = hasAffordable ? Color.White : new Color(255, 83, 73);
            EssenceIcon.SetCountColor(color);
            // The node stays touchable even when unaffordable, so a touch still shows the tooltip.
            Touchable = true;
            Affordable = hasAffordable;
        }

        public override void MouseEntered()
        {
            base.MouseEntered();
            // The tooltip appears on every hover; only the scale animation depends on
            // affordability.
            World.Shared.ShowTooltip(new Item(Data.Type, 1, true){ShowMaxEssenceClaims = true}, false);

            if (!Affordable)
                return;

            RemoveAllActions();
            RunAction(NodeAction.ScaleTo(1.2f, StepModifier.Overshoot, 0.2f));
        }

        public override void MouseExited()
        {
            base.MouseExited();
            // The tooltip is closed by passing a newly built item with the same type and count.
            World.Shared.CloseTooltipIfPresent(new Item(Data.Type, 1, true));

            if (!Affordable)
                return;


            RemoveAllActions();
            RunAction(NodeAction.ScaleTo(1f, StepModifier.Overshoot, 0.2f));
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            EssenceIcon.RemoveFromParent();
            ItemIcon.RemoveFromParent();
            base.OnRemoveFromScene(scene);
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            bool isMobile = DarzaWindow.IsMobile;
            World.Shared.ShowTooltip(new Item(Data.Type, 1, true) { ShowMaxEssenceClaims = true }, false);
            // The confirmation dialog is only offered when the item is affordable.
            if (!Affordable)
                return;

            Alert.Present(Scene, "Exchange Essence", $"Are you sure you want to exchange your essence for this item?\n<c#FFFF00>Keep in mind that converting your essence to an item will use all of the essence even if you have more than the cost.<c/>", 
            delegate(int i)
            {
                // Only index 0, the first listed button ("Exchange"), sends the exchange.
                if (i != 0)
                    return;

                SendExchange();
            }, "Exchange", "Close");
        }

        private void SendExchange()
        {
            // The index is looked up again on confirmation rather than stored, so it reflects
            // Player.Essences at send time.
            var index = -1;
            for (var i = 0; i < Player.Essences.Length; i++)
            {
                var essence = Player.Essences[i];
                if (essence.EssenceType != Data.Reward.EssenceType)
                    continue;

                index = i;
                break;
            }

            if (index == -1)
            {
                Alert.PresentErrorOkay(Scene, "Exhcnage Error", "Could not find essence type.");
                return;
            }
            
            // The server receives the essence by its array position and the item by its type.
            Client.SendPacket(new GmExchangeEssence
            {
                Index = index,
                ItemType = Data.Type
            });
        }
    }
}
