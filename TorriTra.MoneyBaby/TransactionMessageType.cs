namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// The kinds of transaction message
    /// </summary>
    public enum TransactionMessageType
    {
        Error = 0,
        Warning = 1,
        Information = 2
    }
}
