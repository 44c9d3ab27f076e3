namespace JalbeVia.Data.Items
{
    /// <summary>
    /// Types of items the client refers to by name.
    /// </summary>
    public enum ItemId : short
    {
        /// <summary>
        /// Its sprite marks admin items in tooltips.
        /// </summary>
        White_Feather = 1028
    }
}
