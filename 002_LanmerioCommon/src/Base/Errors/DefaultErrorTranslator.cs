/*
 * Gives the fixed Russian title and description for a domain error, chosen by its type. The method
 * is virtual, so a subclass can override it and still fall back to these cases.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Base.Errors
{
    public class DefaultErrorTranslator : IErrorTranslator
    {
        public virtual (string Title, string Description) Translate(DomainError error)
        {
            switch (error)
            {
                case ConnectionError _:
                    return ("Отсутствует подключение к интернету", "Проверьте подключение и попробуйте снова");
                case DisableVpnError _:
                    return ("Не удалось подключиться к серверу", "Отключите VPN и попробуйте снова");
                case NoDataError _:
                    return ("Упс! Что-то пошло не так.", "Не удалось загрузить данные");
                // Every other type, and a null error, gets the generic pair. The error's own
                // Message is never shown in any case.
                default:
                    return ("Упс! Что-то пошло не так.", "Упс, произошла ошибка. Попробуйте позже");
            }
        }
    }
}
