/*
 * Runs a throwaway HTTP endpoint for the gateway tests. The constructor picks a free loopback
 * port, starts an HttpListener on its root and launches Serve in the background. Serve stores each
 * request's body in Form and answers with Reply until Dispose closes the listener. Tests read Form
 * after the gateway call returns, and NewPayment supplies the payment those calls post.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using TorriTra.MoneyBaby;

namespace TorriTra.MoneyBaby.Tests
{
    /// <summary>
    /// An HTTP listener on 127.0.0.1 that records the last posted form and answers every request
    /// with Reply.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();

        public TestServer( string path, string reply )
        {
            int port = FreePort();
            // Url carries the gateway path but the prefix is the port's root, so a request to any
            // path on this port is answered.
            Url = "http://127.0.0.1:" + port + path;
            Reply = reply;
            _Listener.Prefixes.Add( "http://127.0.0.1:" + port + "/" );
            _Listener.Start();
            Task.Run( Serve );
        }

        public string Url { get; }

        public string Reply { get; }

        /// <summary>
        /// Serve replaces this on each request, so it holds only the last post. Before any request
        /// it is empty and every key reads null.
        /// </summary>
        public NameValueCollection Form { get; private set; } = new NameValueCollection();

        /// <summary>
        /// A URL on 127.0.0.1 that nothing listens on.
        /// </summary>
        public static string UnreachableUrl()
        {
            // The probe has already released the port, so nothing listens there.
            return "http://127.0.0.1:" + FreePort() + "/";
        }

        /// <summary>
        /// A payment with every field the gateways send filled in, pointed at url in test mode.
        /// </summary>
        public static PaymentData NewPayment( string url )
        {
            PaymentData data = new PaymentData();
            data.GatewaySettings.Username = "store1";
            data.GatewaySettings.Password = "key1";
            data.GatewaySettings.TestMode = true;
            data.GatewaySettings.UrlTest = url;
            data.CardData.CardHolderName = "Ann Buyer";
            data.CardData.CardNumber = "4111111111111111";
            data.CardData.CardType = PaymentCardType.Visa;
            data.CardData.ExpirationMonth = 3;
            data.CardData.ExpirationYear = 2030;
            data.CardData.SecurityCode = "123";
            data.Customer.CustomerId = "cust7";
            data.Customer.EmailAddress = "ann@buyer.example";
            data.Customer.FirstName = "Ann";
            data.Customer.LastName = "Buyer";
            data.Customer.AddressLine1 = "1 Main St & Co";
            data.Customer.City = "Town";
            data.Customer.State = "NY";
            data.Customer.PostalCode = "10001";
            data.Customer.Country = "US";
            data.Customer.IPAddress = "10.0.0.9";
            // Every test expects this amount to be posted as "12.34".
            data.Transaction.Amount = 12.34M;
            data.Transaction.MerchantDescription = "Widgets";
            data.Transaction.MerchantInvoiceNumber = "INV1";
            data.Transaction.PreviousTransactionReferenceNumber = "REF0000001";
            return data;
        }

        public void Dispose()
        {
            _Listener.Close();
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port. The probe is stopped at once so HttpListener
            // can bind that port.
            TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
            probe.Start();
            int port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve()
        {
            while ( _Listener.IsListening )
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener in Dispose makes this wait throw, which ends the loop.
                    context = await _Listener.GetContextAsync();
                }
                catch ( Exception )
                {
                    return;
                }

                using ( StreamReader reader = new StreamReader( context.Request.InputStream ) )
                {
                    // Form is set before the reply is written, so by the time the gateway's
                    // request returns, the test can read it.
                    Form = HttpUtility.ParseQueryString( reader.ReadToEnd() );
                }

                byte[] reply = Encoding.UTF8.GetBytes( Reply );
                context.Response.OutputStream.Write( reply, 0, reply.Length );
                context.Response.Close();
            }
        }
    }
}
