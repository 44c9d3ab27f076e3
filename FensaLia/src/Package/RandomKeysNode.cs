/*
 * Shows six different key items drawn at random from the buyable items whose id contains " Key",
 * set out as a pyramid of one, two and three, with a "Keys" label anchored just outside the node.
 * The icons and label are children of this node for layout but are drawn through the icon and text
 * layers passed in. Keys are picked when the node joins a scene, before the title, and hovering
 * scales the whole node up by a fifth.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Package
{
    public class RandomKeysNode : Node
    {
        public List<ItemObject> KeyObjects;
        public LabelNode Title;
        
        private float _height;
        private GameObjectLayer _iconLayer;
        private GameObjectLayer _textLayer;
        
        public RandomKeysNode(float height, GameObjectLayer iconLayer, GameObjectLayer textLayer)
        {
            this._height = height;
            this._iconLayer = iconLayer;
            this._textLayer = textLayer;
            this.Touchable = true;
        }

        public override void MouseEntered()
        {
            base.MouseEntered();
            // All running actions are cleared, not just the scale, so entering and leaving quickly
            // never stacks two scale moves.
            this.RemoveAllActions();
            this.RunAction(NodeAction.ScaleTo(1.2f, StepModifier.Step, .2f));
        }

        public override void MouseExited()
        {
            base.MouseExited();
            this.RemoveAllActions();
            this.RunAction(NodeAction.ScaleTo(1, StepModifier.Step, .2f));
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            this.SetupKeys(scene.Size);
            this.SetupTitle(scene.Size);
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
        }

        private void SetupKeys(Vector2 size)
        {
            ItemData[] data = GameData.Shared.BuyableItems.Values.Where(item => item.Id.Contains(" Key")).ToArray();

            // Picked types are tracked so the redraw loop below rejects a type already used, which
            // gives six distinct keys.
            List<short> shortData = new List<short>();
            for (int i = 0; i < 6; i++)
            {
                ItemData randomKey = data[dRandom.Next(data.Length)];
                
                while (shortData.Contains(randomKey.Type))
                {
                    randomKey = data[dRandom.Next(data.Length)];
                }
                shortData.Add(randomKey.Type);

                ItemObject newKey = new ItemObject(TextureManager.GetSprite(randomKey.Id));
                newKey.ScaleAspectHeight(this._height);
                this.AddChild(newKey);
                this._iconLayer.AddDrawOnly(newKey);
                // Slot 0 sits alone at height 0.8, slots 1 and 2 at 0.5, and slots 3 to 5 at 0.2,
                // spaced a quarter of the width apart.
                newKey.ParentAnchor = i switch
                {
                    0 => new Vector2(0.5f, 0.8f),
                    1 => new Vector2(.375f,.5f),
                    2 => new Vector2(.625f,.5f),
                    3 => new Vector2(.25f,.2f),
                    4 => new Vector2(.5f,.2f),
                    5 => new Vector2(.75f,.2f),
                    _ => Vector2.Zero
                };
                // Size is reset on every pass from the latest key: a key scaled to width w and
                // height h gives a node of 3w by 2h.
                this.Size = new Vector2(newKey.ScaledSize.X * 3, newKey.ScaledSize.Y * 2);
            }
        }

        private void SetupTitle(Vector2 size)
        {
            this.Title = new LabelNode();
            this.Title.Font = GameFont.Jaunt32;
            this.Title.Text = "Keys";
            this.Title.ScaleAspectHeight(size.Y * 0.05f);
            this.Title.ForceGameObjectDraw = true;
            this.Title.ParentAnchor = new Vector2(0.5f, -.1f);
            this.AddChild(this.Title);
            this._textLayer.AddDrawOnly(this.Title);
        }
    }
}
