/*
 * Exercises app-wide rules through the container that TestApp builds. The tests cover how a cart
 * line's price is formatted after the config sync, how the data broker passes a parameter to the
 * sort dialog and the choice back, and how a failed HTTP call turns into the title of a translated
 * error message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Base.Errors.Service;
using Xunit;

namespace Lanmerio.Tests.Core
{
    [Collection(AppCollection.Name)]
    public class CoreRulesTests
    {
        [Fact]
        public async Task Prices_are_shown_in_the_culture_that_Setup_sets()
        {
            var app = await new TestApp().WithAppConfig();
            // The offer has a price of 617.25 and a quantity of 2, so the line's total is 1234.50.
            var line = app.Resolve<Func<ProductOffer, CartItemViewModel>>()(TestData.Offer(1, price: 617.25, qty: 2, stock: 10));

            // The expected string uses a non-breaking space to group thousands, a comma as the
            // decimal separator and a trailing ruble sign.
            Assert.Equal("1\u00A0234,50 ₽", line.TotalPrice);
        }

        [Fact]
        public async Task The_data_broker_hands_the_sort_dialog_its_parameter_once_and_the_choice_back()
        {
            var app = new TestApp();
            var byName = new ProductSortType { Name = "По названию" };
            var byPrice = new ProductSortType { Name = "По цене" };
            var parameter = new ProductsOrderViewModel.Parameter(byName, new List<ProductSortType> { byName, byPrice });
            // Push stores the parameter in the broker and returns the token that the dialog is
            // built from.
            var token = app.Resolve<IDataBroker>().Push(parameter);

            var dialog = app.Resolve<Func<BrokerToken, ProductsOrderViewModel>>()(token);
            var closed = 0;
            // Counts how many times the close command fires, so the assertion below can check that
            // Apply closes the dialog exactly once.
            using var subscription = dialog.CloseDialogCommand.Subscribe(_ => closed++);
            dialog.SelectedValue = "По цене";
            dialog.ApplyButtonClick();
            dialog.Dispose();

            Assert.Equal(1, closed);
            // The dialog picks its choice by name: "По цене" resolves to the byPrice instance
            // itself, not to a copy.
            Assert.Same(byPrice, (await parameter.WaitForResultAsync()).Value);
            // After the dialog has taken the parameter, popping it again with the same token
            // throws ArgumentException.
            Assert.Throws<ArgumentException>(() => app.Resolve<IDataBroker>().Pop<ProductsOrderViewModel.Parameter>(token));
        }

        /// <summary>
        /// The 403 and 500 cases return an HTML body labelled as JSON. The BadGateway case throws
        /// HttpRequestException instead of returning a response, and is translated as having no
        /// internet connection.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.Forbidden, false, "Не удалось подключиться к серверу")]
        [InlineData(HttpStatusCode.InternalServerError, false, "Упс! Что-то пошло не так.")]
        [InlineData(HttpStatusCode.BadGateway, true, "Отсутствует подключение к интернету")]
        public async Task A_failed_request_reaches_the_screen_as_the_translated_message(HttpStatusCode status, bool thrown, string title)
        {
            var app = new TestApp();
            app.Backend.Answer("/catalog/order-fields", _ => thrown
                ? throw new HttpRequestException($"{(int)status} Bad Gateway")
                : Task.FromResult(FakeBackend.Json(status, "<html></html>")));

            // Execute wraps the API call, so the failure comes back as result.Error instead of an
            // exception.
            var result = await app.Resolve<IRequestExecutor>().Execute(_ => app.Resolve<IProductsApi>().GetSortTypes());

            Assert.Equal(title, app.Resolve<DefaultErrorTranslator>().Translate(result.Error.ToBaseDomainError()).Title);
        }
    }
}
