/*
 * Builds delivery-date view models from checkout dates using ru-RU names. Each date gets a day
 * label (today, tomorrow or a title-cased weekday), a short date made of the day number and the
 * title-cased genitive month, a yyyy-MM-dd key and its time slots as From-To strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.DTO;

namespace Lanmerio.Common.Ecom.Cart
{
    public static class CheckoutDeliveryMapper
    {
        private const string Today = "Сегодня";
        private const string Tomorrow = "Завтра";

        public static List<DeliveryDateItemViewModel> Map(CheckoutDate[] dates)
        {
            var culture = CultureInfo.GetCultureInfo("ru-RU");
            var dtf = culture.DateTimeFormat;
            var result = new List<DeliveryDateItemViewModel>(dates.Length);
            // Only calendar dates are compared, against the local date from DateTimeOffset.Now.
            var today = DateTimeOffset.Now.Date;
            var tomorrow = today.AddDays(1);

            foreach (var item in dates)
            {
                var diDate = item.Date.Date;
                // The default label stays only when the date is today, because the other branches
                // overwrite it.
                var dayName = Today;
                var isToday = false;
                var isTomorrow = false;

                if (diDate == today)
                {
                    isToday = true;
                }
                else if (diDate == tomorrow)
                {
                    dayName = Tomorrow;
                    isTomorrow = true;
                }
                else if (diDate != today)
                {
                    dayName = culture.TextInfo.ToTitleCase(dtf.GetDayName(diDate.DayOfWeek));
                }

                // MonthGenitiveNames is zero-based, so March, month 3, is read at index 2. The
                // genitive form is the one that follows a day number.
                var monthName = dtf.MonthGenitiveNames[diDate.Month - 1];
                var shortDate = $"{diDate.Day} " + culture.TextInfo.ToTitleCase(monthName);

                // A slot from 10 to 12 becomes the text 10-12, keyed by the slot's Id.
                var times = item.Times.Select(x => new DeliveryTimeItemViewModel(x.Id, x.From + "-" + x.To)).ToArray();

                var model = new DeliveryDateItemViewModel(diDate.ToString("yyyy-MM-dd"), dayName, shortDate, times)
                {
                    IsToday = isToday,
                    IsTomorrow = isTomorrow
                };
                result.Add(model);
            }
            return result;
        }
    }
}
