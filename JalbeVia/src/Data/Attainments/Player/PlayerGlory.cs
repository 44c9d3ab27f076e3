/*
 * Attainment class that only declares its kind and relies on base parsing.
 */
using JalbeVia.Tools;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Player
{
    public class PlayerGlory : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.PlayerGlory;
    }
}
