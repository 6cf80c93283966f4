using System;

namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// Customer and billing address data
    /// </summary>
    public class Customer
    {
        private string _CustomerId = string.Empty;
        private string _EmailAddress = string.Empty;
        private string _FirstName = string.Empty;
        private string _LastName = string.Empty;
        private string _AddressLine1 = string.Empty;
        private string _City = string.Empty;
        private string _State = string.Empty;
        private string _PostalCode = string.Empty;
        private string _Country = string.Empty;
        private string _IPAddress = string.Empty;

        /// <summary>
        /// Gets or sets the merchant's id for the customer
        /// </summary>
        public string CustomerId
        {
            get { return _CustomerId; }
            set { _CustomerId = value; }
        }

        /// <summary>
        /// Gets or sets the customer's email address
        /// </summary>
        public string EmailAddress
        {
            get { return _EmailAddress; }
            set { _EmailAddress = value; }
        }

        /// <summary>
        /// Gets or sets the first name
        /// </summary>
        public string FirstName
        {
            get { return _FirstName; }
            set { _FirstName = value; }
        }

        /// <summary>
        /// Gets or sets the last name
        /// </summary>
        public string LastName
        {
            get { return _LastName; }
            set { _LastName = value; }
        }

        /// <summary>
        /// Gets or sets the billing street address
        /// </summary>
        public string AddressLine1
        {
            get { return _AddressLine1; }
            set { _AddressLine1 = value; }
        }

        /// <summary>
        /// Gets or sets the billing city
        /// </summary>
        public string City
        {
            get { return _City; }
            set { _City = value; }
        }

        /// <summary>
        /// Gets or sets the billing state or province
        /// </summary>
        public string State
        {
            get { return _State; }
            set { _State = value; }
        }

        /// <summary>
        /// Gets or sets the billing postal code
        /// </summary>
        public string PostalCode
        {
            get { return _PostalCode; }
            set { _PostalCode = value; }
        }

        /// <summary>
        /// Gets or sets the billing country code, such as US
        /// </summary>
        public string Country
        {
            get { return _Country; }
            set { _Country = value; }
        }

        /// <summary>
        /// Gets or sets the customer's IP address
        /// </summary>
        public string IPAddress
        {
            get { return _IPAddress; }
            set { _IPAddress = value; }
        }
    }
}
