/*
 * Signs customers in by password, Facebook token or Apple user id through the store client, and
 * sends each login result into one shared routine. That routine turns a null or error result into
 * an AccountResult that carries only a message. Otherwise it builds an Account whose properties
 * hold whichever credential was used. If asked to, it saves that account in secure storage under
 * the API base URL. It then refreshes delivery settings, the work context customer, the cart and
 * the catalog. Stored accounts are read back and removed under the same base URL key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Store;
using QUARENEX.Mobiles.Extensions;
using System;

namespace QUARENEX.Mobiles.Services.Authorization
{
	public class AuthorizationService
	{
		public AuthorizationService()
		{
		}

		/// <summary>
		/// Being async void, this cannot be awaited, so the deletion may still be running when the
		/// call returns.
		/// </summary>
		public async void RemoveAccount()
		{
			var account = await GetStoredAccountAsync();
			if (account != null)
				await SecureStorageAccountStore.DeleteAsync(account, ApiUrl.BaseUrl);
		}
		/// <summary>
		/// Returns the first account saved for the base URL, or null when none is stored or the
		/// lookup throws.
		/// </summary>
		public async Task<Account> GetStoredAccountAsync()
		{
			try
			{
				var accounts = await SecureStorageAccountStore.FindAccountsForServiceAsync(ApiUrl.BaseUrl);
				return accounts.FirstOrDefault();
			}
			catch (Exception)
			{
				return null;
			}
		}
		public async Task<AccountResult> SignInCustomer(string login, string password, bool isRemember)
		{
			var loginResult = await StoreClient.Instance.SignIn(login, password);
			return await AccountProccess(loginResult, login, password, string.Empty, string.Empty, isRemember);
		}
		public async Task<AccountResult> SignInFacebookCustomer(string accessToken, string login, bool isRemember)
		{
			var loginResult = await StoreClient.Instance.SignInWithFacebook(accessToken);
			return await AccountProccess(loginResult, login, string.Empty, accessToken, string.Empty, isRemember);
        }

		public async Task<AccountResult> SignInAppleUser(string userid, string email, bool isRemember)
		{
			var loginResult = await StoreClient.Instance.SignInWithApple(userid, email);
			// The Apple user id serves both as the account username and as its appleUserId
			// property, while the email is passed only to the server.
			return await AccountProccess(loginResult, userid, string.Empty, string.Empty, userid, isRemember);
		}
		private async Task<AccountResult> AccountProccess(LoginResultModel loginResult, string login, string password, string facebookAccessToken, string appleUserId, bool isRemember)
        {
			if (loginResult == null)
			{
				return new AccountResult { Message = "Authorisation problem" };
			}
			else if (loginResult != null && !string.IsNullOrEmpty(loginResult.error))
			{
				return new AccountResult { Message = loginResult.error_description };
			}

			// The credential slots that were not used hold empty strings, so all three keys are
			// always present in the properties.
			var account = new Account(login, new Dictionary<string, string>
			{
				{ "password", password},
				{ "facebookAccessToken", facebookAccessToken},
				{ "appleUserId", appleUserId}
			});
			// If saving fails, the error is only logged and sign-in continues without a stored
			// account.
			if (isRemember)
			{
				//save credentional info on device
				try
				{
					await SecureStorageAccountStore.SaveAsync(account, ApiUrl.BaseUrl);
				}
				catch (Exception ex)
				{
					Logger.Instance.Exception(ex);
				}
			}

			// An exception in any refresh step is logged and swallowed, which skips the remaining
			// steps but still returns the account as a success.
			try
			{
				//get current delivery settings
				var currentSelectedDelivery = await StoreClient.Instance.GetCurrentDeliveryInfo();
				if (currentSelectedDelivery != null)
				{
					DeliveryViewModel.Instance.SelectedCustomerDeliveryType = (Enums.CustomerDeliveryType)currentSelectedDelivery.SelectedDeliveryType;
					await DeliveryViewModel.Instance.GetDeliverySettings(currentSelectedDelivery.SelectedAddressId, currentSelectedDelivery.SelectedServiceAreaId);
				}
				else
				{
					// These fixed ids are used when the server returns no current delivery
					// selection.
					await DeliveryViewModel.Instance.GetDeliverySettings(-1, -2);
				}

				await QUARENEX.Mobiles.Services.Contexts.WorkContext.Instance.UpdateCustomer(account);
				await Models.ClientShoppingCartViewModel.Instance.UpdateData();
				ProductCatalogViewModel.Instance.UpdateData(false, false);
			}
			catch (Exception ex)
			{
				Logger.Instance.Exception(ex);
			}

			return new AccountResult { Account = account };
		}
	}

	public class Account
	{
		public string Username { get; set; }
		public virtual Dictionary<string, string> Properties { get; set; }

		public Account(string username,  Dictionary<string, string> properties)
		{
			Username = username;
			Properties = properties;
		}
	}

	public class AccountResult
	{
		public Account Account { get; set; }
		public string Message { get; set; }

		public AccountResult()
		{
		}
	}
}
