// Stand-in of Unity IAP for running the game outside Unity: the game only passes Product through its
// receipt-verifying calls (src/Application/NetworkCommand.cs), so nothing is ever bought here.
namespace UnityEngine.Purchasing
{
	public class Product
	{
	}
}
