/*
 * Shows an item icon followed by a minutes:seconds countdown of the remaining loot boost, and
 * hides itself once that time is zero or less. SetTime or the public field sets the time. Update
 * counts it down each frame and rebuilds the label only when the whole-second value changes. It
 * then calls Resize, so Size spans the icon, a 3-unit gap and the label. GetText wraps the current
 * label text in a colour tag for display elsewhere.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;

using Microsoft.Xna.Framework;
using JalbeVia.Networking;

namespace FensaLia.Darza.Game.UI {
    public class LootBoostDisplay : Node {
        public float TimeRemaining;
        readonly ItemObject _sprite;
        readonly LabelNode _time;

        int _lastSeconds;
        public LootBoostDisplay(float height) {
            GameObjectLayer golayer = new GameObjectLayer { ParentAnchor = new Vector2(0.0f, 0.5f) };
            AddChild(golayer);

            _sprite = new ItemObject();
            GameObjectData itemData = DataManager.Data.Objects[2572];
            Sprite sprite = TextureManager.GetSprite(itemData.File, (int)itemData.Index);
            _sprite.SetSprite(sprite);
            _sprite.ScaleAspectHeight(height);
            _sprite.Origin = new Vector2(0, 0.5f);

            _time = new LabelNode();

            golayer.AddChild(_sprite);

            _time.Font = GameFont.Jaunt32;
            _time.ScaleTo(height * 0.7f);
            _time.ParentAnchor = new Vector2(1, 0.5f);
            _time.Origin = new Vector2(0, 0.5f);
            _time.Position = new Vector3(_sprite.ScaledSize.X + 3, -1f * _sprite.Scale.Y, 0);

            golayer.AddChild(_time);

            Resize();
        }

        void Resize() {
            Vector2 val = _sprite.ScaledSize;
            float newX = val.X + 3 + _time.ScaledSize.X;
            Size = new Vector2(newX, val.Y);
        }

        public string GetText() {
            return "Loot Boost <c#b534dd>" + _time.Text + "<c/>";
        }

        public override void Update(ClientTime time) {
            base.Update(time);

            if (TimeRemaining > 0) {
                Hidden = false;
                // The countdown runs only while the current map's difficulty is above zero;
                // otherwise the shown time stays frozen.
                if (World.Shared.MapInfo.Difficulty > 0)
                    TimeRemaining -= time.ElapsedSec;

                int sec = (int)TimeRemaining;
                // Returning when the whole second has not changed avoids rebuilding the label text
                // and size every frame.
                if (sec == _lastSeconds) {
                    return;
                }
                _lastSeconds = sec;

                // Example: 125.7 truncates to 125, which gives 2 minutes and 5 seconds, padded to
                // "2:05".
                string min = (sec / 60).ToString();
                string seconds = (sec % 60).ToString();
                if (seconds.Length == 1) {
                    seconds = "0" + seconds;
                }

                _time.Text = min + ":" + seconds;
                Resize();
               
            } 
            else {
                Hidden = true;
            }
        }

        public void SetTime(float time) {
            TimeRemaining = time;
        }
    }
}
