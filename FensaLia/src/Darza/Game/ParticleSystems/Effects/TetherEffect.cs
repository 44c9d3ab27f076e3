/*
 * Draws a chain of 15 links stretched between a tethered object and an owner object, both looked
 * up by id in the world on every Update. Update anchors the system at the tethered object plus an
 * offset and stores the vector to the owner. UpdateParticle then places each link at a fixed
 * fraction of that vector, so the chain follows both objects. Links pop in one after another with
 * a grow-and-settle animation. Once the duration ends, the effect is Finished, ForceBreak is set,
 * or the world or either object is missing, each link flies off sideways, fades, shrinks and is
 * removed. UpdateTether lets new tether data change the palette, duration and scale while the
 * effect runs.
 */
using System;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class TetherEffect : ParticleSystem<TetherParticleData>
    {
        private readonly GameTexture _texture;
        private readonly Rectangle _coords;
        private readonly Vector2 _size;
        
        private const int Particle_Count = 15;
        
        private const float Dissipate_Duration = 0.6f;
        private const float Dissipate_Range = 0.2f;
        private const float Speed_Multiplier = 6;
        private const float Start_Animation_Time = 0.2f;
        
        private readonly int _objectId;
        private readonly int _ownerId;
        /// <summary>
        /// Tether duration plus the dissipation time. It is compared against each link's TotalTime,
        /// which counts from emission.
        /// </summary>
        private double _duration;
        private World _world;
        private Vector3 _moveVector;
        private GameObject _tetheredTo;
        private GameObject _owner;

        private Vector2 _offset;
        private float _scale;
        private float _thickness;

        public bool ForceBreak;
        public Action<TetherEffect> RemoveCallback;

        /// <summary>
        /// Default gray palette; each link draws one color from it at random when emitted.
        /// </summary>
        private Color[] _chainColors = new[] {
            new Color(80,80,80), new Color(90,90,90), new Color(100,100,100), new Color(110,110,110), 
            new Color(110,110,110), new Color(120,120,120), new Color(120,120,120), new Color(120,120,120),
            new Color(130,130,130), new Color(130,130,130), new Color(140,140,140), new Color(150,150,150)
        };

        
        public TetherEffect(int objectId, int ownerId, double duration, Vector2 offset, GameColor[] colors, float scale)
        {
            GameObjectRender = true;
            _objectId = objectId;
            _ownerId = ownerId;
            _duration = duration + Dissipate_Duration;
            _offset = offset;
            _scale = scale;

            var sprite = TextureManager.GetParticle(Particle.Chain);
            _texture = sprite.Texture;
            _coords = sprite.Coords;
            _size = new Vector2(0.255f, 0.255f);

            // Custom colors replace the palette only when they differ from the default set.
            if (!colors.ArrayEquals(GmPlayEffect.DefaultColors))
            {
                _chainColors = new Color[colors.Length];
                for (var i = 0; i < colors.Length; i++)
                    _chainColors[i] = World.ConvertColor(colors[i]);
            }
            
            Emit(Particle_Count, 0);
        }

        public void UpdateTether(Tether tetherData)
        {
            // This changes only the palette; links already emitted keep the color they were given.
            var colors = tetherData.Colors;
            if (!colors.ArrayEquals(GmPlayEffect.DefaultColors))
            {
                _chainColors = new Color[colors.Length];
                for (var i = 0; i < colors.Length; i++)
                    _chainColors[i] = World.ConvertColor(colors[i]);
            }

            // The new duration is measured from link emission, not from this call. For example,
            // tether data of 2 s on a link that is already 1.5 s old leaves 0.5 s before
            // dissipation.
            _duration = tetherData.Duration + Dissipate_Duration;
            _scale = tetherData.Scale;
        }
        
        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, 
            Vector3 position, Vector3 scale, float sin, float cos, TetherParticleData data)
        {
            // _scale multiplies the link size on top of the particle and system scale.
            var size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y) * _scale;
            
            renderer.DrawGameObject(_texture, _coords, 
                position + Node.RotateXYOrigin(data.Position * scale, sin, cos), size * -0.5f, size, 
                0f, 1f, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, 
                0f, -1, -1, SampleState, 0f, null, false, false, true);
        }

        private void Emit(int amount, int tag)
        {
            for (var i = 0; i < amount; i++)
            {
                // Alternate links are larger, 1.35 against 1.
                var part = i % 2 == 0 ? 1.35f : 1f;
                
                var data = Allocations.TetherParticles.Take();
                data.Initialized = true;
                data.FromPool = true;
                data.Tag = tag;
                // Links start invisible at zero scale and grow during the start animation.
                data.Scale = Vector3.Zero;
                data.StartScale = new Vector3(part); 
                data.Color = _chainColors[dRandom.Next(_chainColors.Length)];
                data.Alpha = 1f;
                // Fraction along the chain: 0 at the tethered object and 14/15 for the last link.
                data.Index = i / (float) Particle_Count;
                // -1 marks that dissipation has not been set up yet; StartTime uses the same
                // marker for the start animation.
                data.StopDuration = -1;
                // Sideways tilt of plus or minus π/8, applied to the flight direction when the
                // link dissipates.
                data.AddedAngle = new Angle((dRandom.Next(2) * 2 - 1) * (float) Math.PI / 8, true).Radians;
                data.Growing = true;
                data.StartTime = -1;
                data.Starting = true;

                _particles.Add(data);
            }
        }

        protected override void SortParticles() { }
        
        public override void Update(ClientTime time)
        {
            // The world is found lazily once the effect belongs to a GameScene.
            if (_world == null)
            {
                if (Scene is GameScene scene)
                    _world = scene.GetWorld();
            }

            if (_world == null)
            {
                base.Update(time);
                return;
            }
            
            // Cleared every frame so that an object that has left the world stops the chain
            // through UpdateParticle's stop check.
            _tetheredTo = null;
            _owner = null;
            
            if (_world.Objects.ContainsKey(_objectId))
                _tetheredTo = _world.Objects[_objectId];
            
            if (_world.Objects.ContainsKey(_ownerId))
                _owner = _world.Objects[_ownerId];
            
            if (_tetheredTo == null || _owner == null)
            {
                base.Update(time);
                return;
            }

            // offset.X shifts X and offset.Y shifts Z, on top of a 0.5 rise in Z.
            Position = _tetheredTo.Position + new Vector3(0f + _offset.X, 0f, 0.5f + _offset.Y);
            // Computed before base.Update so that links use this frame's positions.
            _moveVector = _owner.Position - _tetheredTo.Position;
            base.Update(time);
        }

        protected override TetherParticleData UpdateParticle(TetherParticleData data, ClientTime time, out bool remove)
        {
            remove = false;
            // Any missing piece, or ForceBreak, sends the link straight into dissipation.
            var stop = _world == null || _tetheredTo == null || _owner == null || ForceBreak;
            data.TotalTime += time.ElapsedSec;

            if (data.Starting)
            {
                // Delay before a link appears is (1 - Index) / 6, so Index 0 waits about 0.167 s
                // and the last link about 0.011 s. The chain therefore builds from the owner's end
                // toward the tethered object.
                float end = (1 - data.Index) / 6f;
                
                if (data.TotalTime > end)
                {
                    if (data.StartTime == -1)
                        data.StartTime = data.TotalTime;

                    if (data.Growing)
                    {
                        // Grow phase over 0.2 s up to 1.4 times StartScale, for example from 0 to
                        // 1.89 for a 1.35 link.
                        var progress =  Math.Min(1, (data.TotalTime - data.StartTime) / Start_Animation_Time);
                        var step = NodeAction.ModifyStep(progress, StepModifier.EaseInQuad);
                        data.Scale = data.StartScale * step * 1.4f;
                        if (progress >= 1)
                        {
                            data.StartTime = data.TotalTime;
                            data.Growing = false;
                        }
                    }
                    else
                    {
                        var progress = Math.Min(1, (data.TotalTime - data.StartTime) / Start_Animation_Time);
                        var step = NodeAction.ModifyStep(progress, StepModifier.EaseOutQuad);
                        // Settle phase over the next 0.2 s, from 1.4 back down to 1 times
                        // StartScale.
                        data.Scale = data.StartScale * 1.4f - data.StartScale * 0.4f * step;
                        if (progress >= 1)
                            data.Starting = false;
                    }
                }
            }
            
            // Position is local to the system, which sits at the tethered object, so Index times
            // _moveVector lies on the line toward the owner.
            if (data.TotalTime < _duration - Dissipate_Duration && !Finished && !stop)
                data.Position = _moveVector * data.Index; 
            else
            {
                // Runs once per link. The direction is the chain vector's angle plus AddedAngle,
                // its length is scaled by a random factor in [0.5, 1.5), and the flight starts
                // from the link's last position.
                if (data.StopDuration == -1)
                {
                    var angle = new Angle(new GamePoint(_moveVector.X, _moveVector.Y));
                    angle.Radians += data.AddedAngle;
                    var point = angle.Position * (0.5f + (float) dRandom.NextDouble());

                    data.Tangent = new Vector3(point.X, point.Y, 0);
                    data.EndPosition = data.Position;
                    // Removal comes 0.6 to 0.8 s after dissipation starts.
                    data.StopDuration = data.TotalTime + Dissipate_Duration + (float) dRandom.NextDouble() * Dissipate_Range;
                }
                
                data.DissipateTime += time.ElapsedSec;
                // Drives drift, alpha and scale together, and overwrites any scale set by the
                // start animation above.
                var fraction = NodeAction.ModifyStep(data.DissipateTime / Dissipate_Duration, StepModifier.EaseOutQuad);
                data.Position = data.EndPosition + data.Tangent * fraction;
                data.Alpha = 1f - fraction;
                data.Scale = data.StartScale - data.StartScale * fraction;
                remove = data.StopDuration != -1 && data.TotalTime >= data.StopDuration;
            }

            return data;
        }
    }
}
