/*
 * Defines the shared tooltip contract: moving to the mouse, opening, closing with a completion
 * callback, and comparing values. The generic form stores the shown value together with a hash
 * computed when the tooltip is built.
 */
using System;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using JalbeVia;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Darza.Game.Objects.Entities;

namespace FensaLia.Darza.Game.UI
{
    public abstract class Tooltip : Node
    {
        public abstract void MoveToMouse(Scene scene, Vector2 position);
        public abstract void Open();
        public abstract void Close(Action callback);
        public abstract bool ValueEquals(object other);
        public bool IgnoreMouse;
    }

    public abstract class Tooltip<T> : Tooltip
    {
        protected T _value;
        protected int _hash;

        public Tooltip(T value)
        {
            _value = value;
            // GetHash is called from the base constructor, before any derived constructor body
            // runs, so an override can rely only on the value passed in.
            _hash = GetHash(value);
        }

        protected abstract int GetHash(T value);
    }
}
