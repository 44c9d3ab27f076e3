/*
 * Runs in-world shops. Server stats fill in a BuyableItem: ItemSet picks the shown item and its
 * animation, each cost stat creates a button for its currency, ItemCount adds a stack label and
 * Soulbound feeds the tooltip. GetButtons chooses which cost buttons to offer. Activate asks for
 * confirmation in an Alert and then sends a GmActivateObject whose Value names the currency and
 * the item. Enter and Exit apply and undo the player's hat and textile previews and the tooltip.
 * BuyGold and BuyPlatinum instead open a product panel and close it when the player leaves.
 */
namespace FensaLia.Darza.Game.Objects.Map.Activatable
{
    using JalbeVia.Data;
    using JalbeVia.Data.Items;
    using JalbeVia.Structures;
    using WelleMex.Packets;
    using WelleMex.Packets.Game.Client;
    using WelleMex.Packets.Stats;
    using FensaLia.Data;
    using FensaLia.Darza.Game.ParticleSystems;
    using FensaLia.Darza.Game.UI.Alerts;
    using FensaLia.Darza.Game.UI.Desktop.Tooltips;
    using FensaLia.Darza.Game.UI.Mobile.Tooltips;
    using static FensaLia.Darza.Game.UI.ObjectActivator;
    using FensaLia.Darza.Networking;
    using FensaLia.Graphics;
    using FensaLia.Nodes;
    using FensaLia.Nodes.Actions;
    using Microsoft.Xna.Framework;
    using System;
    public class BuyableItem : ActivatableObject
    {
        /// <summary>
        /// Receives the desktop tooltip's position when a BuyableItem leaves the world; it is
        /// shared by all instances.
        /// </summary>
        private static Vector3 _lastTooltipPosition;

        /// <summary>
        /// Costs start at -1, and a cost of -1 is shown as "Free" both on its button and in the
        /// confirmation text.
        /// </summary>
        private int _gloryCost = -1;

        /// <summary>
        /// The open confirmation dialog. While it is set, Activate opens no second dialog; the
        /// dialog callback, Exit and RemovedFromWorld clear it.
        /// </summary>
        private Alert _buyConfirmation;

        /// <summary>
        /// The stack count label lives on the world's text layer rather than under this node, so
        /// SetPosition moves it and RemovedFromWorld removes it by hand.
        /// </summary>
        private LabelNode _count;

        /// <summary>
        /// The item chosen by the last ItemSet that changed it. Activate reads its type and id, and
        /// Enter, Exit and RemovedFromWorld use it for the hat and tooltip previews.
        /// </summary>
        private GameObjectData _data;

        /// <summary>
        /// Set on every ItemSet and read by ItemCount to check whether the item stacks.
        /// </summary>
        private GameObjectData _itemData;

        private DesktopItemTooltip _desktopTooltip;

        /// <summary>
        /// Each cost button stays null until its cost stat arrives, and GetButtons and Activate
        /// decide by which ones are non-null.
        /// </summary>
        private Button _gloryButton;

        private Button _goldButton;

        private Button _platinumButton;

        private Button _vaultUnlocksButton;

        private int _goldCost = -1;

        private int _platinumCost = -1;

        private int _vaultUnlocksCost = -1;

        /// <summary>
        /// Passed into the tooltip item in Enter.
        /// </summary>
        private bool _soulbound;

        /// <summary>
        /// Textile preview masks handed to the player in Enter; -1 means no preview and is put back
        /// in Exit.
        /// </summary>
        private int PreviewMask1 = -1;

        private int PreviewMask2 = -1;

        public BuyableItem(GameObjectData data) : base(data) { }

        public override void Activate(int button)
        {
            var currency = "<c#F6CA00>Gold<c/>";
            var currencyClean = "Gold";
            var currencyCost = this._goldCost;
            // Object type 3089 takes the vault chest path, where the pressed button picks the
            // currency. Button 0 pays gold at _goldCost and button 1 pays vault unlock tokens at
            // _vaultUnlocksCost.
            if (_data.Type == 3089)
            {
                var currencyUsed = "";
                if (button == 0)
                {
                    currencyUsed = "gold";
                }
                else
                {
                    if (button == 1)
                    {
                        currencyUsed = "vault_unlocks";
                        currency = "Vault Unlock Token";
                        currencyCost = _vaultUnlocksCost;
                    }
                }

                // Only one dialog opens at a time, so pressing again while it is open does
                // nothing.
                if (_buyConfirmation == null)
                {
                    this._buyConfirmation = Alert.Present(this.Scene, "Purchase Confirmation",
                    "Are you sure you want to purchase a Vault Chest for " + ((currencyCost == -1) ? "Free" : string.Format("{0} {1}", currencyCost, currency)) + "?",
                    buttonId =>
                    {
                        // The field is cleared first, so whatever the player chooses, the next
                        // activation can open a new dialog.
                        this._buyConfirmation = null;

                        // Only button id 0, the first one listed ("Ok"), sends the purchase. Value
                        // is then "gold|Unopened Chest" or "vault_unlocks|Unopened Chest".
                        if (buttonId == 0)
                        {                            
                            Client.SendPacket(new GmActivateObject()
                            {
                                ObjectId = this.GameId,
                                Value = currencyUsed + "|Unopened Chest",
                                Position = this.World.Player.GamePoint,
                                Time = this.World.ClientTime
                            });                            
                        }
                    }
                    , "Ok", "Cancel");
                }
            }
            else
            {
                // Other items ignore the pressed index and pick the currency from the buttons that
                // exist. Gold is the default, glory is used when there is no gold button, and a
                // platinum button overrides both. For example, glory and platinum buttons without
                // gold give "Platinum" at _platinumCost.
                if (this._goldButton == null)
                {
                    currency = "<c#cd7d32>Glory<c/>";
                    currencyClean = "Glory";
                    currencyCost = this._gloryCost;
                }
                if (this._platinumButton != null)
                {
                    currency = "<c#91afcf>Platinum<c/>";
                    currencyClean = "Platinum";
                    currencyCost = this._platinumCost;
                }
                if (this._buyConfirmation == null)
                {
                    // The id is copied into a local now, so the callback sends the same id the
                    // dialog showed even if _data changes before the player answers.
                    var itemId = _data.Id;
                    this._buyConfirmation = Alert.Present(this.Scene, "Purchase Confirmation",
                        "Are you sure you want to purchase a <c#e8e881>" + itemId + "<c/> for " + ((currencyCost == -1) ? "Free" : string.Format("{0} {1}", currencyCost, currency)) + "?",
                        buttonId =>
                        {
                            this._buyConfirmation = null;

                            if (buttonId == 0)
                            {
                                // Value is the plain currency name, a bar, then the item id, for
                                // example "Glory|" followed by the id.
                                Client.SendPacket(new GmActivateObject()
                                {
                                    ObjectId = this.GameId,
                                    Value = currencyClean + "|" + itemId,
                                    Position = this.World.Player.GamePoint,
                                    Time = this.World.ClientTime
                                });
                            }
                        }
                        , "Ok", "Cancel");
                }
            }
        }

        public override void ProcessStat(Stat stat, bool first, int dt, int tick)
        {
            base.ProcessStat(stat, first, dt, tick);

            // Any stat, of whatever type, clears the title.
            this.Title = "";
            switch (stat.Type)
            {
                case StatsType.ItemSet:
                    {
                        // The type is looked up among items first and then among general objects.
                        // If neither has it, processing stops here, and nothing has changed except
                        // the title.
                        var itemType = (short)stat.Value;
                        GameObjectData objectData;
                        if (DataManager.Data.Items.TryGetValue(itemType, out var itemData))
                            objectData = itemData;
                        else if (!DataManager.Data.Objects.TryGetValue(itemType, out objectData))
                            return;

                        this._itemData = objectData;

                        // A skin builds its own animation and, when it names one, a particle
                        // effect. Data with textures animates its first texture, with hats and
                        // emotes held in the Attack state. Anything else shows one static sprite
                        // from File and Index.
                        var skinData = objectData as SkinData;
                        if (skinData != null)
                        {
                            this.Animations[0] = new Animation(skinData);
                            if (skinData.Effect != "")
                            {
                                this.CurrentSkinEffect = ParticleSystem<ParticleData>.GetParticleSystem(skinData.Effect);
                            }
                        }
                        else if (objectData.Textures.Length > 0)
                        {
                            this.Animations[0] = new Animation(objectData.File, objectData.Textures[0], objectData, false);

                            var item = objectData as ItemData;
                            if ((item != null) && (item.Hat || item.Emote))
                                this.Animations[0].SetState(AnimationState.Attack, false);
                        }
                        else
                        {
                            this.Animations[0] = new Animation(
                                new[] { TextureManager.GetSprite(objectData.File, objectData.Index) });
                        }

                        TextileData textileData = objectData as TextileData;
                        if (textileData != null)
                        {
                            // Textile data sets Mask1 on this object and prepares a player
                            // preview: large textiles go to PreviewMask1 and others to
                            // PreviewMask2.
                            this.Mask1 = textileData.Textile;
                            if (textileData.Large)
                            {
                                PreviewMask1 = textileData.Textile;
                            }
                            else
                            {
                                PreviewMask2 = textileData.Textile;
                            }
                        }

                        // Only a different item restarts the pop animation, from zero scale up to
                        // 1.3 and back to 1. A repeated ItemSet for the same item keeps the
                        // current scale.
                        if ( objectData != this._data )
                        {
                            this._data = objectData;
                            this.Scale = Vector3.Zero;

                            this.RemoveAllActions();
                            this.RunAction(NodeAction.Sequence(NodeAction.ScaleTo(1.3f, StepModifier.EaseIn, 0.25f),
                                NodeAction.ScaleTo(1f, StepModifier.EaseOut, 0.3f)));
                        }

                        break;
                    }
                case StatsType.CostRealm:
                    {
                        // Each cost stat stores its price and rebuilds its button, with the price
                        // or "Free" as the caption.
                        this._goldCost = (int) stat.Value;


                        string costDisplay;
                        if (_goldCost == -1)
                            costDisplay = "Free";
                        else 
                            costDisplay = this._goldCost.ToString();

                        this._goldButton = new Button(costDisplay, TextureManager.GetSprite("Items", 1022));
                        break;
                    }
                case StatsType.CostFame:
                    {
                        this._gloryCost = (int) stat.Value;

                        string costDisplay;
                        if (_gloryCost == -1)
                            costDisplay = "Free";
                        else
                            costDisplay = this._gloryCost.ToString();

                        this._gloryButton = new Button(costDisplay, TextureManager.GetSprite("Items", 1023), 1);
                        break;
                    }
                case StatsType.CostPlatinum:
                    {
                        this._platinumCost = (int)stat.Value;

                        string costDisplay;
                        if (_platinumCost == -1)
                            costDisplay = "Free";
                        else
                            costDisplay = this._platinumCost.ToString();

                        this._platinumButton = new Button(costDisplay, TextureManager.GetSprite("Items", 1021), 1);
                        break;

                    }
                case StatsType.CostChestUnlock:
                    {
                        this._vaultUnlocksCost = (byte)stat.Value;

                        string costDisplay;
                        if (_vaultUnlocksCost == -1)
                            costDisplay = "Free";
                        else
                            costDisplay = this._vaultUnlocksCost.ToString();

                        this._vaultUnlocksButton = new Button(costDisplay, TextureManager.GetSprite("Environment_8x8", 36), 1);
                        break;
                    }
                case StatsType.ItemCount:
                    {
                        var itemData = this._itemData as ItemData;
                        // Counts are shown only for stackable items, meaning a MaxStack above 1.
                        // Any earlier label is removed first, so at most one label exists.
                        if ((itemData == null) || (itemData.MaxStack <= 1))
                            break;

                        var itemCount = (byte)stat.Value;

                        _count?.RemoveFromParent();

                        _count = new LabelNode();
                        _count.ForceGameObjectDraw = true;
                        _count.Font = GameFont.Jaunt32;
                        _count.Origin = new Vector2(-0.3f, 0.55f);
                        _count.LockRotation = true;
                        _count.ScaleTo(0.4f);
                        _count.Text = $"x{itemCount}";

                        // The label is added to the world's text layer, which is why SetPosition
                        // and RemovedFromWorld manage it.
                        World.ObjectTextLayer.AddChild(_count);
                        break;
                    }
                case StatsType.Soulbound:
                    // Any non-zero byte marks the item as soulbound.
                    _soulbound = Convert.ToBoolean((byte)stat.Value);
                    break;
            }
        }

        public override Button[] GetButtons()
        {
            // Pairs are checked first: gold with glory, then gold with vault unlocks. After that
            // comes the first single button among glory, gold and platinum, and with no cost stats
            // the data's own buttons are used. For example, gold plus platinum returns only the
            // gold button.
            if (_goldButton != null && _gloryButton != null)
                return new[] { this._goldButton, this._gloryButton };
            
            if (_goldButton != null && _vaultUnlocksButton != null)
                return new[] { this._goldButton, this._vaultUnlocksButton };

            if (_gloryButton != null)
                return new[] { this._gloryButton };

            if (_goldButton != null)
                return new[] { this._goldButton };

            if (_platinumButton != null)
                return new[] { this._platinumButton };

            return base.GetButtons();
        }

        /// <summary>
        /// Applies the previews while the player is on the object: the textile masks, a hat preview
        /// for hat items, and then a tooltip built from the item type, its MaxStack and the
        /// soulbound flag. Data that is not an item gets no tooltip.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            if (World.Player == null) return;

            World.Player.PreviewMask1 = PreviewMask1;
            World.Player.PreviewMask2 = PreviewMask2;

            if (_data is ItemData && ((ItemData)_data).Hat)
                World.Player.SetHatPreview(_data.Type);

            if (!(_data is ItemData item))
                return;

            World.ShowTooltip(new JalbeVia.Structures.Item(item.Type, item.MaxStack, _soulbound));
        }

        /// <summary>
        /// Undoes Enter. It resets the masks to -1, restores the player's own hat for hat items,
        /// closes a mobile item tooltip and closes any open confirmation.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            if (World?.Player == null) return;
            World.Player.PreviewMask1 = -1;
            World.Player.PreviewMask2 = -1;

            if (_data is ItemData && ((ItemData)_data).Hat)
                World.Player.SetHat(World.Player.HatType);


            if (_data is ItemData && World.CurrentTooltip is MobileItemTooltip)
            {
                World.CloseTooltip();
            }

            this._buyConfirmation?.Close();
            this._buyConfirmation = null;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }

        public override void RemovedFromWorld(World world)
        {
            // A hat preview is undone only if the player is still previewing this item's type, so
            // a preview started by another object is left in place.
            if ((_data is ItemData) && ((ItemData)_data).Hat)
            {
                if (world.Player?.PreviewHat == _data.Type)
                    world.Player?.SetHat(world.Player.HatType);
            }
            base.RemovedFromWorld(world);

            // The desktop tooltip's position is saved in the shared static field before the
            // tooltip is detached.
            if (this._desktopTooltip != null)
            {
                _lastTooltipPosition = this._desktopTooltip.Position;
                this._desktopTooltip.RemoveFromParent();
                this._desktopTooltip = null;
            }

            this._buyConfirmation?.Close();
            this._buyConfirmation = null;

            // The count label is outside this node's children, so it is removed separately.
            _count?.RemoveFromParent();
        }

        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
        {
            base.SetPosition(position, rotation, rotateSin, rotateCos, scale);

            // Keeps the stack label on the object's position after every move.
            if (_count != null)
                _count.Position = Position;
        }
    }
    /// <summary>
    /// Opens the gold product panel on activation, once: while _goldProducts is set, further
    /// presses do nothing. Clear forgets the panel so the next press builds a new one, and Exit
    /// closes it.
    /// </summary>
    public class BuyGold : ActivatableObject { 
        public BuyGold(GameObjectData data) : base(data) { }
        private FensaLia.Darza.Game.UI.Products.GoldProducts _goldProducts;

        public override void Activate(int button)
        {
            // A scene is needed to size the panel and to attach it to the UI.
            if (this.Scene == null) return;

            if (this._goldProducts == null)
            {
                this._goldProducts = new FensaLia.Darza.Game.UI.Products.GoldProducts(this.Scene.Size, this);
                this._goldProducts.Layer = 1000;
                this.Scene.UI.AddChild(this._goldProducts);
            }
        }

        public void Clear()
        {
            this._goldProducts = null;
        }

        public override void Exit()
        {
            base.Exit();
            this._goldProducts?.Close();
            this._goldProducts = null;
        }

        public override Button[] GetButtons()
        {
            // Builds a new single "View" button on every call.
            return new[] { new Button("View") };

        }
    }

    /// <summary>
    /// Works the same way as BuyGold, using the platinum product panel.
    /// </summary>
    public class BuyPlatinum : ActivatableObject
    {
        public BuyPlatinum(GameObjectData data) : base(data) { }
        private FensaLia.Darza.Game.UI.Products.PlatinumProducts _platProducts;

        public override void Activate(int button)
        {
            if (Scene == null) return;
            if (_platProducts == null)
            {
                _platProducts = new FensaLia.Darza.Game.UI.Products.PlatinumProducts(this.Scene.Size, this);
                _platProducts.Layer = 1000;
                Scene.UI.AddChild(_platProducts);
            }
        }

        public void Clear()
        {
            _platProducts = null;
        }

        public override void Exit()
        {
            base.Exit();
            _platProducts?.Close();
            _platProducts = null;
        }

        public override Button[] GetButtons()
        {
            return new[] { new Button("View") };

        }
    }
}
