/*
 * Holds per-direction sprite arrays for the still, move and attack poses, and steps through the
 * frames of the active pose using a per-frame delay timer. Each constructor fills the direction
 * caches and delay arrays. SetDirection then copies the matching arrays into Still_Sprites,
 * Move_Sprites and Attack_Sprites, and GetFrames picks among them by State. Update counts
 * CurrentDelay down, and IncrementFrame advances CurrentFrame, reloads the delay for the new
 * frame, and fires the one-shot OnFrameEnd and the FrameIncremented callback. SetState restarts
 * the new pose at frame 0, but a ForcedState blocks any unforced change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Data.Map;
using JalbeVia.Tools;
using FensaLia.Data;

namespace FensaLia.Darza.Game.Objects {
    public class Animation {
        private readonly GameObjectData _data;
        /// <summary>
        /// Direction-keyed sprite caches; a direction missing from a cache falls back to the
        /// matching Default_ array, which is that cache's Right entry.
        /// </summary>
        private readonly Dictionary<Direction, Sprite[]> Attack_Cache;
        private readonly Sprite[] Default_Attack;
        private readonly Sprite[] Default_Move;
        private readonly Sprite[] Default_Still;
        private readonly Dictionary<Direction, Sprite[]> Move_Cache;
        private readonly Dictionary<Direction, Sprite[]> Still_Cache;

        private readonly bool Tiles;

        /// <summary>
        /// Active arrays for the current Direction, filled by SetDirection; GetFrames chooses among
        /// them by State.
        /// </summary>
        public Sprite[] Attack_Sprites;
        public float[] AttackFps;

        /// <summary>
        /// Seconds left before the next frame; it counts down in Update, and float.MaxValue keeps a
        /// static object on its one frame.
        /// </summary>
        public float CurrentDelay;
        public int CurrentFrame;
        public Direction Direction = Direction.Up;

        /// <summary>
        /// Per-frame delays in seconds; frame n uses entry n modulo the array length, so a single
        /// entry gives every frame the same delay.
        /// </summary>
        public float[] Fps;

        /// <summary>
        /// Called with Id and the new sprite after every frame advance; it is one assignable
        /// delegate, so setting it replaces the previous handler.
        /// </summary>
        public Action<int, Sprite> FrameIncremented;

        public string File = "";

        public Sprite[] Move_Sprites;

        public AnimationState State;
        public Sprite[] Still_Sprites;
        public float[] StillFps;

        /// <summary>
        /// IncrementFrame invokes this and then clears it, so it fires on the next frame advance
        /// only.
        /// </summary>
        public Action OnFrameEnd;
        public int Id;

        //forced state
        public AnimationState? ForcedState;

        /// <summary>
        /// Builds a single-direction animation from a texture description. Move and Attack caches
        /// exist only when the description has them, while Still always exists and falls back to
        /// the single sprite at data.File and data.Index.
        /// </summary>
        public Animation(string file, TextureDesc desc, GameObjectData data, bool tiles = false) {
            File = file;
            _data = data;
            if (desc.Move != null) {
                Move_Cache = new Dictionary<Direction, Sprite[]>();
                Move_Cache.Add(Direction.Right, TextureManager.GetMoveSprites(file, desc));
                Default_Move = Move_Cache[Direction.Right];
            }

            if (desc.Attack != null) {
                Attack_Cache = new Dictionary<Direction, Sprite[]>();
                Attack_Cache.Add(Direction.Right, TextureManager.GetAttackSprites(file, desc, tiles));
                Default_Attack = Attack_Cache[Direction.Right];
            }

            Still_Cache = new Dictionary<Direction, Sprite[]>();
            if (desc.Still != null)
                Still_Cache.Add(Direction.Right, TextureManager.GetStillSprites(file, desc));
            else
                Still_Cache.Add(Direction.Right, new[] {
                    TextureManager.GetSprite(data.File, data.Index)
                });
            Default_Still = Still_Cache[Direction.Right];

            Tiles = tiles;

            // The delay arrays convert the description's values to float; each needs at least one
            // entry for the first delay chosen below.
            Fps = desc.Fps.Select(a => (float)a).ToArray();
            StillFps = desc.StillFps.Select(a => (float)a).ToArray();
            AttackFps = desc.AttackFps.Select(a => (float)a).ToArray();
            // The value is lowered before matching, so case does not matter; any other value
            // leaves ForcedState unset.
            if (!string.IsNullOrEmpty(desc.Force))
                switch (desc.Force.ToLower()) {
                    case "still":
                        ForcedState = AnimationState.Still;
                        break;
                    case "move":
                        ForcedState = AnimationState.Move;
                        break;
                    case "attack":
                        ForcedState = AnimationState.Attack;
                        break;
                }

            // A lone still delay that Utils.Equals matches to 0.4 is replaced by the move delays,
            // so the still pose runs at the move timing.
            if (StillFps.Length == 1 && Utils.Equals(StillFps[0], 0.4f) && Fps.Length > 0)
                StillFps = Fps;
            // With tiles, the attack pose reuses the move delays.
            if (tiles)
                AttackFps = Fps;

            // State has not been assigned yet here, so this branch follows its default value.
            if (State == AnimationState.Attack)
                CurrentDelay = AttackFps[0];
            else if (State == AnimationState.Still)
                CurrentDelay = StillFps[0];
            else
                CurrentDelay = Fps[0];

            // Direction starts as Up, so this call passes SetDirection's same-direction check and
            // fills the active sprite arrays.
            SetDirection(Direction.Right);
            // Passing force lets the forced pose start at frame 0 even though ForcedState is
            // already set.
            if (ForcedState.HasValue)
                SetState(ForcedState.Value, true);
        }

        /// <summary>
        /// Builds a still-only animation from the given sprites, with frames 0.4 seconds apart.
        /// </summary>
        public Animation(params Sprite[] sprites) {
            Still_Cache = new Dictionary<Direction, Sprite[]>(){
                {Direction.Right, sprites}
            };
            Default_Still = Still_Cache[Direction.Right];

            Fps = new[] { 0.4f };
            StillFps = new[] { 0.4f };
            AttackFps = new[] { 0.4f };

            CurrentDelay = StillFps[0];

            SetDirection(Direction.Right);
        }

        /// <summary>
        /// Character and skin data get three directions from fifteen sprites, five per direction:
        /// indices 0 to 4 for Right, 5 to 9 for Down and 10 to 14 for Up. Other data becomes a
        /// single static frame.
        /// </summary>
        public Animation(GameObjectData data) {
            _data = data;
            if (data is CharacterData || data is SkinData) {
                Move_Cache = new Dictionary<Direction, Sprite[]>();
                Attack_Cache = new Dictionary<Direction, Sprite[]>();
                Still_Cache = new Dictionary<Direction, Sprite[]>();

                var sprites = TextureManager.GetCharacterSprites(data.File, data.Index);
                // 0=still, 1=walk1, 2=walk2, 3=attack2, 4=attack1;
                Move_Cache.Add(Direction.Right, new[] {
                    sprites[1],
                    sprites[2]
                });
                Move_Cache.Add(Direction.Down, new[] {
                    sprites[6],
                    sprites[7]
                });
                Move_Cache.Add(Direction.Up, new[] {
                    sprites[11],
                    sprites[12]
                });

                // Attack frames play attack1 before attack2, so in each direction the higher index
                // comes first.
                Attack_Cache.Add(Direction.Right, new[] {
                    sprites[4],
                    sprites[3]
                });
                Attack_Cache.Add(Direction.Down, new[] {
                    sprites[9],
                    sprites[8]
                });
                Attack_Cache.Add(Direction.Up, new[] {
                    sprites[14],
                    sprites[13]
                });

                Still_Cache.Add(Direction.Right, new[] { sprites[0] });
                Still_Cache.Add(Direction.Down, new[] { sprites[5] });
                Still_Cache.Add(Direction.Up, new[] { sprites[10] });

                Default_Move = Move_Cache[Direction.Right];
                Default_Attack = Attack_Cache[Direction.Right];
                Default_Still = Still_Cache[Direction.Right];

                Fps = new[] { 0.4f };
                StillFps = new[] { 0.4f };
                AttackFps = new[] { 0.4f };

                CurrentDelay = StillFps[0];

                SetDirection(Direction.Right);
                return;
            }

            //load static texture
            var index = data.Index;
            // Static objects with several random indices pick one of them at construction.
            if (data is StaticObjectData sodata && sodata.RandomIndex.Length > 1)
                index = sodata.RandomIndex[dRandom.Next(sodata.RandomIndex.Length)];
            // No caches or delay arrays are created here. Still_Sprites is set directly, Direction
            // is set without SetDirection, and the null delay arrays are covered by the fallbacks
            // in IncrementFrame and Reset.
            Still_Sprites = new[] { TextureManager.GetSprite(data.File, index) };
            Direction = Direction.Right;

            // With float.MaxValue, Update in practice never advances this single frame.
            CurrentDelay = float.MaxValue;
        }

        /// <summary>
        /// Indexes the frame array of the current State; SetDirection and SetState keep
        /// CurrentFrame in range.
        /// </summary>
        public Sprite Current => GetFrames()[CurrentFrame];

        /// <summary>
        /// At most one frame advances per call, and the new delay replaces any overshoot. For
        /// example, a delay of 0.4 with an elapsed time of 0.5 reaches -0.1, advances once, and
        /// then starts the next frame's full delay.
        /// </summary>
        public void Update(float elapsed) {
            CurrentDelay -= elapsed;
            if (CurrentDelay <= 0)
                IncrementFrame();
        }

        private void IncrementFrame() {
            var frames = GetFrames();
            // Wraps past the last frame; after SetState sets -1, this lands on 0.
            CurrentFrame = (CurrentFrame + 1) % frames.Length;

            // The delay for the new frame is picked by frame index modulo the array length. With
            // Fps {0.2, 0.5} and three frames, frame 2 uses entry 0, which is 0.2. Null arrays
            // fall back to fixed defaults.
            if (State == AnimationState.Attack)
                CurrentDelay = AttackFps?[CurrentFrame % AttackFps.Length] ?? 0.2f;
            else if (State == AnimationState.Still) CurrentDelay = StillFps?[CurrentFrame % StillFps.Length] ?? 0.4f;
            else CurrentDelay = Fps?[CurrentFrame % Fps.Length] ?? 0.4f;
            // OnFrameEnd is cleared after the call, so a handler that it sets during the call is
            // dropped as well.
            OnFrameEnd?.Invoke();
            OnFrameEnd = null;
            FrameIncremented?.Invoke(Id, Current);
        }

        /// <summary>
        /// Returns to frame 0 with the first delay of the state's array, or float.MaxValue when
        /// that array is null; no callbacks fire.
        /// </summary>
        public void Reset() {
            var frames = GetFrames();
            CurrentFrame = 0;
            var fps = Fps;
            if (State == AnimationState.Attack)
                fps = AttackFps;
            else if (State == AnimationState.Still)
                fps = StillFps;
            CurrentDelay = fps?[0] ?? float.MaxValue;
            if (fps != null && frames.Length == fps.Length)
                CurrentDelay = fps[CurrentFrame % fps.Length];
        }

        /// <summary>
        /// Without force, it returns false when a pose is forced or unchanged. Otherwise it
        /// restarts at frame 0 through IncrementFrame, which also fires the callbacks.
        /// </summary>
        public bool SetState(AnimationState state, bool force = false) {
            if (!force) {
                if (ForcedState.HasValue)
                    return false;
                if (State == state)
                    return false;
            }

            State = state;
            CurrentFrame = -1;
            
            IncrementFrame();
            return true;
        }
        
        /// <summary>
        /// The frame shown ends up one past the given index, wrapped, with its delay reloaded; for
        /// example, SetFrame(1) with three frames shows frame 2.
        /// </summary>
        public void SetFrame(int frame) {
            CurrentFrame = frame;
            IncrementFrame();
        }

        public void SetDelay(float delay) {
            CurrentDelay = delay;
        }

        public int GetFrame() {
            return CurrentFrame;
        }

        public float GetDelay() {
            return CurrentDelay;
        }

        /// <summary>
        /// Returns early for the same direction; a direction missing from a cache uses that cache's
        /// Right default.
        /// </summary>
        public void SetDirection(Direction direction) {
            if (Direction == direction) return;
            Direction = direction;
            if (Move_Cache != null &&
                !Move_Cache.TryGetValue(direction, out Move_Sprites))
                Move_Sprites = Default_Move;
            if (Attack_Cache != null &&
                !Attack_Cache.TryGetValue(direction, out Attack_Sprites))
                Attack_Sprites = Default_Attack;
            if (Still_Cache != null &&
                !Still_Cache.TryGetValue(direction, out Still_Sprites))
                Still_Sprites = Default_Still;

            var frames = GetFrames();
            // Arrays for different directions can differ in length, so an out-of-range frame
            // restarts at 0.
            if (CurrentFrame >= frames.Length) CurrentFrame = 0;
        }

        /// <summary>
        /// Falls back when the active pose has no frames: Move falls back to Still, and Attack to
        /// Move and then Still.
        /// </summary>
        private Sprite[] GetFrames() {
            switch (State) {
                case AnimationState.Move:
                    if (Move_Sprites != null && Move_Sprites.Length > 0) return Move_Sprites;
                    return Still_Sprites;
                case AnimationState.Attack:
                    if (Attack_Sprites != null && Attack_Sprites.Length > 0) return Attack_Sprites;
                    if (Move_Sprites != null && Move_Sprites.Length > 0) return Move_Sprites;
                    return Still_Sprites;
                default:
                    return Still_Sprites;
            }
        }
    }
}
