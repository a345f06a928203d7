/*
 * Declares account authorization: reading a stored account, signing in by login and password or by
 * Facebook access token, and removing the account.
 */
using System.Threading.Tasks;


namespace QUARENEX.Mobiles.Services.Authorization
{
    public interface IAuthorizationService
    {
        Task<Account> GetStoredAccountAsync();

        Task<AccountResult> SignInCustomer(string login, string password, bool isRemember);

        Task<AccountResult> SignInFacebookCustomer(string accessToken, string login, bool isRemember);

        void RemoveAccount();
    }
}
