namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Short form of the cart sent back with cart changes; the app reads none of its fields.
    /// </summary>
    public class MinCart
    {
    }
}
