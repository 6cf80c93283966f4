using System;

namespace TorriTra.MoneyBaby.Gateways
{
    /// <summary>
    /// Base class of the credit card gateways.
    /// </summary>
    /// <remarks>
    /// Each operation fills data.TransactionResult and returns whether it succeeded.
    /// </remarks>
    public abstract class BaseCreditCardGateway
    {
        /// <summary>
        /// Gets the unique id of the gateway
        /// </summary>
        public abstract Guid GatewayId { get; }

        /// <summary>
        /// Gets the human name of the gateway
        /// </summary>
        public abstract string GatewayName { get; }

        /// <summary>
        /// Gets a value indicating whether the gateway supports authorizations
        /// </summary>
        public abstract bool SupportsAuthorize { get; }

        /// <summary>
        /// Gets a value indicating whether the gateway supports captures
        /// </summary>
        public abstract bool SupportsCapture { get; }

        /// <summary>
        /// Gets a value indicating whether the gateway supports Charge (Authorize and capture)
        /// </summary>
        public abstract bool SupportsCharge { get; }

        /// <summary>
        /// Gets a value indicating whether the gateway supports refunds
        /// </summary>
        public abstract bool SupportsRefund { get; }

        /// <summary>
        /// Gets a value indicating whether the gateway supports voids
        /// </summary>
        public abstract bool SupportsVoid { get; }

        /// <summary>
        /// Authorizes an amount on the card without charging it
        /// </summary>
        public abstract bool Authorize( PaymentData data );

        /// <summary>
        /// Captures an earlier authorization
        /// </summary>
        public abstract bool Capture( PaymentData data );

        /// <summary>
        /// Authorizes and captures in one step
        /// </summary>
        public abstract bool Charge( PaymentData data );

        /// <summary>
        /// Refunds an earlier charge
        /// </summary>
        public abstract bool Refund( PaymentData data );

        /// <summary>
        /// Voids an earlier transaction
        /// </summary>
        public abstract bool Void( PaymentData data );
    }
}
