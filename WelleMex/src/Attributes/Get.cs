/*
 * Declares an attribute with no members, so it only marks what it is applied to.
 */
using System;

namespace WelleMex.Attributes;

public class Get : Attribute;
