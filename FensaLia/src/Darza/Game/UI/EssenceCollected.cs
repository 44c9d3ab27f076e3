/*
 * Shows a dimmed full-screen overlay with the player's three essence slots, where an empty slot
 * can be given an essence and a filled slot can be dropped or exchanged for an item. Each change
 * rebuilds that slot's EssenceNode, replaces it both in the `essences` array and in the `gol`
 * layer, and sends the change to the server as a packet. Tapping a slot opens an exchange or
 * select menu as a child of this node and hides the layer. The menu's callbacks then call Show or
 * one of the edit methods, and each of those makes the layer visible again. Close removes the
 * overlay and then raises OnClose.
 */
using JalbeVia.Data;
using WelleMex.Packets.Game.Client;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace FensaLia.Darza.Game.UI
{

    public class EssenceCollected : SpriteNode
    {

        private readonly GameScene scene;

        private readonly EssenceNode[] essences;

        private GameObjectLayer gol;

        public Action OnClose;

        public EssenceCollected(GameScene scene) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            this.scene = scene;
            // The array holds exactly three slots, and Initialize reads Player.Essences[0..2], so
            // the player data must have at least three entries.
            essences = new EssenceNode[3];
            Initialize();
        }

        private void Initialize()
        {

            // The overlay is 4 units larger than the scene on each axis.
            Size = scene.Size + new Vector2(4);
            SampleState = SampleStates.Point;
            Color = Color.Black * 0.8f;
            Touchable = true;

            gol = new GameObjectLayer();
            gol.Size = Size;
            AddChild(gol);

            for (int i = 0; i < essences.Length; ++i)
            {
                // Player.Essences entries are Essence values, so this call uses the Essence
                // overload of CreateEssence.
                EssenceNode essence = CreateEssence(i, Player.Essences[i]);
                essences[i] = essence;
                gol.AddChild(essence);
            }

            LabelNode essenceCollect = new();
            essenceCollect.Font = FensaLia.Graphics.GameFont.Jaunt;
            essenceCollect.ScaleTo(scene.Size.Y * 0.07f);
            essenceCollect.Origin = new Vector2(0.5f, 1f);
            essenceCollect.ParentAnchor = new Vector2(0.5f, 0.96f);
            essenceCollect.Text = "Essences Collected";
            gol.AddChild(essenceCollect);

            LabelNode close = new();
            close.Font = FensaLia.Graphics.GameFont.Jaunt;
            close.ScaleTo(scene.Size.Y * 0.07f);
            close.Origin = new Vector2(0.5f, 0);
            close.ParentAnchor = new Vector2(0.5f, 0.04f);
            close.Touchable = true;
            close.TouchColorShift = true;
            close.OnTouchEnd = (n, t, c) =>
            {
                // The close action runs only when the callback's third argument is true.
                if (!c)
                    return;

                RemoveFromParent();
                OnClose?.Invoke();
            };
            close.Text = "Close";
            gol.AddChild(close);

        }

        public override void SceneResized(int width, int height)
        {
            gol.Size = new Vector2(width, height);
            base.SceneResized(width, height);
        }

        /// <summary>
        /// Only direct children are checked. The two labels live inside `gol`, so here this affects
        /// `gol`. The menu nodes added by a slot tap are neither LabelNode nor GameObjectLayer, so
        /// they stay visible.
        /// </summary>
        private void HideChildren()
        {
            foreach (Node node in Children)
                if (node is LabelNode || node is GameObjectLayer)
                    node.Hidden = true;
        }

        private void Show()
        {
            foreach (Node node in Children)
                if (node is LabelNode || node is GameObjectLayer)
                    node.Hidden = false;
        }

        /// <summary>
        /// Called from the select menu with the chosen type. It swaps in a new node for that slot,
        /// tells the server, then shows the hidden layer again.
        /// </summary>
        private void OnSelectEssence(int index, EssenceType essenceType)
        {
            essences[index].RemoveFromParent();
            EssenceNode essence = CreateEssence(index, essenceType);
            essences[index] = essence;
            gol.AddChild(essence);
            Client.SendPacket(new GmEditEssence()
            {
                Index = index,
                EssenceType = essenceType
            });
            Show();
        }

        /// <summary>
        /// Empties the slot locally and sends GmEditEssence with Drop set, leaving EssenceType at
        /// its default.
        /// </summary>
        private void DropEssence(int index)
        {
            essences[index].RemoveFromParent();
            EssenceNode essence = CreateEssence(index, EssenceType.None);
            essences[index] = essence;
            gol.AddChild(essence);
            Client.SendPacket(new GmEditEssence()
            {
                Index = index,
                Drop = true
            });
            Show();
        }

        /// <summary>
        /// Empties the slot and sends the exchange request. Unlike the other edits, it also removes
        /// the whole overlay from its parent, and OnClose is not raised on this path.
        /// </summary>
        private void ExchangeEssence(int index, short type)
        {
            essences[index].RemoveFromParent();
            EssenceNode essence = CreateEssence(index, EssenceType.None);
            essences[index] = essence;
            gol.AddChild(essence);
            Client.SendPacket(new GmExchangeEssence()
            {
                Index = index,
                ItemType = type
            });
            RemoveFromParent();
            Show();
        }

        private EssenceNode CreateEssence(int index, Essence e)
        {
            // An EssenceType of None gives an empty-slot node with no Essence value. Otherwise the
            // count is shown and marked affordable.
            EssenceNode essence = e.EssenceType == EssenceType.None ? new EssenceNode() : new EssenceNode(e, false, true);
            essence.Index = index;
            essence.Scale = scene.GameUI.GetUIScale(scene.Size.Y) * 3;
            // The horizontal anchor is index/6 + 1/3. Index 0 gives 0.333, index 1 gives 0.5 and
            // index 2 gives 0.667, so the slots sit around the center.
            essence.ParentAnchor = new Vector2((float)index / 3 / 2 + 0.33333334f, 0.5f);
            essence.Touchable = true;
            essence.OnMouseEntered = (n) =>
            {
                // Hovering grows the slot to 4× the UI scale over 0.2 s, and leaving shrinks it
                // back to the 3× resting scale.
                essence.RunAction(NodeAction.ScaleTo(scene.GameUI.GetUIScale(scene.Size.Y).Y * 4, JalbeVia.Structures.StepModifier.EaseOut, 0.2f));
            };
            essence.OnMouseExited = (n) =>
            {
                essence.RunAction(NodeAction.ScaleTo(scene.GameUI.GetUIScale(scene.Size.Y).Y * 3, JalbeVia.Structures.StepModifier.EaseIn, 0.2f));
            };

            essence.OnTouchEnd = (n, t, c) =>
            {
                if (!c)
                    return;
                DarzaWindow.Broker.PlayHapticFeedbackShort();
                // Empty slots built by `new EssenceNode()` have no Essence value, so they take the
                // select branch. Filled slots open the exchange menu.
                if (essence.Essence.HasValue)
                {
                    // This uses the node's current Scene cast to GameScene, not the `scene` field.
                    ExchangeEssenceMenu exchange = new ExchangeEssenceMenu((GameScene)Scene, essence.Essence.Value, index, ExchangeEssence);
                    exchange.OnCloseMenu = Show;
                    exchange.OnDropEssence = DropEssence;
                    AddChild(exchange);
                }
                else
                {
                    SelectEssenceMenu selectEssence = new SelectEssenceMenu(scene.Size);
                    selectEssence.OnSelectEssence = (a) => OnSelectEssence(index, a);
                    selectEssence.OnCloseMenu = Show;
                    AddChild(selectEssence);
                }
                // The layer is hidden after the menu is added, so only the menu remains visible
                // above the dark background.
                HideChildren();
            };
            return essence;
        }

        /// <summary>
        /// Wraps a bare type in a new Essence whose other fields keep their default values.
        /// </summary>
        private EssenceNode CreateEssence(int index, EssenceType essenceType)
        {
            return CreateEssence(index, new Essence() { EssenceType = essenceType });
        }
    }
}
