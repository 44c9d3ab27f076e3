/*
 * Contract for particles: a 3D position, flags for pool origin and initialization, and a Reset
 * method.
 */
namespace FensaLia.Darza.Game.ParticleSystems;

using Microsoft.Xna.Framework;

public interface IParticle
{
    Vector3 Position { get; set; }
    bool FromPool { get; set; }

    bool Initialized { get; set; }

    void Reset();
}
