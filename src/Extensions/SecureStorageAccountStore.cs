/*
 * Each call reads the whole list for a service id through Load, changes it in memory and writes it
 * back whole, so the only state the methods share is the storage group. The work runs
 * synchronously, and the returned tasks are already complete.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PerpetualEngine.Storage;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Services.Authorization;

namespace QUARENEX.Mobiles.Extensions
{
    /// <summary>
    /// Remembered sign-in accounts, kept as one JSON list per service id in the "Accounts" storage
    /// group. Saving an account replaces a stored one with the same user name.
    /// </summary>
    public static class SecureStorageAccountStore
    {
        /// <summary>
        /// Load, SaveAsync and DeleteAsync all use this group name, so lists stored under another
        /// name are not seen.
        /// </summary>
        static readonly string GROUP_NAME = "Accounts";

        public static Task SaveAsync(Account account, string serviceId)
        {
            // Stored [a, b] plus a new b becomes [b, a]: the old b is filtered out and the new one
            // goes first, so the list runs from most recently saved.
            var accounts = Load(serviceId).Where(x => x.Username != account.Username).ToList();
            accounts.Insert(0, account);
            SimpleStorage.EditGroup(GROUP_NAME).Put(serviceId, JsonHelper.Serialize(accounts));
            return Task.CompletedTask;
        }

        public static Task<IEnumerable<Account>> FindAccountsForServiceAsync(string serviceId)
        {
            return Task.FromResult<IEnumerable<Account>>(Load(serviceId));
        }

        public static Task DeleteAsync(Account account, string serviceId)
        {
            var storage = SimpleStorage.EditGroup(GROUP_NAME);
            var accounts = Load(serviceId).Where(x => x.Username != account.Username).ToList();
            // Removing the last account deletes the key instead of storing an empty list; Load
            // returns an empty list either way.
            if (accounts.Count == 0)
            {
                storage.Delete(serviceId);
            }
            else
            {
                storage.Put(serviceId, JsonHelper.Serialize(accounts));
            }
            return Task.CompletedTask;
        }

        static List<Account> Load(string serviceId)
        {
            var storage = SimpleStorage.EditGroup(GROUP_NAME);
            if (!storage.HasKey(serviceId))
            {
                return new List<Account>();
            }
            // A missing key and stored JSON that deserializes to null both come back as a new
            // empty list.
            return JsonHelper.Deserialize<List<Account>>(storage.Get(serviceId)) ?? new List<Account>();
        }
    }
}
