using TorriTra.MoneyBaby;

namespace TorriTra.MoneyBaby
{
	/// <summary>
	/// Master list of the credit card types that are supported by the
	/// system.
	/// </summary>
	public enum PaymentCardType 
	{
		/// <summary>
		/// The numeric values may be stored, so members must not be renumbered. Any new member also
		/// needs a mapping in the gateways.
		/// </summary>
		Unknown = 0,
		Amex = 1,
		Discover =2,
		DinersClub = 3,
		JCB = 4,
		Maestro = 5,
		MasterCard = 6,
		Solo = 7,
		Switch = 8,
		Visa = 9,
        Other = 10
	}

}
