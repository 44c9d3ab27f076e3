/*
 * Attainment class that declares its kind and keeps base parsing unchanged.
 */
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Player
{
    public class PlayerLevel : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.PlayerLevel;
    }
}
