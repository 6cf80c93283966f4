/*
 * Checks the AuthorizeNet gateway against a local TestServer. Each test builds a canned AIM reply
 * with Reply and posts a payment from TestServer.NewPayment. It then asserts both the form fields
 * the gateway sent and how it filled in data.TransactionResult from the reply. Reply and Path are
 * public so CreditCardProcessorTests can reuse the same reply shape and URL.
 */
using System.Linq;
using TorriTra.MoneyBaby;
using TorriTra.MoneyBaby.Gateways;
using Xunit;

namespace TorriTra.MoneyBaby.Tests
{
    public class AuthorizeNetTests
    {
        /// <summary>
        /// Appended to the server's URL. TestServer answers any path on its port, so this only
        /// shapes the URL the gateway is given.
        /// </summary>
        public const string Path = "/gateway/transact.dll";

        /// <summary>
        /// An AIM reply of 40 '|'-delimited fields with the ones the gateway reads in their places.
        /// </summary>
        public static string Reply( string responseCode, string reasonCode, string reasonText, string authCode, string avs, string transId, string cvv )
        {
            // Fields left unset stay null, which string.Join writes as empty, so the result has 40
            // fields and 39 separators. Indexes are zero-based, so index 38 holds the CVV result.
            string[] fields = new string[40];
            fields[0] = responseCode;
            fields[2] = reasonCode;
            fields[3] = reasonText;
            fields[4] = authCode;
            fields[5] = avs;
            fields[6] = transId;
            fields[38] = cvv;
            return string.Join( "|", fields );
        }

        private static bool Run( string operation, PaymentData data )
        {
            // Looks the operation up by name so one theory covers all five public methods. An
            // exception inside the gateway arrives wrapped in TargetInvocationException.
            return (bool)typeof( AuthorizeNet ).GetMethod( operation ).Invoke( new AuthorizeNet(), new object[] { data } );
        }

        [Theory]
        [InlineData( "Authorize", "AUTH_ONLY", null )]
        [InlineData( "Capture", "PRIOR_AUTH_CAPTURE", "REF0000001" )]
        [InlineData( "Charge", "AUTH_CAPTURE", null )]
        [InlineData( "Refund", "CREDIT", "REF0000001" )]
        [InlineData( "Void", "VOID", "REF0000001" )]
        public void EachOperationPostsItsTypeAndReadsTheApproval( string operation, string type, string transId )
        {
            // The same approval reply serves every operation, so the per-row differences checked
            // below come only from the posted form.
            using ( TestServer server = new TestServer( Path, Reply( "1", "1", "This transaction has been approved.", "AB12CD", "Y", "2000000001", "M" ) ) )
            {
                PaymentData data = TestServer.NewPayment( server.Url );

                Assert.True( Run( operation, data ) );

                Assert.Equal( type, server.Form["x_type"] );
                // A missing form key reads as null, so the null rows check that Authorize and
                // Charge send no x_trans_id. The other operations are expected to send
                // PreviousTransactionReferenceNumber.
                Assert.Equal( transId, server.Form["x_trans_id"] );
                Assert.Equal( "store1", server.Form["x_login"] );
                Assert.Equal( "key1", server.Form["x_tran_key"] );
                Assert.Equal( "TRUE", server.Form["x_test_request"] );
                Assert.Equal( "FALSE", server.Form["x_email_customer"] );
                Assert.Equal( "|", server.Form["x_delim_char"] );
                Assert.Equal( "4111111111111111", server.Form["x_card_num"] );
                // Month 3 and year 2030 from NewPayment are expected as a two-digit month followed
                // by a four-digit year.
                Assert.Equal( "032030", server.Form["x_exp_date"] );
                Assert.Equal( "123", server.Form["x_card_code"] );
                Assert.Equal( "12.34", server.Form["x_amount"] );
                // The server's form parsing splits on a raw '&', so this value arriving whole
                // shows the gateway URL-encoded the address.
                Assert.Equal( "1 Main St & Co", server.Form["x_address"] );
                Assert.Equal( "ann@buyer.example", server.Form["x_email"] );
                Assert.True( data.TransactionResult.Suceeded );
                // ResponseCode is expected to hold the authorization code from field 4, not the
                // response code from field 0.
                Assert.Equal( "AB12CD", data.TransactionResult.ResponseCode );
                Assert.Equal( "This transaction has been approved.", data.TransactionResult.ResponseCodeDescription );
                Assert.Equal( "2000000001", data.TransactionResult.TransactionReferenceNumber );
                Assert.Equal( " [AVS - Address matches, 5 digit zip code matches]", data.TransactionResult.AVSCodeDescription );
                Assert.Equal( " [CVV - Match]", data.TransactionResult.CVVCodeDescription );
                Assert.Equal( TransactionMessageType.Information, data.TransactionResult.Messages.Single().MessageType );
            }
        }

        [Theory]
        [InlineData( "2", "N", "N", TransactionMessageType.Warning, "Transaction not approved: declined", " [AVS - Address does not match, zip code does not match]", " [CVV - No match]" )]
        [InlineData( "3", "Q", "", TransactionMessageType.Error, "Transaction error: declined", " [AVS - Unknown Response Code]", " [CVV - Unknown Response Code]" )]
        public void LiveDeclinesAndErrorsFail( string responseCode, string avs, string cvv, TransactionMessageType type, string message, string avsText, string cvvText )
        {
            using ( TestServer server = new TestServer( Path, Reply( responseCode, "2", "declined", "", avs, "0", cvv ) ) )
            {
                // The test URL points where nothing listens, so the charge can only reach the
                // server if live mode switches to UrlLive.
                PaymentData data = TestServer.NewPayment( TestServer.UnreachableUrl() );
                data.GatewaySettings.TestMode = false;
                data.GatewaySettings.UrlLive = server.Url;
                data.CardData.SecurityCode = string.Empty;

                Assert.False( new AuthorizeNet().Charge( data ) );

                Assert.Equal( "FALSE", server.Form["x_test_request"] );
                // An empty SecurityCode is expected to leave x_card_code out of the form entirely
                // rather than send it empty.
                Assert.Null( server.Form["x_card_code"] );
                Assert.False( data.TransactionResult.Suceeded );
                Assert.Equal( "declined", data.TransactionResult.ResponseCodeDescription );
                Assert.Equal( type, data.TransactionResult.Messages.Single().MessageType );
                Assert.Equal( message, data.TransactionResult.Messages.Single().Description );
                Assert.Equal( avsText, data.TransactionResult.AVSCodeDescription );
                Assert.Equal( cvvText, data.TransactionResult.CVVCodeDescription );
            }
        }
    }
}
