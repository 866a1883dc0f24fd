/*
 * Maps each InfoType to the drawable resource id used as its icon, and several types share one
 * drawable. Any value without a case throws InvalidEnumArgumentException, so a new InfoType needs
 * an entry here before it reaches this method.
 */
using System.ComponentModel;
using Lanmerio.Common.InfoPages;

namespace Lanmerio.Android.InfoPages
{
    public static class InfoPagesConverter
    {
        /// <summary>
        /// The default arm also catches integers cast to InfoType that match no named member, so no
        /// fallback icon is ever returned.
        /// </summary>
        public static int FromInfoTypeToDrawableResource(InfoType infoType) => infoType switch
        {
            InfoType.About => Resource.Drawable.ic_info_type_about,
            InfoType.Contacts => Resource.Drawable.ic_info_type_contacts,
            InfoType.AppReview => Resource.Drawable.ic_info_type_app_review,
            InfoType.OpenSourceLicences => Resource.Drawable.ic_info_type_app_review,
            InfoType.AppTutorial => Resource.Drawable.ic_info_type_app_tutorial,
            InfoType.DeliveryPayment => Resource.Drawable.ic_info_type_delivery_payment,
            InfoType.NatureOfProducts => Resource.Drawable.ic_info_type_nature_of_products,
            InfoType.ContactDetails => Resource.Drawable.ic_info_type_nature_of_products,
            InfoType.BankRequisites => Resource.Drawable.ic_info_type_web,
            InfoType.NotFoundProducts => Resource.Drawable.ic_info_type_nature_of_products,
            InfoType.RefundAndReturn => Resource.Drawable.ic_info_type_refund_and_returns,
            _ => throw new InvalidEnumArgumentException()
        };
    }
}
