using System;

namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// Credit card data
    /// </summary>
    public class CardData
    {
        private string _CardHolderName = string.Empty;
        private string _CardNumber = string.Empty;
        private PaymentCardType _CardType = PaymentCardType.Unknown;
        private int _ExpirationMonth = 0;
        private int _ExpirationYear = 0;
        private string _SecurityCode = string.Empty;

        /// <summary>
        /// Gets or sets the name on the card
        /// </summary>
        public string CardHolderName
        {
            get { return _CardHolderName; }
            set { _CardHolderName = value; }
        }

        /// <summary>
        /// Gets or sets the card number
        /// </summary>
        public string CardNumber
        {
            get { return _CardNumber; }
            set { _CardNumber = value; }
        }

        /// <summary>
        /// Gets or sets the card type
        /// </summary>
        public PaymentCardType CardType
        {
            get { return _CardType; }
            set { _CardType = value; }
        }

        /// <summary>
        /// Gets or sets the expiration month, 1 to 12
        /// </summary>
        public int ExpirationMonth
        {
            get { return _ExpirationMonth; }
            set { _ExpirationMonth = value; }
        }

        /// <summary>
        /// Gets or sets the expiration year
        /// </summary>
        public int ExpirationYear
        {
            get { return _ExpirationYear; }
            set { _ExpirationYear = value; }
        }

        /// <summary>
        /// Gets or sets the card security code (CVV2); empty when there is none
        /// </summary>
        public string SecurityCode
        {
            get { return _SecurityCode; }
            set { _SecurityCode = value; }
        }
    }
}
