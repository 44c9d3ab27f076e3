/*
 * Shows a blessing aura around its owner. A ring of square particles circles the owner while stars
 * twinkle and rise, and characters inside the radius get tinted. Update runs the fade-in, counts
 * down the duration, then fades out and removes the node, emitting one star every TimePerStar
 * until then. LateUpdate follows the owner and keeps _affectedObjects matched to the characters
 * within _radius, adding or removing this effect and ColorOverride on each one. OnRemoveFromScene
 * undoes those entries. _animation drives both the node's alpha and the ring's radius.
 */
using JalbeVia.Tools;
using JalbeVia.Geometry;
using System;
using JalbeVia.Structures;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Nodes;
using FensaLia.Graphics;
using FensaLia.Darza.Game.Objects.Entities;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class BlessedEffect : ParticleSystem<LootBoostParticleData>
    {

        public const string BaseColor = "#6b74d6";
        private const float TimePerStar = 0.5f;
        private const float AnimationTime = 0.3f;

        private readonly GameObject _owner;
        private readonly GameTexture _texture;
        private readonly Rectangle _coords;
        private readonly Color _color;
        private readonly Vector2 _size;
        private readonly float _radius;

        private readonly GameTexture _starTexture;
        private readonly Rectangle[] _starCoords = new Rectangle[3];
        private bool _starting = true;
        /// <summary>
        /// Starts at TimePerStar, so the first star appears 0.5 s after creation rather than at
        /// once.
        /// </summary>
        private float _time = TimePerStar;
        private float _duration;
        private bool _ending;
        private float _animation;
        private List<GameObject> _affectedObjects = new List<GameObject>();

        /// <summary>
        /// A new value is built from the hex string on every read. Color is a value type, so the
        /// copy removed later still matches the one added, by value equality.
        /// </summary>
        public Color ColorOverride => ColorUtils.GetColor("#00FFEF");

        public BlessedEffect(GameObject owner, float radius, float duration)
        {
            _owner = owner;
            _radius = radius;
            _duration = duration;
            var t = TextureManager.GetParticle(Particle.Square);
            _texture = t.Texture;
            _coords = t.Coords;
            _size = new Vector2(0.1625f);
            _color = ColorUtils.GetColor(BaseColor);

            var st = TextureManager.GetParticle(Particle.BlessedStar);
            _starTexture = st.Texture;
            _starCoords[0] = st.Coords;
            _starCoords[1] = TextureManager.GetParticle(Particle.Blessed).Coords;
            _starCoords[2] = TextureManager.GetParticle(Particle.BlessedStar2).Coords;
            
            // Ring density scales with radius and the int cast truncates. Radius 3.6 gives 36
            // particles (18 in fast mode), and radius 1.8 gives 18.
            var amount = (int) (36f * (radius / 3.6f));

            if (GameRenderer.Fast_Graphics) {
                amount = (int) (18f * (radius / 3.6f));
            }
            Emit(amount, 0);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, LootBoostParticleData data)
        {
            var texture = _texture;
            var coords = _coords;

            // Tag 1 marks a star. It uses the star texture and picks one of the three star frames
            // by its Frame value, 0 to 2.
            if (data.Tag == 1)
            {
                texture = _starTexture;
                coords = _starCoords[data.Frame];
            }
            var size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(texture, coords, 
                position + Nodes.Node.RotateXYOrigin(data.Position * scale,sin,cos),
                size * -0.5f, size, 0f, 1f, data.Color * (alpha*data.Alpha), Color.Black * alpha * data.Alpha, false, 0f, -1, -1, SampleStates.Point, 0f, null, false, false, true);
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            // Both timers count down every frame, including during the fade-in and fade-out.
            _time -= time.ElapsedSec;
            _duration -= time.ElapsedSec;
            if (_starting)
            {
                _animation += time.ElapsedSec;
                // During the fade-in, _animation climbs from 0 to AnimationTime, so the step
                // fraction runs from 0 to 1. It may pass 1 slightly on the last frame.
                Alpha = NodeAction.ModifyStep(_animation / AnimationTime, StepModifier.FadeIn);
                if (_animation >= AnimationTime)
                {
                    _starting = false;
                }
            }


            // _ending is only set further below, so the fade-out begins the frame after the
            // duration runs out. _animation counts down from where the fade-in left it, which also
            // pulls the ring back to the centre.
            if (_ending)
            {
                _animation -= time.ElapsedSec;
                Alpha = NodeAction.ModifyStep(_animation / AnimationTime, StepModifier.FadeOut);
                if (_animation <= 0)
                {
                    RemoveFromParent();
                    return;
                }
            }

            // Once the duration is spent, this return skips the star timer, so no more stars are
            // emitted.
            if (_duration <= 0)
            {
                _ending = true;
                return;
            }

            if (_time <= 0)
            {
                Emit(1, 1);
                _time = TimePerStar;
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // The node follows its owner, so particle positions stay relative to the owner.
            if (_owner == null) return;
            Position = _owner.Position;


            Position = _owner.Position;

            var w = _owner.World;

            if (w == null) return;

            // Only non-NPC characters are checked, and each must also be a Character to be
            // considered.
            var chars = w.GetCharactersNoNpc();

            var center = new GamePoint(Position.X, Position.Y);

            foreach (var e in chars)
            {
                if (e is Character)
                {
                    var pos = new GamePoint(e.Position.X, e.Position.Y);
                    // A character joins when strictly inside the radius and leaves only when
                    // strictly outside it, so one standing exactly on the edge keeps its current
                    // state.
                    if (center.Distance(pos) < _radius)
                    {
                        // The Contains check keeps a character that stays inside from collecting
                        // duplicate entries in its lists.
                        if (!_affectedObjects.Contains(e))
                        {
                            _affectedObjects.Add(e);
                            e.BlessedEffects.Add(this);
                            e.ColorOverrides.Add(ColorOverride);
                        }
                        
                    }
                }
            }

            // The loop walks backwards so RemoveAt does not shift entries that still need to be
            // visited.
            for (var i = _affectedObjects.Count - 1; i >= 0; i--)
            {
                var go = _affectedObjects[i];
                var pos = new GamePoint(go.Position.X, go.Position.Y);
                if (center.Distance(pos) > _radius)
                {
                    _affectedObjects.RemoveAt(i);
                    go.BlessedEffects.Remove(this);
                    go.ColorOverrides.Remove(ColorOverride);
                }
            }

        }

        /// <summary>
        /// Only forgets go; it does not touch go's BlessedEffects or ColorOverrides. If go is still
        /// within range, the next LateUpdate adds it again.
        /// </summary>
        public void RemoveAffectedObject(GameObject go)
        {
            _affectedObjects.Remove(go);
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);

            // Undoes each registration so characters are not left tinted or holding this effect
            // after it leaves the scene.
            foreach (var go in _affectedObjects)
            {
                go.ColorOverrides.Remove(ColorOverride);
                go.BlessedEffects.Remove(this);
            }
            
        }

        private void Emit(int amount, int tag)
        {
            // A star spawns at a random angle, with the angle's position scaled by _radius. It
            // starts at scale 3–4 and alpha 0 so it fades in, and its frames begin in the Brighten
            // state.
            if (tag == 1)
            {
                var a = new Angle((float)dRandom.NextDouble() * ((float)Math.PI * 2), true);
                LootBoostParticleData color;
                color = Allocations.LootBoostParticles.Take();
                color.Initialized = true;
                color.FromPool = true;
                color.Tag = tag;
                color.Position = new Vector3(a.Position.X, a.Position.Y, 0) * _radius;
                color.Scale = new Vector3(3f, 3f, 3f) + new Vector3((float) dRandom.NextDouble());
                color.Color = Color.White;
                color.Alpha = 0f;
                // Fps holds the seconds left until the next frame change.
                color.Fps = 0.25f;
                color.State = "Brighten";
                
                _particles.Add(color);
                return;
            }

            for (var i = 0; i < amount; i++)
            {
                // Ring particles are evenly spaced; for example, 36 particles sit 10 degrees
                // apart. They start at the centre and UpdateParticle places them on the ring.
                var angle = ((float)i / (float)amount) * ((float)Math.PI * 2);

                LootBoostParticleData color;
                color = Allocations.LootBoostParticles.Take();
                color.Initialized = true;
                color.FromPool = true;
                color.Tag = tag;
                color.Position = Vector3.Zero;
                color.Scale = new Vector3(1f, 1f, 1f);
                // Each particle gets the base colour darkened by a random factor from 0.7 to 1,
                // and every other particle is drawn larger.
                color.Color = ColorUtils.DarkenColor(_color, (float)dRandom.NextDouble(0.7f, 1f));
                color.Alpha = 1f;
                color.Rotation = angle;
                if (i % 2 == 0)
                {
                    color.Scale = new Vector3(1.5f, 1.5f, 1.5f);
                }
                _particles.Add(color);
            }
        }

        protected override LootBoostParticleData UpdateParticle(LootBoostParticleData data, ClientTime time, out bool remove)
        {

            if (data.Tag == 1)
            {
                // Duration tracks the star's age, and the star rises along Z at 1.15 units per
                // second.
                data.Duration += time.ElapsedSec;
                data.Position.Z += time.ElapsedSec * 1.15f;
                data.Fps -= time.ElapsedSec;
                if (data.Fps <= 0)
                {
                    // The frame steps every 0.25 s as 0, 1, 2, then 1, 0. Next it reaches −1,
                    // which clamps back to 0 and restarts brightening, so frame 0 is shown for two
                    // steps in a row.
                    switch (data.State)
                    {
                        case "Brighten":
                            data.Frame++;
                            data.Fps = 0.25f;
                            if (data.Frame == 2)
                            {
                                data.State = "Dim";
                            }
                            break;
                        case "Dim":
                            data.Frame--;
                            data.Fps = 0.25f;
                            if (data.Frame < 0)
                            {
                                data.Frame = 0;
                                data.State = "Brighten";
                            }
                            break;


                    }
                }

                // The star fades in over its first 0.5 s and stays fully visible until 2.5 s. It
                // then fades out over 0.5 s and is removed at 3 s.
                if (data.Duration < 0.5f)
                {
                    data.Alpha = NodeAction.ModifyStep(data.Duration / 0.5f, StepModifier.FadeIn);
                }
                else if (data.Duration > 2.5f)
                {
                    data.Alpha = NodeAction.ModifyStep(1 - ((data.Duration - 2.5f) / 0.5f), StepModifier.FadeOut);
                }

                remove = data.Duration >= 3f;

                return data;
            }

            var v1 = (1f * time.ElapsedSec);

            var v2 = (_animation / AnimationTime);

            // The angle step is arc length over circumference times a full turn, which reduces to
            // ElapsedSec / _radius radians. Each ring particle therefore travels one world unit
            // per second along the circle, so larger rings turn more slowly. For example, radius 2
            // over 0.5 s gives 0.25 rad.
            var v3 = ((v1 / ((_radius * (float)Math.PI * 2f)) * ((float)Math.PI * 2))) ;

            var a = new Angle(data.Rotation, true);

            a = a.AddRadians( v3);

            var v4 = a.Radians;

            data.Rotation = v4;

            // The ring radius is scaled by v2 = _animation / AnimationTime, so the ring expands
            // from the centre during the fade-in and collapses during the fade-out.
            var np = a.Position * _radius * v2;


            data.Position = new Vector3(np.X, np.Y, 0);


            remove = false;

            return data;
        }

        /// <summary>
        /// Empty override: this system adds no sorting step, so particles stay in list order.
        /// </summary>
        protected override void SortParticles()
        {
          
        }
    }
}
