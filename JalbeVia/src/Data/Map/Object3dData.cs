using System.Xml.Linq;

namespace JalbeVia.Data.Map
{
    /// <summary>
    /// A map object drawn as a 3D model; Model names the model (for example "Cube"), whose faces
    /// take their sprites from Textures or from the frames after the picked RandomIndex.
    /// </summary>
    public class Object3dData : StaticObjectData
    {
        public string Model;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Model = ElementValue(element, "Model", "Cube");
        }
    }
}
