using System.Globalization;
using System.Xml.Linq;

namespace JalbeVia.Data
{
    /// <summary>
    /// The drawn projectile object a ProjDesc names. AngleFix (degrees) turns a sprite not drawn
    /// facing along +X; SpinSpeed is turns per second; LockRotation keeps the sprite from turning
    /// with its path.
    /// </summary>
    public class ProjectileData : GameObjectData
    {
        public int AngleFix;
        public double SpinSpeed;
        public bool LockRotation;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            AngleFix = int.Parse(ElementValue(element, "AngleFix", "0"));
            SpinSpeed = double.Parse(ElementValue(element, "SpinSpeed", "0"), CultureInfo.InvariantCulture);
            LockRotation = ElementExists(element, "LockRotation");
        }
    }
}
