/*
 * Declares two attributes with no members, usable only as markers on code.
 */
using System;

namespace JalbeVia.Attributes
{
    public class GameThreadSafe : Attribute
    {
    }

    public class NotGameThreadSafe : Attribute
    {
    }
}
