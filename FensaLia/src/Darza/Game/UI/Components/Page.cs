/*
 * A bare node carrying a name and links to a previous and a next page.
 */
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.UI.Components {
    public class Page : Node {
        public Page PrevNode;
        public Page NextNode;
        public string Name;

        public Page() {
        }
    }
}
