/*
 * Shows a tappable item icon that can be bought with an essence. A tap goes ahead only when the
 * essence amount covers the item's reward cost. It then asks for confirmation and, on "Exchange",
 * raises OnExchangeEssence with Index and the item's type.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{

    public partial class EssenceReward : ItemObject
    {

        /// <summary>
        /// The slot index passed to OnExchangeEssence. The constructor never sets it, so it stays 0
        /// unless the creator assigns it.
        /// </summary>
        public int Index;

        public ExchangeEssenceMenu.ExchangeEssence OnExchangeEssence;

        private readonly Essence essence;

        private readonly ItemData item;

        public EssenceReward(Essence essence, ItemData item, GameScene scene) : base(TextureManager.GetSprite(item.File, (int)item.Index))
        {
            this.essence = essence;
            this.item = item;

            Size = new Vector2(40f);
            // Drawn at twice the game UI scale for the current scene height.
            Scale = scene.GameUI.GetUIScale(scene.Size.Y) * 2f;

            Touchable = true;
            OnTouchEnd = (n, t, c) =>
            {
                if (!c)
                    return;

                // Taps are ignored silently when the essence can't cover the cost, for example an
                // amount of 5 against a cost of 8.
                if (this.essence.Amount < item.Reward.Cost)
                    return;

                DarzaWindow.Broker.PlayHapticFeedbackShort();

                Alert.Present(scene, "Exchange Essence",
                        "Are you sure you want to exchange your essence for this item?\n<c#FFFF00>Keep in mind that converting your essence to an item will use all of the essence even if you have more than the cost.<c/>",
                        (i) =>
                        {
                            // Button 0 is "Exchange", the first label passed. Any other choice
                            // does nothing.
                            if (i != 0)
                                return;

                            OnExchangeEssence?.Invoke(Index, item.Type);
                        },
                        "Exchange", "Close");
            };

            Initialize(scene);
        }
    }
}
