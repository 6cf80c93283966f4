using System;

namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// Order data for one transaction
    /// </summary>
    public class Transaction
    {
        private decimal _Amount = 0M;
        private string _MerchantDescription = string.Empty;
        private string _MerchantInvoiceNumber = string.Empty;
        private string _PreviousTransactionReferenceNumber = string.Empty;

        /// <summary>
        /// Gets or sets the amount to charge
        /// </summary>
        public decimal Amount
        {
            get { return _Amount; }
            set { _Amount = value; }
        }

        /// <summary>
        /// Gets or sets the merchant's description of the order
        /// </summary>
        public string MerchantDescription
        {
            get { return _MerchantDescription; }
            set { _MerchantDescription = value; }
        }

        /// <summary>
        /// Gets or sets the merchant's invoice or order number
        /// </summary>
        public string MerchantInvoiceNumber
        {
            get { return _MerchantInvoiceNumber; }
            set { _MerchantInvoiceNumber = value; }
        }

        /// <summary>
        /// Gets or sets the reference number of the earlier transaction that a capture, refund or void acts on
        /// </summary>
        public string PreviousTransactionReferenceNumber
        {
            get { return _PreviousTransactionReferenceNumber; }
            set { _PreviousTransactionReferenceNumber = value; }
        }
    }
}
