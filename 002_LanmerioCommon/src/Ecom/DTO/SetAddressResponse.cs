namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Answer of PUT /lk/address; callers only need it to succeed.
    /// </summary>
    public class SetAddressResponse
    {
    }
}
