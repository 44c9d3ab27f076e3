/*
 * Declares an index-and-value delegate that returns Boolean, plus a parameterless void delegate.
 */
using System;

namespace FensaLia.Main.Engine.Concurrent
{
    public delegate Boolean Enumerator<T>(int index, T value);
    public delegate void EnumFinish();
}
