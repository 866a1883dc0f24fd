/*
 * Picks one of four fixed greetings by hour: 17 onward, 11–16, 5–10, and 0–4.
 */
using System;

namespace Lanmerio.Common.Splash;

public static class DateTimeWelcomeConverter
{
    public static string GetWelcomeString(DateTime dateTime)
    {
        if (dateTime.Hour >= 17) return "Добрый вечер";
        if (dateTime.Hour >= 11) return "Добрый день";
        if (dateTime.Hour >= 5) return "Доброе утро";
        return "Доброй ночи";
    }
}
