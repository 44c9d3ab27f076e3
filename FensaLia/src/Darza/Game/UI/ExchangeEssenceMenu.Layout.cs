/*
 * Builds the exchange menu for one essence. It registers the two response handlers, then adds a
 * GameObjectLayer sized like the menu, which holds the held essence and the reward row, while the
 * title and the Drop and Close labels are direct children of the menu. Each reward receives the
 * menu's index and OnExchangeEssence, so a chosen reward reports back through the menu.
 */
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Tools;
using WelleMex.Packets;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    /// <summary>
    /// Layout piece of ExchangeEssenceMenu: title, the held essence, one EssenceReward per item the
    /// essence can be exchanged for, and the Drop and Close buttons.
    /// </summary>
    public partial class ExchangeEssenceMenu
    {
        private GameObjectLayer _gol;

        private readonly List<EssenceReward> _rewards = new();

        private void Initialize(GameScene scene)
        {
            Touchable = true;

            // Both responses close the menu in Update.
            Client.AddHandler(GmPacketType.GmSelectEssenceResponse, HandleSelectResponse);
            Client.AddHandler(GmPacketType.GmExchangeEssenceResp, HandleExchangeResponse);

            _gol = new GameObjectLayer();
            // The layer takes the menu's size, so its children's ParentAnchor fractions resolve
            // against the same area as the title and buttons.
            _gol.Size = Size;
            AddChild(_gol);

            var title = new LabelNode();
            title.Font = GameFont.Jaunt;
            title.ScaleTo(scene.Size.Y * 0.07f);
            title.Origin = new Vector2(0.5f, 1f);
            title.ParentAnchor = new Vector2(0.5f, 0.96f);
            title.Text = Utils.GetEssenceName(essence.EssenceType);
            title.SampleState = SampleStates.Point;
            AddChild(title);

            var uiScale = scene.GameUI.GetUIScale(scene.Size.Y);

            var held = new EssenceNode(essence);
            held.Scale = uiScale * 3;
            held.ParentAnchor = new Vector2(0.5f, 0.7f);
            _gol.AddChild(held);

            // Rewards sit in one centred row, one and a half reward widths apart.
            var rewards = GameData.Shared.EssenceRewards.GetValueOrDefault(essence.EssenceType, new List<ItemData>());
            // With uiScale.X at 1, rewards are 40 * 2 = 80 units wide and 80 * 1.5 = 120 apart.
            var spacing = 40f * uiScale.X * 2f * 1.5f;
            // An essence with no listed rewards gets an empty list from GetValueOrDefault, so the
            // row is simply left out.
            for (var i = 0; i < rewards.Count; i++)
            {
                var reward = new EssenceReward(essence, rewards[i], scene);
                reward.Index = index;
                reward.OnExchangeEssence = OnExchangeEssence;
                reward.ParentAnchor = new Vector2(0.5f, 0.4f);
                // Offsets are centred on zero: three rewards at spacing 120 land at -120, 0 and
                // 120, and two land at -60 and 60.
                reward.Position = new Vector3((i - (rewards.Count - 1) * 0.5f) * spacing, 0f, 0f);
                _gol.AddChild(reward);
                _rewards.Add(reward);
            }

            var drop = new LabelNode();
            drop.SampleState = SampleStates.Point;
            drop.Font = GameFont.Jaunt;
            drop.ScaleTo(scene.Size.Y * 0.07f);
            drop.Origin = new Vector2(0.5f, 0f);
            // Drop at 0.3 and Close at 0.7 sit symmetrically about the menu's centre, on the same
            // line.
            drop.ParentAnchor = new Vector2(0.3f, 0.04f);
            drop.Touchable = true;
            drop.TouchColorShift = true;
            drop.OnTouchEnd = DropTouched;
            drop.Text = "Drop";
            AddChild(drop);

            var close = new LabelNode();
            close.SampleState = SampleStates.Point;
            close.Font = GameFont.Jaunt;
            close.ScaleTo(scene.Size.Y * 0.07f);
            close.Origin = new Vector2(0.5f, 0f);
            close.ParentAnchor = new Vector2(0.7f, 0.04f);
            close.Touchable = true;
            close.TouchColorShift = true;
            close.OnTouchEnd = CloseTouched;
            close.Text = "Close";
            AddChild(close);
        }
    }
}
