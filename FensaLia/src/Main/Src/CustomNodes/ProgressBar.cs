/*
 * A bar with a tinted inner sprite under a container sprite and a bold label, where fill is shown
 * by cropping the inner sprite's width. set jumps to a fraction clamped to 0..1; moveTo animates
 * the crop over time under the action key "scale", removing any earlier action under that key
 * first. The whole node is scaled so the inner texture spans the requested width.
 */
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.CustomNodes
{
    public class ProgressBar : Node
    {
        SpriteNode inner;
        SpriteNode cont;

        LabelNode text;

        /// <summary>
        /// Only set updates this; moveTo changes the crop but leaves it as it was.
        /// </summary>
        public float value = 1f;

        public ProgressBar(float width, Color color)
        {
            inner = new SpriteNode(TextureLibrary.Progress_inner);
            inner.color = color;
            addChild(inner);

            cont = new SpriteNode(TextureLibrary.Progress_cont);
            addChild(cont);

            scale = new Vector2(width / inner.texture.Width);

            text = new LabelNode();
            text.text = "";
            text.bold = true;
            text.textSize = inner.texture.Height * 0.7f;
            addChild(text);
        }

        public Vector2 size
        {
            get
            {
                return new Vector2(cont.texture.Width * scale.X, cont.texture.Height * scale.Y);
            }
        }

        public void setText(string t)
        {
            text.text = t;
        }

        /// <summary>
        /// Percent is not clamped here. The crop moves linearly from its current width: from 20
        /// toward 100 over 0.5, at 0.25 it is 20 + 40 = 60, and the last step snaps exactly to the
        /// target before done runs.
        /// </summary>
        public void moveTo(float percent, float duration, Callback done)
        {
            removeAction("scale");
            int start = inner.crop.Width;
            int width = (int)((inner.texture.Width * percent) + 0.5f);
            run(GAction.sequence(new GAction(new RunAction((Node n, float s) =>
            {
                float a = s / duration;
                inner.crop.Width = start + (int)((width - start) * a);
                if (s >= duration) inner.crop.Width = width;
                return s >= duration;
            }), null), GAction.run((ActionBlock)( () => { done(); } ))), "scale");
        }

        public Color textColor
        {
            get { return text.color; }
            set { text.color = value; }
        }

        public void set(float percent)
        {
            if (percent < 0) percent = 0;
            if (percent > 1f) percent = 1f;

            value = percent;
            // Adding 0.5 before truncating rounds: a 200-wide texture at 0.333 gives 66.6 + 0.5 =
            // 67.1, so 67.
            inner.crop.Width = (int)((inner.texture.Width * percent) + 0.5f);
        }
    }
}
