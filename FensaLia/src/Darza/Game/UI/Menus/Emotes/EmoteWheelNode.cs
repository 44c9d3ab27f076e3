/*
 * One selectable emote icon on the wheel. Hovering scales it to 1.4 times its full size and
 * records the hover, and a tap sends the emote's chat command and closes the wheel. If the wheel
 * is closing while this node is still hovered, LateUpdate sends its command, so closing while
 * hovering an emote picks that emote. The wheel's SentCommand flag allows only one command per
 * wheel.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Networking;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework.Input.Touch;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace FensaLia.Darza.Game.UI.Menus.Emotes
{
    public class EmoteWheelNode : ItemObject
    {
        private EmoteWheel _parentWheel;
        private short _emoteType;
        private bool _hovered;
        private ItemData _data;
        public bool Dead;

        public EmoteWheelNode(EmoteWheel parentWheel, short emoteType, Animation animation) : base(animation)
        {
            _parentWheel = parentWheel;
            _emoteType = emoteType;
            Touchable = true;
            // An id of -1 leaves _data null, so the hover flag is never set for that node.
            if(_emoteType != -1)
                _data = GameData.Shared.Items[_emoteType];
        }

        public override void MouseEntered()
        {
            base.MouseEntered();
            Grow();
            if (_data is null)
                return;
            _hovered = true;
        }

        public override void MouseExited()
        {
            base.MouseExited();
            Shrink();
            if (_data is null)
                return;
            _hovered = false;
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            if (!contains) return;
            // A tap during the closing animation does nothing.
            if (_parentWheel.Closing)
                return;
            SendCommand();
            _parentWheel.Close();
        }

        private void Grow()
        {
            if (Dead) return;
            // Scale animations run under the name "Size" and replace one another, so fast enter
            // and exit events do not stack.
            RemoveAction("Size");
            RunAction(NodeAction.ScaleTo(GrowScale * 1.4f, StepModifier.EaseOutBounce, 0.2f), "Size");
        }

        private void Shrink()
        {
            if (Dead) return;
            RemoveAction("Size");
            RunAction(NodeAction.ScaleTo(GrowScale, StepModifier.EaseInBounce, 0.2f), "Size");
        }

        private void SendCommand()
        {
            // The first node to send sets SentCommand, and every later call returns early.
            if (_parentWheel.SentCommand) return;
            if (_emoteType == -1) return;
            _parentWheel.SentCommand = true;
            var data = GameData.Shared.Items[_emoteType];
            // The command goes out as chat text: a slash followed by the item's EmoteCommand, e.g.
            // "x" becomes "/x".
            Client.SendPacket(new WelleMex.Packets.Game.Client.GmChat
            {
                Text = $"/{data.EmoteCommand}"
            });
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // Checked every frame, so closing the wheel by any path sends the hovered emote.
            if (_parentWheel.Closing && _hovered)
                SendCommand();
        }
    }
}
