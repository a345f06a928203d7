/*
 * Describes a store account: whether it is allowed, its balance and credit limit, and a list of
 * transactions. Each amount appears twice, as a string and as a double.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class StoreAccountData
    {
        public bool AllowStoreAccount { get; set; }
        public string Balance { get; set; }
        public double BalanceValue { get; set; }
        public string CreditLimit { get; set; }
        public double CreditLimitValue { get; set; }
        public string CreditLimitSetDate { get; set; }
        public IList<Transaction> Transactions { get; set; }
    }

    public class Transaction
    {
        public string CreatedOn { get; set; }
        public string Amount { get; set; }
        public double AmountValue { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// TransactionType pairs a text form with an int value, just as each amount pairs a string
        /// with a double.
        /// </summary>
        public int TransactionTypeValue { get; set; }
        public string OrderId { get; set; }
    }
}
