/*
 * Groups animations under a string hash and a short key, and ticks all of them together from
 * Update. An animation joining a group takes the frame and delay of the group's first animation,
 * so the group stays aligned.
 */
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Darza.Game.Objects {
    public class HashedAnimations {
        private readonly Dictionary<string, HashedAnimation> _animations =
            new Dictionary<string, HashedAnimation>();

        public bool ContainsAnimation(string hash, short key) {
            return _animations.TryGetValue(hash, out var anim) && anim.ContainsKey(key);
        }

        public void AddAnimation(string hash, short key, Animation animation) {
            if (!_animations.TryGetValue(hash, out var anim)) {
                anim = new HashedAnimation(hash);
                _animations.TryAdd(hash, anim);
            }

            anim.AddAnimation(key, animation);
        }

        /// <summary>
        /// Returns null when either the hash or the key is absent.
        /// </summary>
        public Animation GetAnimation(string hash, short key) {
            return !_animations.TryGetValue(hash, out var anim) || !anim.Animations.TryGetValue(key, out var res)
                ? null
                : res;
        }

        public void Update(float dt) {
            foreach (var hashAnim in _animations.Values)
            foreach (var animation in hashAnim.Animations.Values)
                animation.Update(dt);
        }

        private class HashedAnimation {
            private readonly string _hash;
            public readonly Dictionary<short, Animation> Animations = new Dictionary<short, Animation>();

            public HashedAnimation(string hash) {
                _hash = hash;
            }

            public bool ContainsKey(short key) {
                return Animations.ContainsKey(key);
            }

            public void AddAnimation(short key, Animation animation) {
                Animation prev = null;
                if (Animations.Count > 0)
                    prev = Animations.Values.First();
                // TryAdd leaves an existing key unchanged, but the passed animation is still
                // aligned below without being stored.
                Animations.TryAdd(key, animation);
                if (prev != null) {
                    // SetFrame advances one past the copied frame, and SetDelay then copies the
                    // first animation's remaining delay.
                    animation.SetFrame(prev.GetFrame());
                    animation.SetDelay(prev.GetDelay());
                }
            }
        }
    }
}
