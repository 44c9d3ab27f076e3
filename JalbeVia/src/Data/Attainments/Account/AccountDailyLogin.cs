/*
 * Attainment with no settings of its own; it only reports AccountDailyLogin.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using DarzaInternalNet.Attainments;

    public class AccountDailyLogin : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.AccountDailyLogin;
    }
}
