/*
 * Attainment with no settings of its own; it only reports AccountCompleteDailyQuest as its type.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using DarzaInternalNet.Attainments;

    public class AccountCompleteDailyQuest : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.AccountCompleteDailyQuest;
    }
}
