/*
 * Runs a console demonstration that prints a banner and then submits one credit card charge
 * through the library's Authorize.Net processor. The sample fills the gateway, card, customer and
 * transaction sections of a PaymentData object and passes it to Charge. It then reads the outcome
 * back from that same object's TransactionResult. On failure it lists each returned message under
 * a label for its type. After either outcome it prints the address check, security code check,
 * response and reference fields.
 */
using System;
using System.Linq;

namespace MoneyBabySample
{
    class Program
    {
        /// <summary>
        /// The command-line arguments are not read; the banner is printed and then the single
        /// sample runs.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("");
            Console.WriteLine("//**************************************************************");
            Console.WriteLine("//");
            Console.WriteLine("// MoneyBaby Project - Open source payment processors for .NET");
            Console.WriteLine("//");
            Console.WriteLine("// Copyright 2007-2008 Jane Doe and Sample Vendor Co");
            Console.WriteLine("// www.vendor.example/MoneyBaby");
            Console.WriteLine("//**************************************************************");
            Console.WriteLine("");

            // The program ends when the sample returns, and the exit code does not reflect whether
            // the charge succeeded.
            AuthorizeNetSample();
        }

        /// <summary>
        /// All request data is assigned before the one Charge call, because the processor is handed
        /// only the PaymentData object and reads every setting from it.
        /// </summary>
        static void AuthorizeNetSample()
        {
            Console.WriteLine("Authorize.Net Sample Running");

            // Create the processor instance...
            TorriTra.MoneyBaby.CreditCardProcessor processor = new TorriTra.MoneyBaby.CreditCardProcessor(TorriTra.MoneyBaby.CreditCardProcessorType.AuthorizeNet);

            // Create the data to use during the payment.
            // Normally this would be gathered from the order, web site form, database, etc...
            TorriTra.MoneyBaby.PaymentData payment = new TorriTra.MoneyBaby.PaymentData();
            
            //////////////////////////////////////////////////////////////////////////////////
            // Access Data
            
            // Set the EmailCustomer boolean to false.  This will prevent Authorize.Net from
            // sending any email receipts.  Useful for testing.
            payment.GatewaySettings.EmailCustomer = false;

            // Enter your valid Authorize.Net login id and transaction key settings here...
            payment.GatewaySettings.Username = "MyLoginId";
            payment.GatewaySettings.Password = "MyTransactionKeyGoesHere";

            // This will let Authorize.Net know that this is a sample and will not 
            // perform the transaction against a production credit card account.
            payment.GatewaySettings.TestMode = true;            
            // Points the test URL elsewhere, such as a stand-in on this machine; empty keeps the gateway's default.
            payment.GatewaySettings.UrlTest = Environment.GetEnvironmentVariable("MONEYBABY_URL_TEST") ?? string.Empty;
            
            //////////////////////////////////////////////////////////////////////////////////
            // Credit Card Data

            payment.CardData.CardHolderName = "John Q. Public";
            // The card number and security code are stored as strings, while the expiration month
            // and year are integers.
            payment.CardData.CardNumber = "41111111111111";
            payment.CardData.ExpirationMonth = 1;
            payment.CardData.ExpirationYear = 2009;
            payment.CardData.SecurityCode = "1234";

            //////////////////////////////////////////////////////////////////////////////////
            // Customer Information
            
            payment.Customer.EmailAddress = "test@customer.example";
            payment.Customer.FirstName = "John";
            payment.Customer.LastName = "Public";
            payment.Customer.AddressLine1 = "123 Fake Street";
            payment.Customer.City = "MyCity";
            payment.Customer.State = "ZZ";
            payment.Customer.PostalCode = "12345";
            payment.Customer.Country = "US";
            // CustomerId is given the same string as the email address, so editing one here leaves
            // the other unchanged.
            payment.Customer.CustomerId = "test@customer.example";
            payment.Customer.IPAddress = "127.0.0.1";            

            //////////////////////////////////////////////////////////////////////////////////
            // Transaction Data
            
            payment.Transaction.Amount = 1.23M;
            payment.Transaction.MerchantDescription = "Order From MoneyBaby";
            payment.Transaction.MerchantInvoiceNumber = "ABC123";
                        
            //////////////////////////////////////////////////////////////////////////////////
            // Make the charge ...  here we go now!

            if (processor.Charge(payment))
            {
                Console.WriteLine("Success!");
            }
            else
            {
                Console.WriteLine("Failed!");
                // The overall response description prints first, ahead of the individual messages
                // that explain it.
                Console.WriteLine(payment.TransactionResult.ResponseCodeDescription);

                foreach (TorriTra.MoneyBaby.TransactionMessage message in payment.TransactionResult.Messages)
                {
                    // The switch only chooses a label, and any type without its own case falls to
                    // "Other:", so every message still gets its description printed.
                    switch (message.MessageType)
                    {
                        case TorriTra.MoneyBaby.TransactionMessageType.Error:
                            Console.WriteLine("ERROR:");
                            break;
                            
                        case TorriTra.MoneyBaby.TransactionMessageType.Information:
                            Console.WriteLine("INFO:");
                            break;
                            
                        case TorriTra.MoneyBaby.TransactionMessageType.Warning:
                            Console.WriteLine("WARNING:");
                            break;

                        default:
                            Console.WriteLine("Other:");
                            break;
                    }
                    
                    Console.WriteLine(message.Description);
                }
            }
            // This block runs after both branches, so the address, security code, response and
            // reference values appear on success as well as on failure.
            Console.WriteLine("**********************************");
            Console.WriteLine(payment.TransactionResult.AVSCode);
            Console.WriteLine(payment.TransactionResult.AVSCodeDescription);
            Console.WriteLine(payment.TransactionResult.CVVCode);
            Console.WriteLine(payment.TransactionResult.CVVCodeDescription);
            Console.WriteLine(payment.TransactionResult.ResponseCode);
            Console.WriteLine(payment.TransactionResult.ResponseCodeDescription);
            Console.WriteLine(payment.TransactionResult.TransactionReferenceNumber);            
            Console.WriteLine("");
            // Every step of the sample runs in sequence, with no exception handling around the
            // Charge call.
            Console.WriteLine("Finished Authorize.Net Sample");

        }
    }
}
