/*
 * Shows a warning circle on the ground for an area attack and keeps it on a moving game object.
 * The constructor picks a colour from the numeric type. It then asks the owner's world for an AOE
 * circle with the given radius and lifetime, and adds itself to the owner's AOEWarningEffects
 * list. Each LateUpdate moves the circle to the owner's current position. Removing the effect from
 * the scene sets the circle's lifetime to zero, so the circle ends with the effect.
 */
using JalbeVia.Structures;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using FensaLia.Data;
using FensaLia.Nodes;
using FensaLia.Graphics;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Aoes;
using static FensaLia.Darza.Game.Objects.Entities.Character;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class AOEWarningEffect : Nodes.Node
    {
        public const string BaseColor = "#FF9432";

        private readonly GameObject _owner;
        private readonly float _radius;
        private readonly float _life;
        private readonly float _type;


        private readonly int _color;

        private readonly AoeCircle _aoeCircle;

        public AOEWarningEffect(GameObject owner, float radius, float duration,float type)
        {
            _owner = owner;
            _radius = radius;
            _life = duration;
            _type = type;

            // Types 1 to 6 each get their own colour value. Type 1 and any value outside 1–6 share
            // the same colour.
            switch (_type)
            {
                case 1:
                    _color = 0xff8026;
                    break;
                case 2:
                    _color = 0x724cbf;
                    break;
                case 3:
                    _color = 0xff0000;
                    break;
                case 4:
                    _color = 0xffe43a;
                    break;
                case 5:
                    _color = 0x41d869;
                    break;
                case 6:
                    _color = 0x3788ff;
                    break;
                default:
                    _color = 0xff8026;
                    break;
            }
            
            // If the owner has no world, no circle is made and the effect is not registered, so
            // LateUpdate and OnRemoveFromScene do nothing.
            if (_owner.World == null) return;

            _aoeCircle = owner.World.AddAoeCircle(_owner.Position, _radius, ColorUtils.GetColor(_color), _life);

            owner.AOEWarningEffects.Add(this);

        }


        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            if (_aoeCircle != null)
                _aoeCircle.LifeTime = 0;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            if (_owner == null || _aoeCircle == null)
            {
                return;
            }

            _aoeCircle.Position = _owner.Position;
            
        }
        
    }
}
