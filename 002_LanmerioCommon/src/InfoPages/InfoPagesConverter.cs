/*
 * Maps between InfoType values, the slug strings used to select info pages, and the Russian
 * display titles. It also gives category titles for page positions. The two directions differ:
 * turning an InfoType into a slug or a title throws for unmapped values, while turning a slug into
 * an InfoType falls back to About.
 */
using System.ComponentModel;

namespace Lanmerio.Common.InfoPages
{
    public static class InfoPagesConverter
    {
        
        /// <summary>
        /// The mapping is an extension method. Note that Exchange maps to "info", not to an
        /// exchange-named slug. Any InfoType not listed here throws InvalidEnumArgumentException.
        /// </summary>
        public static string InfoTypeToSlug(this InfoType infoType)
        {
            return infoType switch
            {
                InfoType.About => "about",
                InfoType.Exchange => "info",
                InfoType.Refund => "refund",
                InfoType.Vacancy => "lanmerio_job",
                InfoType.Delivery => "delivery",
                InfoType.Payment => "payment",
                InfoType.Tutorial => "tutorial",
                InfoType.FAQ => "faq",
                InfoType.PrivacyPolicy => "privacy_policy",
                InfoType.PersonalDataProcessingPolicy => "personal_data_policy",
                InfoType.LanmerioPayAgreement => "lanmerio_pay_agreement",
                InfoType.UserGuide => "user_guide",
                InfoType.LoyaltyPolicy => "loyalty_rules",
                InfoType.StampsPolicy => "kollection_pravila",
                InfoType.EmployeesLoyaltyPolicy => "loyalty_rules_employees",
                InfoType.EmployeesLoyaltyPrivileges => "loyalty_privileges_employees",
                InfoType.FundLanmerio => "fund_lanmerio",
                InfoType.Offerta => "offerta",
                InfoType.LanmerioPayMemo => "lanmerio_pay_memo",
                InfoType.GiftCardRules => "gift_card_rules",
                InfoType.GiftCardFAQ => "giftcardfaq",
                InfoType.PromocodeInfoPage => "promocode_rules",
                _ => throw new InvalidEnumArgumentException()
            };
        }

        /// <summary>
        /// Not the full inverse of InfoTypeToSlug: slugs such as "lanmerio_job", "offerta" and the
        /// gift-card and employee slugs are missing from it. Those slugs, null and any unknown slug
        /// all map to About instead of throwing.
        /// </summary>
        public static InfoType SlugToInfoType(string slug)
        {
            // Matching is exact and case-sensitive, so "FAQ" or "Delivery" falls through to About.
            return slug switch
            {
                "about" => InfoType.About,
                "info" => InfoType.Exchange,
                "refund" => InfoType.Refund,
                "delivery" => InfoType.Delivery,
                "payment" => InfoType.Payment,
                "tutorial" => InfoType.Tutorial,
                "faq" => InfoType.FAQ,
                "privacy_policy" => InfoType.PrivacyPolicy,
                "personal_data_policy" => InfoType.PersonalDataProcessingPolicy,
                "lanmerio_pay_agreement" => InfoType.LanmerioPayAgreement,
                "user_guide" => InfoType.UserGuide,
                "loyalty_rules" => InfoType.LoyaltyPolicy,
                "kollection_pravila" => InfoType.StampsPolicy,
                "fund_lanmerio" => InfoType.FundLanmerio,
                "lanmerio_pay_memo" => InfoType.LanmerioPayMemo,
                _ => InfoType.About
            };
        }

        /// <summary>
        /// This method is not an extension, unlike the other two InfoType and position methods.
        /// Vacancy, Offerta, the gift-card types, the employee loyalty types and PromocodeInfoPage
        /// have no title here and throw InvalidEnumArgumentException.
        /// </summary>
        public static string InfoTypeToTitle(InfoType infoType)
        {
            return infoType switch
            {
                InfoType.About => "ТОРГСЕТЬ в России",
                InfoType.LanmerioPayAgreement => "Соглашение ТОРГСЕТЬ Pay",
                InfoType.Delivery => "Доставка",
                InfoType.Exchange => "Обмен",
                InfoType.FAQ => "Вопросы с ответы",
                InfoType.Payment => "Оплата",
                InfoType.PersonalDataProcessingPolicy => "Политика по обработке персональных данных",
                InfoType.PrivacyPolicy => "Политика конфиденциальности",
                InfoType.Refund => "Возврат",
                InfoType.Tutorial => "Обучающие инструкции",
                InfoType.UserGuide => "Руководство пользователя ТОРГСЕТЬ Pay",
                InfoType.LoyaltyPolicy => "Правила использования программы лояльности",
                InfoType.StampsPolicy => "Правила коллекционной акции",
                InfoType.FundLanmerio => "Благотворительный фонд «Поколение ТОРГСЕТЬ»",
                InfoType.LanmerioPayMemo => "Памятка о дальнейшей работе Lanmerio Pay",
                _ => throw new InvalidEnumArgumentException()
            };
        }

        /// <summary>
        /// Only three positions have a category title. Every other position returns string.Empty
        /// instead of throwing.
        /// </summary>
        public static string PositionToCategoryTitle(this InfoPagePosition position)
        {
            return position switch
            {
                InfoPagePosition.Documents => "Документы",
                InfoPagePosition.PaymentDelivery => "Доставка и оплата",
                InfoPagePosition.RefundExchange => "Обмен и возврат товаров",
                _ => string.Empty,
            };
        }
    }
}
