using System;

namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// One message a gateway reports about a transaction
    /// </summary>
    public class TransactionMessage
    {
        private string _Description = string.Empty;
        private string _Code = string.Empty;
        private TransactionMessageType _MessageType = TransactionMessageType.Information;

        /// <summary>
        /// Creates a message
        /// </summary>
        /// <param name="description">text of the message</param>
        /// <param name="code">the gateway's or the library's code for it</param>
        /// <param name="messageType">error, warning or information</param>
        public TransactionMessage( string description, string code, TransactionMessageType messageType )
        {
            _Description = description;
            _Code = code;
            _MessageType = messageType;
        }

        /// <summary>
        /// Gets the text of the message
        /// </summary>
        public string Description
        {
            get { return _Description; }
        }

        /// <summary>
        /// Gets the gateway's or the library's code for the message
        /// </summary>
        public string Code
        {
            get { return _Code; }
        }

        /// <summary>
        /// Gets the kind of message
        /// </summary>
        public TransactionMessageType MessageType
        {
            get { return _MessageType; }
        }
    }
}
