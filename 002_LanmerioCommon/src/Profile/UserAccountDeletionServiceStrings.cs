/*
 * Russian texts for the account deletion dialog: the question, the details and three button
 * captions.
 */
namespace Lanmerio.Common.Profile;

public static class UserAccountDeletionServiceStrings
{
    public const string AreYouSureQuestion = "Вы уверены, что хотите удалить аккаунт?";

    /// <summary>
    /// The details say points are lost, the account is removed within 5 days, and data cannot be
    /// restored.
    /// </summary>
    public const string AreYouSureDetails =
        "После удаления ваши баллы PELNOVEX сгорят, личный кабинет заблокируется, а история покупок станет недоступна. Аккаунт будет удален в течение 5 дней. Восстановление данных будет невозможно.";

    public const string DeleteButton = "Удалить";
    public const string CancelButton = "Отменить";
    public const string OkButton     = "ОК";
}
