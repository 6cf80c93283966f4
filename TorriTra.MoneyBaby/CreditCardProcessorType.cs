namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// The gateways a CreditCardProcessor can use
    /// </summary>
    public enum CreditCardProcessorType
    {
        AuthorizeNet = 0,
        LinkPointConnect = 1
    }
}
