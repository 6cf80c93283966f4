using System;
using System.Text;
using System.Web;


namespace TorriTra.MoneyBaby.Gateways
{
    /// <summary>
    /// Authorize.Net Credit Card gateway.
    /// </summary>
    /// <remarks>
    /// Uses the Advanced Integration Method (AIM) 3.1: one form post, answered by one delimited line.
    /// Includes AVS check
    /// Includes card verification number check (only when a security code is given)
    /// </remarks>
    public class AuthorizeNet : TorriTra.MoneyBaby.Gateways.BaseCreditCardGateway
    {
        /// <summary>
        /// The character that separates the fields of the reply
        /// </summary>
        private const char DelimiterChar = '|';

        /// <summary>
        /// Gets the unique GateWay ID for Authorize.Net
        /// </summary>
        public override Guid GatewayId
        {
            get { return new Guid( "8B24BD6C-5CD3-4CD1-B595-997272BF47E6" ); }
        }

        /// <summary>
        /// Gets the required human name for the gateway
        /// </summary>
        public override string GatewayName
        {
            get { return "Authorize.Net"; }
        }

        /// <summary>
        /// Gets a value indicating whether this class supports authorizations.
        /// </summary>
        public override bool SupportsAuthorize
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this class supports captures.
        /// </summary>
        public override bool SupportsCapture
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this Gateway supports Charge (Authorize and capture)
        /// </summary>
        public override bool SupportsCharge
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this Gateway supports a refund
        /// </summary>
        public override bool SupportsRefund
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this Gateway supports Void
        /// </summary>
        public override bool SupportsVoid
        {
            get { return true; }
        }

        #region Public Methods

        /// <summary>
        /// Authorize Authorize.Net CC
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Authorize( PaymentData data )
        {
            return this.ProcessCard( "AUTH_ONLY", data );
        }

        /// <summary>
        /// Capture an earlier Authorize.Net authorization
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Capture( PaymentData data )
        {
            return this.ProcessCard( "PRIOR_AUTH_CAPTURE", data );
        }

        /// <summary>
        /// Charge Authorize.Net CC
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Charge( PaymentData data )
        {
            return this.ProcessCard( "AUTH_CAPTURE", data );
        }

        /// <summary>
        /// Refund Authorize.Net CC
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Refund( PaymentData data )
        {
            return this.ProcessCard( "CREDIT", data );
        }

        /// <summary>
        /// Void Authorize.Net CC
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Void( PaymentData data )
        {
            return this.ProcessCard( "VOID", data );
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This handles all transactioning for Authorize.Net
        /// </summary>
        /// <param name="transactionType">the AIM x_type</param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool ProcessCard( string transactionType, PaymentData data )
        {
            bool success = false;

            try
            {
                // figure out the URL to send the transaction to
                string liveUrl = data.GatewaySettings.UrlLive;
                string testUrl = data.GatewaySettings.UrlTest;

                if ( liveUrl.Equals( string.Empty ) )
                {
                    liveUrl = "https://secure.authorize.net/gateway/transact.dll";
                }

                if ( testUrl.Equals( string.Empty ) )
                {
                    testUrl = "https://test.authorize.net/gateway/transact.dll";
                }

                string url = liveUrl;

                if ( data.GatewaySettings.TestMode )
                {
                    url = testUrl;
                }

                #region format request string

                StringBuilder sb = new StringBuilder();

                this.AppendField( sb, "x_login", data.GatewaySettings.Username.Trim() );
                this.AppendField( sb, "x_tran_key", data.GatewaySettings.Password.Trim() );
                this.AppendField( sb, "x_version", "3.1" );
                this.AppendField( sb, "x_delim_data", "TRUE" );
                this.AppendField( sb, "x_delim_char", DelimiterChar.ToString() );
                this.AppendField( sb, "x_relay_response", "FALSE" );
                this.AppendField( sb, "x_test_request", data.GatewaySettings.TestMode ? "TRUE" : "FALSE" );
                this.AppendField( sb, "x_email_customer", data.GatewaySettings.EmailCustomer ? "TRUE" : "FALSE" );
                this.AppendField( sb, "x_type", transactionType );
                this.AppendField( sb, "x_method", "CC" );

                // Capture, refund and void act on the earlier transaction.
                if ( transactionType == "PRIOR_AUTH_CAPTURE" || transactionType == "CREDIT" || transactionType == "VOID" )
                {
                    this.AppendField( sb, "x_trans_id", data.Transaction.PreviousTransactionReferenceNumber );
                }

                this.AppendField( sb, "x_card_num", data.CardData.CardNumber );
                // MMYYYY, or MMYY when the year is stored with two digits
                this.AppendField( sb, "x_exp_date", data.CardData.ExpirationMonth.ToString( "00" ) + data.CardData.ExpirationYear.ToString() );

                if ( data.CardData.SecurityCode.Length > 0 )
                {
                    this.AppendField( sb, "x_card_code", data.CardData.SecurityCode );
                }

                this.AppendField( sb, "x_amount", data.Transaction.Amount.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
                this.AppendField( sb, "x_description", data.Transaction.MerchantDescription );
                this.AppendField( sb, "x_invoice_num", data.Transaction.MerchantInvoiceNumber );
                this.AppendField( sb, "x_first_name", data.Customer.FirstName );
                this.AppendField( sb, "x_last_name", data.Customer.LastName );
                this.AppendField( sb, "x_address", data.Customer.AddressLine1 );
                this.AppendField( sb, "x_city", data.Customer.City );
                this.AppendField( sb, "x_state", data.Customer.State );
                this.AppendField( sb, "x_zip", data.Customer.PostalCode );
                this.AppendField( sb, "x_country", data.Customer.Country );
                this.AppendField( sb, "x_email", data.Customer.EmailAddress );
                this.AppendField( sb, "x_cust_id", data.Customer.CustomerId );
                this.AppendField( sb, "x_customer_ip", data.Customer.IPAddress );

                #endregion

                // send the credit card process request to the Authorize.Net server
                string httpresponse = Utilities.SendRequestByPost( url, sb.ToString() );

                // Fields by position, counted from 0: 0 response code, 2 reason code, 3 reason
                // text, 4 authorization code, 5 AVS result, 6 transaction id, 38 card code result.
                string[] fields = httpresponse.Split( DelimiterChar );
                string responseCode = fields[0];
                string reasonCode = fields[2];
                string reasonText = fields[3];

                data.TransactionResult.ResponseCode = fields[4];
                data.TransactionResult.ResponseCodeDescription = reasonText;
                data.TransactionResult.AVSCode = fields[5];
                data.TransactionResult.TransactionReferenceNumber = fields[6];
                data.TransactionResult.CVVCode = fields[38];

                #region response code processing

                switch ( responseCode )
                {
                    case "1":
                        // approved
                        {
                            success = true;
                            data.TransactionResult.Messages.Add( new TransactionMessage( "Transaction success.", reasonCode, TransactionMessageType.Information ) );
                            break;
                        }

                    case "2":
                    case "4":
                        // declined, or held for review
                        {
                            success = false;
                            data.TransactionResult.Messages.Add( new TransactionMessage( "Transaction not approved: " + reasonText, reasonCode, TransactionMessageType.Warning ) );
                            break;
                        }

                    default:
                        // error
                        {
                            success = false;
                            data.TransactionResult.Messages.Add( new TransactionMessage( "Transaction error: " + reasonText, reasonCode, TransactionMessageType.Error ) );
                            break;
                        }
                }

                #endregion

                data.TransactionResult.AVSCodeDescription = this.ParseAvsCode( data.TransactionResult.AVSCode );
                data.TransactionResult.CVVCodeDescription = this.ParseCvvCode( data.TransactionResult.CVVCode );
            }
            catch ( Exception ex )
            {
                success = false;
                data.TransactionResult.Messages.Add( new TransactionMessage( "Unknown Payment Error: " + ex.Message, "MBAN1001", TransactionMessageType.Error ) );
                data.TransactionResult.Messages.Add( new TransactionMessage( "Stack Trace " + ex.StackTrace, "STACKTRACE", TransactionMessageType.Information ) );
            }

            data.TransactionResult.Suceeded = success;
            return success;
        }

        /// <summary>
        /// Appends one URL-encoded form field, with an '&amp;' before all but the first
        /// </summary>
        private void AppendField( StringBuilder sb, string name, string value )
        {
            if ( sb.Length > 0 )
            {
                sb.Append( "&" );
            }

            sb.Append( name );
            sb.Append( "=" );
            sb.Append( HttpUtility.UrlEncode( value ) );
        }

        private string ParseAvsCode( string code )
        {
            string returnVal = string.Empty;

            switch ( code.ToUpper() )
            {
                case "A":
                    returnVal = " [AVS - Address matches, zip code does not match]";
                    break;
                case "B":
                    returnVal = " [AVS - Address information not provided]";
                    break;
                case "E":
                    returnVal = " [AVS - Error]";
                    break;
                case "G":
                    returnVal = " [AVS - Card issued outside the US]";
                    break;
                case "N":
                    returnVal = " [AVS - Address does not match, zip code does not match]";
                    break;
                case "P":
                    returnVal = " [AVS - Not applicable]";
                    break;
                case "R":
                    returnVal = " [AVS - Retry, system unavailable]";
                    break;
                case "S":
                    returnVal = " [AVS - Not supported by issuer]";
                    break;
                case "U":
                    returnVal = " [AVS - Address information unavailable]";
                    break;
                case "W":
                    returnVal = " [AVS - Address does not match, 9 digit zip code matches]";
                    break;
                case "X":
                    returnVal = " [AVS - Address matches, 9 digit zip code matches]";
                    break;
                case "Y":
                    returnVal = " [AVS - Address matches, 5 digit zip code matches]";
                    break;
                case "Z":
                    returnVal = " [AVS - Address does not match, 5 digit zip code matches]";
                    break;
                default:
                    returnVal = " [AVS - Unknown Response Code]";
                    break;
            }

            return returnVal;
        }

        private string ParseCvvCode( string code )
        {
            string returnVal = string.Empty;

            switch ( code.ToUpper() )
            {
                case "M":
                    returnVal = " [CVV - Match]";
                    break;
                case "N":
                    returnVal = " [CVV - No match]";
                    break;
                case "P":
                    returnVal = " [CVV - Not processed]";
                    break;
                case "S":
                    returnVal = " [CVV - Should be on the card, but was not given]";
                    break;
                case "U":
                    returnVal = " [CVV - Issuer unable to check]";
                    break;
                default:
                    returnVal = " [CVV - Unknown Response Code]";
                    break;
            }

            return returnVal;
        }

        #endregion
    }
}
