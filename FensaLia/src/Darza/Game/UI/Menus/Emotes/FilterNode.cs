/*
 * A tappable filter icon built from a FilterData. A tap marks it selected and passes its name,
 * kept in HoverText, to FilterSelected. LateUpdate tints the icon white while Selected is true and
 * dim grey otherwise, so clearing Selected from outside is enough to deselect it.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Desktop;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace FensaLia.Darza.Game.UI.Menus.Emotes
{
    public class FilterNode : ItemObject
    {
        public bool Selected;
        public Action<string> FilterSelected;

        public FilterNode(FilterData data) : base()
        {
            Selected = false;
            Touchable = true;
            TouchColorShift = true;
            // HoverText also serves as the filter name that TouchEnded passes to FilterSelected.
            HoverText = data.Name;
            var sprite = TextureManager.GetSprite(data.Icon);
            SetSprite(sprite, false);
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            if (!contains) return;
            // Only sets Selected; clearing the previous selection is left to the code that owns
            // the group.
            Selected = true;
            FilterSelected?.Invoke(HoverText);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            if (Selected)
            {
                Color = Microsoft.Xna.Framework.Color.White;
            }
            else
            {
                Color = Microsoft.Xna.Framework.Color.DimGray;
            }
        }
    }
}
