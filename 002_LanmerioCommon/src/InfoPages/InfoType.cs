namespace Lanmerio.Common.InfoPages
{
    /// <summary>
    /// The information pages of the app; InfoPagesConverter maps them to the slugs of the content
    /// service.
    /// </summary>
    public enum InfoType
    {
        About,
        Exchange,
        Refund,
        Vacancy,
        Delivery,
        Payment,
        Tutorial,
        FAQ,
        PrivacyPolicy,
        PersonalDataProcessingPolicy,
        LanmerioPayAgreement,
        UserGuide,
        LoyaltyPolicy,
        StampsPolicy,
        EmployeesLoyaltyPolicy,
        EmployeesLoyaltyPrivileges,
        FundLanmerio,
        Offerta,
        LanmerioPayMemo,
        GiftCardRules,
        GiftCardFAQ,
        PromocodeInfoPage,
        Contacts,
        ContactDetails,
        BankRequisites,
        DeliveryPayment,
        RefundAndReturn,
        NatureOfProducts,
        NotFoundProducts,
        AppTutorial,
        AppReview,
        OpenSourceLicences
    }
}
