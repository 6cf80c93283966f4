/*
 * Sends card transactions to a remote payment gateway as a URL-encoded form post and writes the
 * reply back onto the caller's PaymentData. Each of the five public operations passes a one-letter
 * code to ProcessCard. ProcessCard picks the live or test URL, builds the field list, posts it
 * through Utilities, and reads the approval code and fail reason from input tags in the returned
 * HTML. ParseApprovalCode splits the approval code into status, approval number, reference number
 * and AVS code, held in the nested LinkPointResponse. ProcessCard then turns the status into a
 * success flag and messages, and ParseAvsCode turns the AVS code into a readable description.
 * Results go only to data.TransactionResult, and the gateway object keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;


namespace TorriTra.MoneyBaby.Gateways
{
    /// <summary>
    /// LinkPoint Connect Credit Card gateway.
    /// </summary>
    /// <remarks>
    /// LinkPoint Connect is API using get/post querystring parameters to communicate to linkpoint.
    /// Includes AVS check
    /// Includes card verification number check (Not available for all cards)
    /// </remarks>
    public class LinkPointConnect : TorriTra.MoneyBaby.Gateways.BaseCreditCardGateway
    {
        /// <summary>
        /// Gets the unique GateWay ID for System.Linkpoint
        /// </summary>
        public override Guid GatewayId
        {
            // A new Guid is built from the same fixed text on each read, so every call and every
            // instance reports an equal identifier.
            get { return new Guid( "8CD06872-51C5-4c73-806F-A8A927BE79A9" ); }
        }

        /// <summary>
        /// Gets the required human name for the gateway
        /// </summary>
        public override string GatewayName
        {
            get { return "LinkPoint Connect"; }
        }

        /// <summary>
        /// Gets a value indicating whether this class supports authorizations.
        /// </summary>
        public override bool SupportsAuthorize
        {
            // All five operations report true, matching the five overrides below that each route
            // to ProcessCard.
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
            get
            {
                return true;
            }
        }

        #region Public Methods

        /// <summary>
        /// Authorize LinkPoint CC
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Authorize( PaymentData data )
        {
            // "a" becomes txntype=preauth in ProcessCard; no refnum field is sent for this
            // operation.
            return this.ProcessCard( "a", data );
        }

        /// <summary>
        /// Capture LinkPoint CC
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Capture( PaymentData data )
        {
            // "p" becomes txntype=postauth and also sends refnum from
            // data.Transaction.PreviousTransactionReferenceNumber, so that value needs to be set
            // before calling; an empty one is sent as an empty field.
            return this.ProcessCard( "p", data );
        }

        /// <summary>
        /// Charge LinkPoint CC
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Charge( PaymentData data )
        {
            // "s" becomes txntype=sale, which sends no refnum and needs no earlier transaction.
            return this.ProcessCard( "s", data );
        }

        /// <summary>
        /// Refund LinkPoint CC
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Refund( PaymentData data )
        {
            // "c" becomes txntype=credit and, like capture and void, sends refnum from
            // PreviousTransactionReferenceNumber.
            return this.ProcessCard( "c", data );
        }

        /// <summary>
        /// Void LinkPoint CC
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool Void( PaymentData data )
        {
            // "v" becomes txntype=void with the same refnum field as capture and refund.
            return this.ProcessCard( "v", data );
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This handles all transactioning for LinkPoint
        /// </summary>
        /// <param name="chargeType"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool ProcessCard( string chargeType, PaymentData data )
        {
            // Only the "Y" status branch sets this to true; every other status and any exception
            // thrown inside the try leave it false.
            bool success = false;

            try
            {
                // figure out the URL to send the transaction to
                string liveUrl = data.GatewaySettings.UrlLive;
                string testUrl = data.GatewaySettings.UrlTest;

                // An empty configured URL falls back to the built-in endpoint; a null one throws
                // on Equals and ends in the catch block with a failed result.
                if ( liveUrl.Equals( string.Empty ) )
                {
                    liveUrl = "https://secure.linkpt.net/lpcentral/servlet/lppay";
                }

                if ( testUrl.Equals( string.Empty ) )
                {
                    testUrl = "https://staging.linkpt.net/lpcentral/servlet/lppay";
                }

                string url = liveUrl;

                // TestMode chooses the test URL, whether it came from settings or from the default
                // above; otherwise the live URL is used.
                if ( data.GatewaySettings.TestMode )
                {
                    url = testUrl;
                }

                #region format expiration date
                
                string month = string.Empty;
                
                // Months below 10 are zero-padded to two digits, so 3 is sent as "03", while 11
                // stays "11".
                if ( data.CardData.ExpirationMonth < 10 )
                {
                    month = "0" + data.CardData.ExpirationMonth.ToString();
                }
                else
                {
                    month = data.CardData.ExpirationMonth.ToString();
                }

                // The year is sent exactly as its integer text, with no trimming to two digits.
                string year = data.CardData.ExpirationYear.ToString();
                
                #endregion

                #region format request string

                // Fields are appended in a fixed order, and every value goes through
                // SafeWriteString except the one-letter cctype and the txnorg literal at the end.
                StringBuilder sb = new StringBuilder();

                sb.Append( "storename=" );
                // The configured Username is trimmed of surrounding whitespace and sent as
                // storename.
                sb.Append( this.SafeWriteString( data.GatewaySettings.Username.Trim() ) );

                sb.Append( "&chargetotal=" );
                // Invariant culture keeps a dot as decimal separator, so 12.50 is sent as "12.50"
                // even where the current culture would write "12,50".
                sb.Append( this.SafeWriteString( data.Transaction.Amount.ToString( System.Globalization.CultureInfo.InvariantCulture ) ) );

                sb.Append( "&addr=" );
                sb.Append( this.SafeWriteString( data.Customer.AddressLine1 ) );

                sb.Append( "&zip=" );
                sb.Append( this.SafeWriteString( data.Customer.PostalCode ) );

                // These two fields carry the same constant values on every request, whatever the
                // operation.
                sb.Append( "&2000=" );
                sb.Append( this.SafeWriteString( "Submit" ) );

                sb.Append( "&mode=" );
                sb.Append( this.SafeWriteString( "payonly" ) );

                sb.Append( "&cctype=" );
                // Every PaymentCardType member has a case: Amex, Diners Club, Discover, JCB,
                // MasterCard and Visa get their own letters, while Maestro, Other, Solo, Switch
                // and Unknown all send "X". A value outside the enum matches no case and leaves
                // cctype empty.
                switch ( data.CardData.CardType )
                {
                    case PaymentCardType.Amex:
                        {
                            sb.Append( "A" );
                            break;
                        }

                    case PaymentCardType.DinersClub:
                        {
                            sb.Append( "C" );
                            break;
                        }

                    case PaymentCardType.Discover:
                        {
                            sb.Append( "D" );
                            break;
                        }

                    case PaymentCardType.JCB:
                        {
                            sb.Append( "J" );
                            break;
                        }

                    case PaymentCardType.Maestro:
                        {
                            sb.Append( "X" );
                            break;
                        }

                    case PaymentCardType.MasterCard:
                        {
                            sb.Append( "M" );
                            break;
                        }

                    case PaymentCardType.Other:
                        {
                            sb.Append( "X" );
                            break;
                        }

                    case PaymentCardType.Solo:
                        {
                            sb.Append( "X" );
                            break;
                        }

                    case PaymentCardType.Switch:
                        {
                            sb.Append( "X" );
                            break;
                        }

                    case PaymentCardType.Unknown:
                        {
                            sb.Append( "X" );
                            break;
                        }

                    case PaymentCardType.Visa:
                        {
                            sb.Append( "V" );
                            break;
                        }
                }

                sb.Append( "&cardnumber=" );
                sb.Append( this.SafeWriteString( data.CardData.CardNumber ) );

                sb.Append( "&expmonth=" );
                sb.Append( this.SafeWriteString( month ) );

                sb.Append( "&expyear=" );
                sb.Append( this.SafeWriteString( year ) );

                // The cvm field is added only when a security code was given; an empty code omits
                // the field, and a null code throws and ends in the catch block.
                if ( data.CardData.SecurityCode.Length > 0 )
                {
                    sb.Append( "&cvm=" );
                    sb.Append( this.SafeWriteString( data.CardData.SecurityCode ) );
                }

                sb.Append( "&oid=" );
                sb.Append( this.SafeWriteString( data.Transaction.MerchantInvoiceNumber ) );

                // Maps the operation letter to txntype. Only postauth, void and credit add refnum.
                // A letter outside these five appends no txntype at all, but the public methods
                // only pass these five.
                switch ( chargeType )
                {
                    case "s":
                        {
                            sb.Append( "&txntype=" );
                            sb.Append( this.SafeWriteString( "sale" ) );

                            break;
                        }

                    case "a":
                        {
                            sb.Append( "&txntype=" );
                            sb.Append( this.SafeWriteString( "preauth" ) );

                            break;
                        }

                    case "p":
                        {
                            sb.Append( "&txntype=" );
                            sb.Append( this.SafeWriteString( "postauth" ) );

                            sb.Append( "&refnum=" );
                            sb.Append( this.SafeWriteString( data.Transaction.PreviousTransactionReferenceNumber ) );

                            break;
                        }

                    case "v":
                        {
                            sb.Append( "&txntype=" );
                            sb.Append( this.SafeWriteString( "void" ) );

                            sb.Append( "&refnum=" );
                            sb.Append( this.SafeWriteString( data.Transaction.PreviousTransactionReferenceNumber ) );

                            break;
                        }

                    case "c":
                        {
                            sb.Append( "&txntype=" );
                            sb.Append( this.SafeWriteString( "credit" ) );

                            sb.Append( "&refnum=" );
                            sb.Append( this.SafeWriteString( data.Transaction.PreviousTransactionReferenceNumber ) );

                            break;
                        }
                }

                sb.Append( "&userid=" );
                sb.Append( this.SafeWriteString( data.Customer.CustomerId ) );

                sb.Append( "&bname=" );
                sb.Append( this.SafeWriteString( data.CardData.CardHolderName ) );

                sb.Append( "&baddr1=" );
                sb.Append( this.SafeWriteString( data.Customer.AddressLine1 ) );

                sb.Append( "&bcity=" );
                sb.Append( this.SafeWriteString( data.Customer.City ) );

                sb.Append( "&bcountry=" );
                sb.Append( this.SafeWriteString( data.Customer.Country ) );

                // The country is compared lower-cased, so "US" or "us" sends the state as bstate,
                // while any other country, such as "CA", sends it as bstate2.
                if ( data.Customer.Country.ToLower() == "us" )
                {
                    sb.Append( "&bstate=" );
                    sb.Append( this.SafeWriteString( data.Customer.State ) );
                }
                else
                {
                    sb.Append( "&bstate2=" );
                    sb.Append( this.SafeWriteString( data.Customer.State ) );
                }

                sb.Append( "&bzip=" );
                sb.Append( this.SafeWriteString( data.Customer.PostalCode ) );

                sb.Append( "&ip=" );
                sb.Append( this.SafeWriteString( data.Customer.IPAddress ) );

                // Appended as literal text without encoding, always as the last field.
                sb.Append( "&txnorg=eci" );

                #endregion

                // send the credit card process request to the linkpoint server
                string httpresponse = Utilities.SendRequestByPost( url, sb.ToString() );

                // The reply is read as HTML, and the approval code comes from the value of its
                // approval_code input tag; it is the only source of the status.
                string approvalCode = Utilities.GetInputTagValueFromtHtmlString( httpresponse, "approval_code" );

                // The failure text is read the same way and is used only in messages for the "X"
                // and default branches.
                string failReason = Utilities.GetInputTagValueFromtHtmlString( httpresponse, "failReason" );

                // Parse approval code input tag value to determing success or failure.
                LinkPointConnect.LinkPointResponse lpResponse = this.ParseApprovalCode( approvalCode );

                // These copy the parsed parts straight through. Approval and reference numbers are
                // filled only for a "Y" status, so for any other status they stay empty strings,
                // and the AVS code is filled for "Y" and "D" only.
                data.TransactionResult.ResponseCode = lpResponse.ApprovalNumber;
                data.TransactionResult.TransactionReferenceNumber = lpResponse.ReferenceNumber;
                data.TransactionResult.AVSCode = lpResponse.AVSCode;

                #region approval code processing

                // The comparison is case-sensitive on the raw first character, so a lowercase
                // letter falls through to the default branch, even though ParseApprovalCode
                // upper-cases it while parsing.
                switch ( lpResponse.Status )
                {
                    case "X":
                        // failed, either transaction failed or no valid response
                        {
                            success = false;

                            // "X" covers both an empty approval code and a reply starting with X,
                            // and the message depends on whether a fail reason came back.
                            if ( failReason.Length > 0 )
                            {
                                data.TransactionResult.Messages.Add( new TransactionMessage( "FAILED: " + failReason, data.TransactionResult.ResponseCode, TransactionMessageType.Warning ) );
                            }
                            else
                            {
                                data.TransactionResult.Messages.Add( new TransactionMessage( "No transaction response from LinkPoint. Possible invalid transaction.", data.TransactionResult.ResponseCode, TransactionMessageType.Warning ) );
                            }

                            break;
                        }

                    case "Y":
                        // passed, transaction approved
                        {
                            success = true;
                            data.TransactionResult.ResponseCodeDescription = "Tranaction success.";
                            data.TransactionResult.Messages.Add( new TransactionMessage( "Transaction success.", data.TransactionResult.ResponseCode, TransactionMessageType.Information ) );

                            break;
                        }

                    case "D":
                        // declined, transaction denied :-(
                        {
                            success = false;
                            data.TransactionResult.ResponseCodeDescription = "Tranaction declined.";
                            data.TransactionResult.Messages.Add( new TransactionMessage( "Transaction declined.", data.TransactionResult.ResponseCode, TransactionMessageType.Warning ) );

                            break;
                        }

                    case "R":
                        // declined, voice referral requested :-(
                        {
                            success = false;
                            data.TransactionResult.ResponseCodeDescription = "Tranaction declined. Voice referral requested.";
                            data.TransactionResult.Messages.Add( new TransactionMessage( "Transaction declined. Voice referral requested.", data.TransactionResult.ResponseCode, TransactionMessageType.Warning ) );

                            break;
                        }

                    // Any other leading character lands here, including the lowercase letters
                    // noted above, and the fail reason is appended even when it is empty.
                    default:
                        {
                            success = false;
                            data.TransactionResult.ResponseCodeDescription = "Unknown error: " + failReason;
                            data.TransactionResult.Messages.Add( new TransactionMessage( "Unknown error: " + failReason, data.TransactionResult.ResponseCode, TransactionMessageType.Error ) );
                            break;
                        }
                }

                #endregion

                // parse AVS code
                data.TransactionResult.AVSCodeDescription = this.ParseAvsCode( lpResponse.AVSCode );
            }
            catch ( Exception ex )
            {
                // Exceptions from null settings, request sending or parsing all end here. Two
                // messages are added, the error text under the fixed code "MBAN1001" and the stack
                // trace as information, and AVSCodeDescription is not set on this path.
                success = false;
                data.TransactionResult.Messages.Add( new TransactionMessage( "Unknown Payment Error: " + ex.Message, "MBAN1001", TransactionMessageType.Error ) );
                data.TransactionResult.Messages.Add( new TransactionMessage( "Stack Trace " + ex.StackTrace, "STACKTRACE", TransactionMessageType.Information ) );
            }

            // Runs on every path, so Suceeded always matches the returned value.
            data.TransactionResult.Suceeded = success;
            return success;
        }

        private string SafeWriteString( string input )
        {
            // URL encoding turns spaces into "+" and characters such as "&" and "=" into percent
            // escapes, so a value cannot split into extra fields of the posted string.
            return HttpUtility.UrlEncode( input );
        }

        private string ParseAvsCode( string code )
        {
            // Every branch of the switch below overwrites this, so this initial text is never
            // returned.
            string returnVal = "Uknown";

            // Matching is case-insensitive via ToUpper. Each known code is two letters: the first
            // letter describes the address check and the second the zip check, with Y, N and X
            // giving match, no match and not available.
            switch ( code.ToUpper() )
            {
                case "YY":
                    {
                        returnVal = " [AVS - Address matches, zip code matches]";
                        break;
                    }

                case "YN":
                    {
                        returnVal = " [AVS - Address matches, zip code does not match]";
                        break;
                    }

                case "YX":
                    {
                        returnVal = " [AVS - Address matches, zip code comparison not available]";
                        break;
                    }

                case "NY":
                    {
                        returnVal = " [AVS - Address does not match, zip code matches]";
                        break;
                    }

                case "XY":
                    {
                        returnVal = " [AVS - Address comparison not available, zip code matches]";
                        break;
                    }

                case "NN":
                    {
                        returnVal = " [AVS - Address comparison does not match, zip code does not match]";
                        break;
                    }

                case "NX":
                    {
                        returnVal = " [AVS - Address does not match, zip code comparison not available]";
                        break;
                    }

                case "XN":
                    {
                        returnVal = " [AVS - Address comparison not available, zip code does not mat]";
                        break;
                    }

                case "XX":
                    {
                        returnVal = " [AVS - Address comparisons not available, zip code comparison not available]";
                        break;
                    }

                // Anything else, including the empty AVS code left by "R" or "X" statuses, yields
                // the unknown-code text.
                default:
                    {
                        returnVal = " [AVS - Unknown Response Code]";
                        break;
                    }
            }

            return returnVal;
        }

        /// <summary>
        /// Parse the code returned from Linkpoint to a LinkPointResponse
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private LinkPointConnect.LinkPointResponse ParseApprovalCode( string code )
        {
            // A new response starts with all fields as empty strings, so it can be returned as-is
            // for statuses that parse nothing.
            LinkPointConnect.LinkPointResponse response = new LinkPointConnect.LinkPointResponse();
            response.Status = "X"; // fail by default

            // The status is the first character of the approval code, kept in its original case;
            // an empty code keeps the default "X".
            if ( code.Length > 0 )
            {
                response.Status = code.Substring( 0, 1 );
            }

            char[] chars = code.ToCharArray();
            int count = 0;
            string tempString = string.Empty;

            // Only "Y" and "D" are split into parts. "X", "R" and any other status return with
            // just Status set.
            switch ( response.Status.ToUpper() )
            {
                // A referral reply is returned with only its status; approval number, reference
                // number and AVS code stay empty.
                case "R":
                    {
                        break;
                    }

                case "Y":
                    {
                        // Walks the colon-separated code and counts the colons already passed:
                        // text after the first colon is collected into tempString, and text after
                        // the second into AVSCode. Later segments are ignored, and the loop stops
                        // before the last character. For example, "Y:123456REF0000001:NY:" gives
                        // tempString "123456REF0000001" and AVS "NY".
                        for ( int i = 0; i < ( chars.Length - 1 ); i++ )
                        {
                            switch ( count )
                            {
                                case 1:
                                    {
                                        if ( chars[i] != ':' )
                                        {
                                            // reference number
                                            tempString = tempString + chars[i];
                                        }
                                        break;
                                    }

                                case 2:
                                    {
                                        if ( chars[i] != ':' )
                                        {
                                            // AVS
                                            response.AVSCode = response.AVSCode + chars[i];
                                        }
                                        break;
                                    }

                            }

                            // The count rises after the current character is handled, so the colon
                            // that opens a segment is skipped by the checks above rather than
                            // stored.
                            if ( chars[i] == ':' )
                            {
                                count++;
                            }
                        }
                        
                        // The first six characters of tempString become the approval number, and
                        // characters 6 to 15 become the reference number only when at least 16 are
                        // present. In the example, "123456" and "REF0000001" result; a
                        // 10-character tempString yields only the approval number.
                        if (tempString.Length >= 6)
                            response.ApprovalNumber = tempString.Substring( 0, 6 );
                        
                        if ( tempString.Length >= 16)
                            response.ReferenceNumber = tempString.Substring( 6, 10 );
                        
                        break;
                    }

                case "D":
                    {
                        // This is the same walk as for "Y", but only AVSCode is kept; the
                        // collected tempString is not stored, so a declined reply carries no
                        // approval or reference number.
                        for ( int i = 0; i < ( chars.Length - 1 ); i++ )
                        {
                            switch ( count )
                            {
                                case 1:
                                    {
                                        if ( chars[i] != ':' )
                                        {
                                            // reference number
                                            tempString = tempString + chars[i];
                                        }
                                        break;
                                    }

                                case 2:
                                    {
                                        if ( chars[i] != ':' )
                                        {
                                            // AVS
                                            response.AVSCode = response.AVSCode + chars[i];
                                        }
                                        break;
                                    }

                               
                            }

                            if ( chars[i] == ':' )
                            {
                                count++;
                            }
                        }

                        break;
                    }
            }

            return response;
        }

        #endregion

        /// <summary>
        /// This class defines what a typical response from LinkPoint looks like
        /// </summary>
        private class LinkPointResponse
        {
            /// <summary>
            /// All four fields start as empty strings, so callers can use Length or ToUpper on a
            /// fresh response without a null check, unless a setter assigns null.
            /// </summary>
            private string _ApprovalNumber = string.Empty;
            private string _AVSCode = string.Empty;
            private string _ReferenceNumber = string.Empty;
            private string _Status = string.Empty;
            
            public string ApprovalNumber
            {
                get { return _ApprovalNumber; }
                set { _ApprovalNumber = value; }
            }
            
            public string AVSCode
            {
                get { return _AVSCode; }
                set { _AVSCode = value; }
            }
            
            public string ReferenceNumber
            {
                get { return _ReferenceNumber; }
                set { _ReferenceNumber = value; }
            }
            
            public string Status
            {
                get { return _Status; }
                set { _Status = value; }
            }
        }
    }
}
