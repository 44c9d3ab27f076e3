/*
 * Lists challenges as byte-sized values, from None at 0 through Nomad at 15, in the order they are
 * declared.
 */
namespace JalbeVia.Data
{
    /// <summary>
    /// The members carry no explicit numbers, so reordering them changes the stored byte of each
    /// one.
    /// </summary>
    public enum Challenge : byte
    {
        None,
        BabySteps,
        GearingUp,
        GrowUpFast,
        NaturalSelection,
        StrangeNewWorld,
        DungeonCrawler,
        Sparkly,
        MaxingOut,
        Eventtageous,
        ConquerVoid,
        MaxedOut,
        DungeonCompletion,
        GloryHoarder,
        Anomoly,
        Nomad,
    }
}
