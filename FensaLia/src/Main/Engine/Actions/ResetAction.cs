/*
 * Declares a void delegate that receives the Node it acts on.
 */
using FensaLia.Main.Engine.Nodes;

namespace FensaLia.Main.Engine.Actions
{
    public delegate void ResetAction(Node node);
}
