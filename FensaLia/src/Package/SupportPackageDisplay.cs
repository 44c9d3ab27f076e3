/*
 * Concrete package display named "Support Package" that uses the support package texture and,
 * unlike the base, makes the sprite itself touchable.
 */
using FensaLia;
using FensaLia.Data;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Game;

namespace Package
{
    public class SupportPackageDisplay : PackageDisplay
    {
        public override string Name { get { return "Support Package"; } }

        public SupportPackageDisplay(GameScene gs) : base(gs, TextureManager.PackagesTextures.SupportPackage)
        {
            this.Touchable = true;
        }
    }
}
