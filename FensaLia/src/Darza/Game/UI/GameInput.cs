/*
 * Abstract base for an input source: subclasses fill in flags for shooting, moving and the other
 * actions, movement and shot angles and speed, and implement Aim with a point callback.
 */
using JalbeVia.Geometry;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Darza.Game.UI
{
    public abstract class GameInput : Node
    {

        public bool Shooting;
        public bool AutoShooting;
        public bool Moving;
        public bool Escape;
        public bool Activate;
        public bool ShowBags;

        public Angle ShootAngle;
        public Angle MoveAngle;
        public float MoveSpeed;

        public abstract void Aim(Action<Vector2> point);
    }
}
