/*
 * Checks the LinkPointConnect gateway against a TestServer that answers with an HTML form built by
 * Page. The approval_code and failReason input values stand for the gateway's reply. Each test
 * asserts the posted form fields and how data.TransactionResult was filled in, covering approvals,
 * several non-approval replies and live mode.
 */
using System.Linq;
using TorriTra.MoneyBaby;
using TorriTra.MoneyBaby.Gateways;
using Xunit;

namespace TorriTra.MoneyBaby.Tests
{
    public class LinkPointConnectTests
    {
        private const string Path = "/lpcentral/servlet/lppay";

        private static string Page( string approvalCode, string failReason )
        {
            // The two inputs use double quotes, then single quotes with a self-closing tag, both
            // forms that Utilities.GetAttributeValue accepts.
            return "<html><body><form><input type=\"hidden\" name=\"approval_code\" value=\"" + approvalCode + "\">"
                + "<input type='hidden' name='failReason' value='" + failReason + "'/></form></body></html>";
        }

        private static bool Run( string operation, PaymentData data )
        {
            // Invoked by name so one theory drives all five operations on a fresh gateway.
            return (bool)typeof( LinkPointConnect ).GetMethod( operation ).Invoke( new LinkPointConnect(), new object[] { data } );
        }

        [Theory]
        [InlineData( "Authorize", "preauth", null )]
        [InlineData( "Capture", "postauth", "REF0000001" )]
        [InlineData( "Charge", "sale", null )]
        [InlineData( "Refund", "credit", "REF0000001" )]
        [InlineData( "Void", "void", "REF0000001" )]
        public void EachOperationPostsItsTypeAndReadsTheApproval( string operation, string txntype, string refnum )
        {
            // In the approval "Y:123456ABCDE12345:YN:", the asserts below expect three things. The
            // middle part's first six characters become ResponseCode, its remaining ten become
            // TransactionReferenceNumber, and the third part becomes AVSCode.
            using ( TestServer server = new TestServer( Path, Page( "Y:123456ABCDE12345:YN:", "" ) ) )
            {
                PaymentData data = TestServer.NewPayment( server.Url );

                Assert.True( Run( operation, data ) );

                Assert.Equal( txntype, server.Form["txntype"] );
                // A null here for Authorize and Charge means refnum is not posted; the other
                // operations send PreviousTransactionReferenceNumber.
                Assert.Equal( refnum, server.Form["refnum"] );
                Assert.Equal( "store1", server.Form["storename"] );
                Assert.Equal( "12.34", server.Form["chargetotal"] );
                Assert.Equal( "1 Main St & Co", server.Form["baddr1"] );
                Assert.Equal( "V", server.Form["cctype"] );
                // Month 3 is expected zero-padded to two digits, while year 2030 is sent as four
                // digits.
                Assert.Equal( "03", server.Form["expmonth"] );
                Assert.Equal( "2030", server.Form["expyear"] );
                Assert.Equal( "123", server.Form["cvm"] );
                // NewPayment sets Country "US". Compare the live-mode test, where Country "ca"
                // moves the state to bstate2.
                Assert.Equal( "NY", server.Form["bstate"] );
                Assert.True( data.TransactionResult.Suceeded );
                Assert.Equal( "123456", data.TransactionResult.ResponseCode );
                Assert.Equal( "ABCDE12345", data.TransactionResult.TransactionReferenceNumber );
                Assert.Equal( "YN", data.TransactionResult.AVSCode );
                Assert.Equal( " [AVS - Address matches, zip code does not match]", data.TransactionResult.AVSCodeDescription );
                Assert.Equal( TransactionMessageType.Information, data.TransactionResult.Messages.Single().MessageType );
            }
        }

        /// <summary>
        /// The rows cover a decline with AVS codes, a bare "R", an empty code with a fail reason,
        /// an empty reply and an unrecognized code. Only the first row carries a third part, so
        /// only it gets an AVSCode.
        /// </summary>
        [Theory]
        [InlineData( "D:000000ABCDE12345:NN:", "", "Transaction declined.", "NN", " [AVS - Address comparison does not match, zip code does not match]" )]
        [InlineData( "R", "", "Transaction declined. Voice referral requested.", "", " [AVS - Unknown Response Code]" )]
        [InlineData( "", "Card expired", "FAILED: Card expired", "", " [AVS - Unknown Response Code]" )]
        [InlineData( "", "", "No transaction response from LinkPoint. Possible invalid transaction.", "", " [AVS - Unknown Response Code]" )]
        [InlineData( "Q:1", "odd", "Unknown error: odd", "", " [AVS - Unknown Response Code]" )]
        public void RepliesOtherThanApprovalFail( string approvalCode, string failReason, string message, string avsCode, string avsText )
        {
            using ( TestServer server = new TestServer( Path, Page( approvalCode, failReason ) ) )
            {
                PaymentData data = TestServer.NewPayment( server.Url );

                Assert.False( new LinkPointConnect().Charge( data ) );

                Assert.False( data.TransactionResult.Suceeded );
                Assert.Equal( message, data.TransactionResult.Messages.Single().Description );
                Assert.Equal( avsCode, data.TransactionResult.AVSCode );
                Assert.Equal( avsText, data.TransactionResult.AVSCodeDescription );
            }
        }

        [Fact]
        public void LiveModePostsToUrlLiveAndSendsForeignStateAndNoEmptySecurityCode()
        {
            using ( TestServer server = new TestServer( Path, Page( "Y:123456ABCDE12345:YY:", "" ) ) )
            {
                // Nothing listens at the test URL, so success shows live mode posted to UrlLive.
                PaymentData data = TestServer.NewPayment( TestServer.UnreachableUrl() );
                data.GatewaySettings.TestMode = false;
                data.GatewaySettings.UrlLive = server.Url;
                // Lower-case "ca" is expected to count as foreign: the state goes out as bstate2
                // and bstate is absent.
                data.Customer.Country = "ca";
                data.Customer.State = "ON";
                data.CardData.SecurityCode = string.Empty;

                Assert.True( new LinkPointConnect().Charge( data ) );

                Assert.Equal( "ON", server.Form["bstate2"] );
                Assert.Null( server.Form["bstate"] );
                Assert.Null( server.Form["cvm"] );
            }
        }
    }
}
