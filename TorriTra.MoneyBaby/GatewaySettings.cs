using System;

namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// Gateway account and URL settings
    /// </summary>
    public class GatewaySettings
    {
        private string _Username = string.Empty;
        private string _Password = string.Empty;
        private bool _TestMode = false;
        private bool _EmailCustomer = false;
        private string _UrlLive = string.Empty;
        private string _UrlTest = string.Empty;

        /// <summary>
        /// Gets or sets the gateway login id or store name
        /// </summary>
        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }

        /// <summary>
        /// Gets or sets the gateway password or transaction key
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether requests go to the test URL as test requests
        /// </summary>
        public bool TestMode
        {
            get { return _TestMode; }
            set { _TestMode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the gateway emails a receipt to the customer
        /// </summary>
        public bool EmailCustomer
        {
            get { return _EmailCustomer; }
            set { _EmailCustomer = value; }
        }

        /// <summary>
        /// Gets or sets the live URL; empty uses the gateway's default
        /// </summary>
        public string UrlLive
        {
            get { return _UrlLive; }
            set { _UrlLive = value; }
        }

        /// <summary>
        /// Gets or sets the test URL; empty uses the gateway's default
        /// </summary>
        public string UrlTest
        {
            get { return _UrlTest; }
            set { _UrlTest = value; }
        }
    }
}
