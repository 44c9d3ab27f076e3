/*
 * Declares a delegate that takes a Node and a float step and returns Boolean.
 */
using FensaLia.Main.Engine.Nodes;
using System;

namespace FensaLia.Main.Engine.Actions
{
    public delegate Boolean RunAction(Node node, float step);
}
