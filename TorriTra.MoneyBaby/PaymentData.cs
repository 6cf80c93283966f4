using System;

namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// Everything a gateway needs for one payment: settings, card, customer, transaction and the
    /// result that the gateway fills in.
    /// </summary>
    public class PaymentData
    {
        private GatewaySettings _GatewaySettings = new GatewaySettings();
        private CardData _CardData = new CardData();
        private Customer _Customer = new Customer();
        private Transaction _Transaction = new Transaction();
        private TransactionResult _TransactionResult = new TransactionResult();

        /// <summary>
        /// Gets the gateway account and URL settings
        /// </summary>
        public GatewaySettings GatewaySettings
        {
            get { return _GatewaySettings; }
        }

        /// <summary>
        /// Gets the credit card data
        /// </summary>
        public CardData CardData
        {
            get { return _CardData; }
        }

        /// <summary>
        /// Gets the customer data
        /// </summary>
        public Customer Customer
        {
            get { return _Customer; }
        }

        /// <summary>
        /// Gets the transaction data
        /// </summary>
        public Transaction Transaction
        {
            get { return _Transaction; }
        }

        /// <summary>
        /// Gets the result that the gateway fills in
        /// </summary>
        public TransactionResult TransactionResult
        {
            get { return _TransactionResult; }
        }
    }
}
