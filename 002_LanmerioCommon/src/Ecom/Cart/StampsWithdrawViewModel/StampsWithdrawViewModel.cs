namespace Lanmerio.Common.Ecom.Cart;

/// <summary>
/// The stamps withdrawal sheet of the cart: the question screen and its product rows.
/// </summary>
public static partial class StampsWithdrawViewModel
{
}
