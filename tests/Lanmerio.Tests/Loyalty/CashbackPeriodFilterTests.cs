/*
 * Drives the cashback transactions view model against a recording stub of the transactions API and
 * checks the from, till and filter arguments of each request. The screen loads on Start and
 * reloads after SavePeriod and after ClearPeriod. Each request is read back from the stub's call
 * list by its index.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Cashback.Transactions.Dto;
using Lanmerio.Common.Cashback.Transactions.Enums;
using Lanmerio.Common.Cashback.Transactions.Services;
using Lanmerio.Common.Cashback.Transactions.ViewModels.History;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Calendar.Models;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Tests.Profile;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Loyalty;

/// <summary>
/// The cashback wallet history asks for the chosen period only, and goes back to the last three
/// months when the period is cleared.
/// </summary>
public class CashbackPeriodFilterTests
{
    [Fact]
    public async Task A_chosen_period_is_sent_as_is_and_clearing_it_asks_for_the_last_three_months()
    {
        // The stub answers every request with one payment, so each load shows the same single
        // item; edge.Calls records each call's arguments in order.
        var (api, edge) = Edge<ITransactionsApi>.Create(("GetTransactionsAsync", _ => new TransactionsResponseDto
        {
            Transactions = new() { new TransactionDto { TransactionId = 7, TransactionType = TransactionType.Payment, PaymentAmount = 250, TransactionDate = new DateTime(2026, 11, 5) } }
        }));
        var cache = new MemoryCache();
        var screen = new TransactionsViewModel(new TransactionsService(api, new UserContext(cache), Executor()), new DefaultErrorTranslator(),
            (model, _) => new TransactionItemViewModel(model), (type, _) => new TransactionTypeItemViewModel(type));
        await screen.Start();
        // Taken right after the first load to bound the three-month window that load should have
        // asked for.
        var opened = DateTime.UtcNow;
        Assert.True(screen.IsFilterBlockVisible);
        Assert.Contains(screen.TransactionTypes, t => t.Id == (int)TransactionType.Payment);

        var november = new DateTimeInterval(new DateTime(2026, 11, 1), new DateTime(2026, 11, 30));
        screen.SavePeriod(november);
        // Waits for the reload after the period is saved: call 0 was the start load and call 1 is
        // this one.
        await Eventually(() => edge.Calls.Count == 2 && screen.State == VisualState.Default);

        // Arguments 2, 3 and 4 of the API call carry from, till and the filter string.
        var (from, till, filters) = ((string)edge.Calls[1].Args[2], (string)edge.Calls[1].Args[3], (string)edge.Calls[1].Args[4]);
        Assert.Equal(november.From.ToProcessingFormat(), from);
        Assert.Equal(november.To.ToProcessingFormat(), till);
        // No transaction type was chosen, so no filter is sent.
        Assert.Null(filters);
        Assert.True(screen.IsPeriodBlockVisible);
        Assert.Equal(7, Assert.Single(screen.Transactions).TransactionId);

        screen.ClearPeriod();
        await Eventually(() => edge.Calls.Count == 3);

        Assert.False(screen.IsPeriodBlockVisible);
        Assert.Equal(string.Empty, screen.PeriodValue);
        // The first load and the cleared one ask for the same window: three months back from now.
        foreach (var call in new[] { edge.Calls[0], edge.Calls[2] })
        {
            // Parses the sent value in the format it was sent in. InRange allows one minute either
            // side of three months before opening, to absorb the time between opening and the
            // calls.
            var sentFrom = DateTime.ParseExact((string)call.Args[2], "yyyy-MM-ddTH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            Assert.InRange(sentFrom, opened.AddMonths(-3).AddMinutes(-1), opened.AddMonths(-3).AddMinutes(1));
        }
    }
}
