/*
 * StatusEffects keeps one icon node per active effect in a dictionary and adds it as a child.
 * Entity places it above the sprite and queries hasEffect when computing damage. Each add or
 * remove calls realign, which spaces the remaining icons in a row centred on the node.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.GameScenes;

namespace FensaLia.Main.Src.GameObjects
{
    public class StatusEffects : Node
    {
        Dictionary<Effects,GameObjectNode> _effects = new Dictionary<Effects, GameObjectNode>();

        public StatusEffects()
        {
        }

        public bool hasEffect(Effects effect)
        {
            return _effects.ContainsKey(effect);
        }

        public void addEffect(Effects effect) {
            // Adding an effect that is already shown does nothing, so repeated stats don't stack
            // icons.
            if (!_effects.ContainsKey(effect))
            {
                GameObjectNode node = new GameObjectNode();
                node.setup("StatusEffects", index(effect));
                node.scale = new Vector2(0.5f);
                node.anchorPoint.Y = 1f;
                addChild(node);
                _effects[effect] = node;
                realign();
            }
        }

        public void removeAllEffect() {
            // Iterates over a copy of the keys because entries are removed during the loop.
            foreach (var key in _effects.Keys.ToArray()) {
                if (_effects.ContainsKey(key))
                {
                    GameObjectNode node = _effects[key];
                    _effects.Remove(key);
                    node.dispose();
                    realign();
                }
            }
        }

        public void removeEffect(Effects effect) {
            if (_effects.ContainsKey(effect))
            {
                GameObjectNode node = _effects[effect];
                _effects.Remove(effect);
                node.dispose();
                realign();
            }
        }

        private void realign()
        {
            GameObjectNode[] array = _effects.Values.ToArray();
            if (array.Length == 0) return;
            // Spacing comes from the first icon at 80% of its width. Three icons 20 wide give step
            // 16 and total 32, placing them at -16, 0 and 16. Order follows the dictionary's
            // enumeration.
            float width = array[0].src.Width * 0.8f;
            float total = (array.Length - 1) * width;
            for (int i = 0; i < array.Length; i++)
            {
                array[i].position.X = -total / 2 + width * i;
            }
        }

        private Rectangle source(Effects effect)
        {
            int index = this.index(effect);
            // Maps an index to a 20×20 cell on a five-column sheet. Index 7 gives (40, 20).
            return new Rectangle((index % 5) * 20, (index / 5) * 20, 20, 20);
        }

        private int index(Effects effect)
        {
            switch (effect)
            {
                case Effects.Fury: return 6;
                case Effects.Healing: return 5;
                case Effects.Empowered: return 7;
                case Effects.Invisible: return 24;
                case Effects.Invulnerable: return 4;
                case Effects.Paralyzed: return 3;
                case Effects.Slowed: return 1;
                case Effects.Armored: return 8;
                case Effects.Weak: return 0;
                case Effects.Quiet: return 2;
                case Effects.Frost: return 9;
                case Effects.Confused: return 11;
                case Effects.Bleeding: return 10;
                case Effects.ArmorBroken: return 12;
                // Any unlisted effect uses the same cell as Weak.
                default: return 0;
            }
        }

        public override void dispose()
        {
            base.dispose();
            // Emptying the lookup makes hasEffect return false for every effect after disposal.
            _effects.Clear();
        }
    }
}
