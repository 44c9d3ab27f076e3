/*
 * Attainment class that only declares its kind, adding no fields or parsing.
 */
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Player
{
    public class PlayerRespectOtherGrave : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.PlayerRespectOtherGrave;
    }
}
