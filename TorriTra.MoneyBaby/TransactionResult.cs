using System;
using System.Collections.Generic;

namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// The outcome of a transaction, filled in by the gateway
    /// </summary>
    public class TransactionResult
    {
        private bool _Suceeded = false;
        private string _ResponseCode = string.Empty;
        private string _ResponseCodeDescription = string.Empty;
        private string _TransactionReferenceNumber = string.Empty;
        private string _AVSCode = string.Empty;
        private string _AVSCodeDescription = string.Empty;
        private string _CVVCode = string.Empty;
        private string _CVVCodeDescription = string.Empty;
        private List<TransactionMessage> _Messages = new List<TransactionMessage>();

        /// <summary>
        /// Gets or sets a value indicating whether the transaction succeeded
        /// </summary>
        public bool Suceeded
        {
            get { return _Suceeded; }
            set { _Suceeded = value; }
        }

        /// <summary>
        /// Gets or sets the gateway's response code
        /// </summary>
        public string ResponseCode
        {
            get { return _ResponseCode; }
            set { _ResponseCode = value; }
        }

        /// <summary>
        /// Gets or sets the description of the response
        /// </summary>
        public string ResponseCodeDescription
        {
            get { return _ResponseCodeDescription; }
            set { _ResponseCodeDescription = value; }
        }

        /// <summary>
        /// Gets or sets the gateway's reference number for the transaction
        /// </summary>
        public string TransactionReferenceNumber
        {
            get { return _TransactionReferenceNumber; }
            set { _TransactionReferenceNumber = value; }
        }

        /// <summary>
        /// Gets or sets the address verification (AVS) result code
        /// </summary>
        public string AVSCode
        {
            get { return _AVSCode; }
            set { _AVSCode = value; }
        }

        /// <summary>
        /// Gets or sets the description of the AVS result
        /// </summary>
        public string AVSCodeDescription
        {
            get { return _AVSCodeDescription; }
            set { _AVSCodeDescription = value; }
        }

        /// <summary>
        /// Gets or sets the card security code (CVV2) result code
        /// </summary>
        public string CVVCode
        {
            get { return _CVVCode; }
            set { _CVVCode = value; }
        }

        /// <summary>
        /// Gets or sets the description of the CVV2 result
        /// </summary>
        public string CVVCodeDescription
        {
            get { return _CVVCodeDescription; }
            set { _CVVCodeDescription = value; }
        }

        /// <summary>
        /// Gets the messages the gateway added, in the order it added them
        /// </summary>
        public List<TransactionMessage> Messages
        {
            get { return _Messages; }
        }
    }
}
