namespace FensaLia.Data
{
    /// <summary>
    /// The picture of a definition: the image file and the sprite's index in it. An item's
    /// definition converts to the sprite it shows.
    /// </summary>
    public class SpriteStruct
    {
        public string File;
        public int Index;

        public static implicit operator SpriteStruct(ItemStruct item)
        {
            if (item == null)
                return null;
            return new SpriteStruct { File = item.File, Index = item.Index };
        }
    }
}
