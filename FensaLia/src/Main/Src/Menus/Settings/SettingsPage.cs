/*
 * A page that stacks settings in rows one eighth of its height tall. AddSetting takes the next row
 * from getYPosition and puts a left-aligned label there. It places either a SwitchNode or a
 * SetValueNode to the label's right and hands update to that control.
 */
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.Menus.Settings
{
    public class SettingsPage : Node
    {
        private const float Settings_Per_Page = 8.0f;

        public virtual string title => "Page";

        protected enum SettingType
        {
            Switch,
            Custom
        }

        private int positions = 0;
        public Vector2 size;

        public SettingsPage(Vector2 size)
        {
            this.size = size;
        }

        protected void AddSetting(string title, float start, SettingType type, UpdateValueDelegate update)
        {
            // Rows step by getElementHeight, so for size.Y 400 they fall at y 0, 50 and 100, and
            // label text is 45 tall.
            float yPos = getYPosition();
            LabelNode label = new LabelNode();
            label.bold = true;
            label.textSize = (size.Y / Settings_Per_Page) * 0.9f;
            label.text = title;
            label.hAlign = HorizontalAlignment.Left;
            label.position = new Vector2(-size.X * 0.48f, yPos);
            label.color = Color.LightGray;
            addChild(label);
            Vector2 pos = new Vector2(size.X * 0.25f, yPos);
            if (type == SettingType.Switch)
            {
                //create a switch
                SwitchNode node = new SwitchNode(size.Y * 0.08f, start > 0, update);
                node.position = pos;
                node.layer = 1.0f;
                addChild(node);
            } else
            {
                // create a custom set node
                SetValueNode node = null;
                // The slider is a fifth of the page width, and start is passed through as its
                // initial value.
                node = new SetValueNode(size.X * 0.2f, start, update);
                node.position = pos;
                node.layer = 1.0f;
                addChild(node);
            }
        }

        protected float getElementHeight()
        {
            return size.Y / Settings_Per_Page;
        }

        protected float getYPosition()
        {
            // Returns the current row's y and then advances the counter, so each call claims a new
            // row.
            float yPos = getElementHeight() * positions;
            positions++;
            return yPos;
        }
    }
}
