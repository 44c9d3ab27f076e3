/*
 * Declares an attribute with no members, so applying it only marks the target.
 */
using System;

namespace WelleMex.Attributes;

public class Post : Attribute;
