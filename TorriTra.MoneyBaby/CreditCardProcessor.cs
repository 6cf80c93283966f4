using System;
using TorriTra.MoneyBaby.Gateways;

namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// Processes credit card payments through the gateway of the chosen type
    /// </summary>
    public class CreditCardProcessor
    {
        private BaseCreditCardGateway _Gateway = null;

        /// <summary>
        /// Creates a processor with the gateway of the given type
        /// </summary>
        /// <param name="processorType"></param>
        public CreditCardProcessor( CreditCardProcessorType processorType )
        {
            switch ( processorType )
            {
                case CreditCardProcessorType.AuthorizeNet:
                    {
                        _Gateway = new AuthorizeNet();
                        break;
                    }

                case CreditCardProcessorType.LinkPointConnect:
                    {
                        _Gateway = new LinkPointConnect();
                        break;
                    }
            }
        }

        /// <summary>
        /// Authorizes and captures the payment in one step
        /// </summary>
        /// <param name="data"></param>
        /// <returns>true when the gateway approved the charge</returns>
        public bool Charge( PaymentData data )
        {
            return _Gateway.Charge( data );
        }
    }
}
