/*
 * Checks that CreditCardProcessor routes each CreditCardProcessorType to its gateway and posts
 * amounts with a point whatever the culture. It also checks that an unreachable server is reported
 * through the result instead of an exception. The last test confirms the sample program prints the
 * expected text when pointed at a TestServer through MONEYBABY_URL_TEST.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using TorriTra.MoneyBaby;
using Xunit;

// The sample's test sets an environment variable and the console's output.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace TorriTra.MoneyBaby.Tests
{
    public class CreditCardProcessorTests
    {
        [Theory]
        [InlineData( CreditCardProcessorType.AuthorizeNet, AuthorizeNetTests.Path, "x_type", "AUTH_CAPTURE" )]
        [InlineData( CreditCardProcessorType.LinkPointConnect, "/lpcentral/servlet/lppay", "txntype", "sale" )]
        public void ChargeGoesThroughTheGatewayOfItsType( CreditCardProcessorType processorType, string path, string typeField, string type )
        {
            // One body serves both gateways. The appended input tag falls into the last '|' field,
            // which Reply leaves unset and AuthorizeNetTests never checks, and it carries the
            // approval_code the LinkPoint tests use.
            string reply = AuthorizeNetTests.Reply( "1", "1", "approved", "AB12CD", "Y", "2000000001", "M" )
                + "<input name=\"approval_code\" value=\"Y:123456ABCDE12345:YY:\">";

            using ( TestServer server = new TestServer( path, reply ) )
            {
                Assert.True( new CreditCardProcessor( processorType ).Charge( TestServer.NewPayment( server.Url ) ) );

                // The transaction type field differs by gateway, so seeing the expected value
                // proves which gateway handled the call.
                Assert.Equal( type, server.Form[typeField] );
            }
        }

        [Theory]
        [InlineData( CreditCardProcessorType.AuthorizeNet, AuthorizeNetTests.Path, "x_amount" )]
        [InlineData( CreditCardProcessorType.LinkPointConnect, "/lpcentral/servlet/lppay", "chargetotal" )]
        public void AmountIsSentWithAPointUnderACommaCulture( CreditCardProcessorType processorType, string path, string amountField )
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes 12.34 as "12,34", so a gateway that formatted Amount with the current
            // culture would fail here.
            CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
            try
            {
                // The reply is empty and Charge's result is ignored; only the posted amount
                // matters.
                using ( TestServer server = new TestServer( path, string.Empty ) )
                {
                    new CreditCardProcessor( processorType ).Charge( TestServer.NewPayment( server.Url ) );

                    Assert.Equal( "12.34", server.Form[amountField] );
                }
            }
            finally
            {
                // Restored in finally so a failed assertion cannot leave later tests running under
                // de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData( CreditCardProcessorType.AuthorizeNet )]
        [InlineData( CreditCardProcessorType.LinkPointConnect )]
        public void UnreachableServerIsReportedNotThrown( CreditCardProcessorType processorType )
        {
            PaymentData data = TestServer.NewPayment( TestServer.UnreachableUrl() );

            Assert.False( new CreditCardProcessor( processorType ).Charge( data ) );

            Assert.False( data.TransactionResult.Suceeded );
            // Uses Messages[0] rather than Single(), so only the first message's text and type are
            // checked.
            Assert.StartsWith( "Unknown Payment Error: ", data.TransactionResult.Messages[0].Description );
            Assert.Equal( TransactionMessageType.Error, data.TransactionResult.Messages[0].MessageType );
        }

        [Theory]
        [InlineData( "1", "Success!" )]
        [InlineData( "3", "Failed!\nThe credit card number is invalid.\nERROR:\nTransaction error: The credit card number is invalid.\n" )]
        public void SampleChargesThroughTheUrlInItsEnvironment( string responseCode, string expected )
        {
            using ( TestServer server = new TestServer( AuthorizeNetTests.Path, AuthorizeNetTests.Reply( responseCode, "6", "The credit card number is invalid.", "", "Y", "7", "M" ) ) )
            {
                StringWriter output = new StringWriter();
                TextWriter console = Console.Out;
                // The sample is expected to take its test URL from this variable. The variable and
                // Console.Out are both reset in finally because the tests here run one at a time
                // but share the process.
                Environment.SetEnvironmentVariable( "MONEYBABY_URL_TEST", server.Url );
                Console.SetOut( output );
                try
                {
                    // Runs the sample's Main with no arguments through reflection, so the assembly
                    // must be loadable by that name from the test's location.
                    Assembly.Load( "MoneyBabySample" ).EntryPoint.Invoke( null, new object[] { new string[0] } );
                }
                finally
                {
                    Console.SetOut( console );
                    Environment.SetEnvironmentVariable( "MONEYBABY_URL_TEST", null );
                }

                // Normalizes line endings so the expected text can use "\n" on any platform.
                string printed = output.ToString().Replace( "\r\n", "\n" );
                Assert.Contains( "// MoneyBaby Project", printed );
                Assert.Contains( "Authorize.Net Sample Running\n" + expected, printed );
                Assert.Contains( "**********************************\nY\n [AVS - Address matches, 5 digit zip code matches]\nM\n [CVV - Match]\n\nThe credit card number is invalid.\n7\n", printed );
                Assert.Equal( "MyLoginId", server.Form["x_login"] );
                Assert.Equal( "41111111111111", server.Form["x_card_num"] );
            }
        }
    }
}
