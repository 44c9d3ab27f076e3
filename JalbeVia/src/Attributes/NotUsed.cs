/*
 * Declares a member-less attribute that can only serve as a marker on code.
 */
using System;

namespace JalbeVia.Attributes
{
    public class NotUsed : Attribute
    {
    }
}
