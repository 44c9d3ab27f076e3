/*
 * Shows one text tooltip that follows the cursor. The static AddText and RemoveText keep a list
 * with the newest text at index 0 and display the first entry, hiding the tooltip when none
 * remain. The statics act on the most recently constructed instance and do nothing until one
 * exists. SetText reads the instance's Scene, so texts should only be added once it is in a scene.
 * Update and SetText both place the tooltip beside the mouse, flip it left on the right half of
 * the screen and clamp it inside the screen.
 */
using System;
using System.Collections.Generic;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Desktop
{
    public class MouseInfo : SpriteNode
    {
        private static MouseInfo Instance;

        private readonly World _world;
        private readonly LabelNode _label;

        public List<string> texts = new List<string>();

        public MouseInfo(World world) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            _world = world;
            // Fully transparent background, so only the label shows.
            Color = Color.Black * 0;
            Origin = new Vector2(0, 0);
            ParentAnchor = new Vector2(0, 0);
            Hidden = true;

            var cont = new Darza.Game.Objects.GameObjectLayer();
            AddChild(cont);

            _label = new LabelNode();
            _label.Font = GameFont.Jaunt32;
            _label.ScaleTo(24);
            _label.Position = new Vector3(2, -3, 0);

            cont.AddChild(_label);

            Instance = this;
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
        }

        public static void AddText(string text)
        {
            if (Instance == null)
            {
                return;
            }

            // Duplicates are allowed. RemoveText drops only the first matching occurrence.
            Instance.texts.Insert(0, text);
            SetText(text);
        }

        public static void RemoveText(string text)
        {
            if (Instance == null)
            {
                return;
            }

            Instance.texts.Remove(text);

            if (Instance.texts.Count > 0)
            {
                SetText(Instance.texts[0]);
            }
            else
            {
                SetText("");
            }
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            Vector2 mouse = Scene.GetMousePosition();
            Size = _label.ScaledSize * new Vector2(1.05f, 1.2f);

            // Example: with scene width 1000 and mouse X 700, Origin.X is 1 and X becomes 700 + 20
            // - 40 = 680.
            Origin.X = mouse.X < Scene.Size.X / 2 ? 0 : 1;
            Position = new Vector3(mouse.X + 20 - 40 * Origin.X, mouse.Y + 5, 0);

            // X is clamped to [50, width - 50]. Y is held at least 30 above the bottom edge here;
            // SetText uses 55, but the next Update reapplies 30.
            Position.X = Math.Max(50, Math.Min(Scene.Size.X - 50, Position.X));
            Position.Y = Math.Min(Scene.Size.Y - 30, Position.Y);
        }

        private static void SetText(string text)
        {
            if (Instance == null)
            {
                return;
            }

            // An empty string hides the tooltip, which is how RemoveText clears it.
            Instance.Hidden = string.IsNullOrEmpty(text);

            Vector2 mouse = Instance.Scene.GetMousePosition();

            Instance._label.Text = text;
            Instance.Size = Instance._label.ScaledSize * new Vector2(1.05f, 1.2f);
            Instance.Origin.X = mouse.X < Instance.Scene.Size.X / 2 ? 0 : 1;
            Instance.Position = new Vector3(mouse.X + 20 - 40 * Instance.Origin.X, mouse.Y + 5, 0);

            Instance.Position.X = Math.Max(50, Math.Min(Instance.Scene.Size.X - 50, Instance.Position.X));
            Instance.Position.Y = Math.Min(Instance.Scene.Size.Y - 55, Instance.Position.Y);
        }
    }
}
