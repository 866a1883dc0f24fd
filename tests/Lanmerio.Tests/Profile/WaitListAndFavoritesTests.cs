/*
 * Tests the favourites and wait-list models against fakes of their API interfaces. Edge<T>.Create
 * takes method-name handlers and returns the fake together with a record of its calls. A handler
 * refuses a request by throwing an HTTP 500 error. Adds and removes return before the fake server
 * answers, so each test polls with Eventually before asserting. Snackbars land in
 * RecordingMessages, and the Executor and SignedIn helpers come from Edges.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.WaitList;
using Lanmerio.Common.Profile.WaitList.Api;
using Lanmerio.Tests.Core;
using Newtonsoft.Json;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Profile;

/// <summary>
/// Favourites change before the server answers and are taken back when the server refuses; the wait list changes
/// only once the server has accepted, and its badge follows the server's count.
/// </summary>
public class WaitListAndFavoritesTests
{
    /// <summary>
    /// A product is set up only by its GimaId. The name is built from the same id.
    /// </summary>
    private static Product Item(string gimaId) => new() { GimaId = gimaId, Name = "Товар " + gimaId };

    [Fact]
    public async Task A_favourite_is_added_once_and_is_taken_back_or_put_back_when_the_server_refuses()
    {
        var messages = new RecordingMessages();
        // a[1] is the request passed to the API. AddProduct refuses only 501002, while
        // DeleteProduct refuses every call.
        var (api, server) = Edge<IFavoritesApi>.Create(
            ("FavoriteFields", _ => new FavoritesDtos.FavoriteFieldsDto { Sorts = new() }),
            ("AddProduct", a => ((FavoritesDtos.AddRequestDto)a[1]).GimaId == "501002"
                ? throw HttpError(HttpStatusCode.InternalServerError, "{}")
                : new FavoritesDtos.AddDto()),
            ("DeleteProduct", _ => throw HttpError(HttpStatusCode.InternalServerError, "{}")));
        var user = new SignedInUser();
        var favorites = new Favorites(new FavoritesService(api, Executor()), user,
            Edge<ILoginManager>.Create().Api, SignedIn(), messages);

        favorites.Add(Item("501001"));
        // Adding 501001 a second time reaches no server: three Adds make only two AddProduct
        // calls.
        favorites.Add(Item("501001"));
        favorites.Add(Item("501002"));
        // The one snackbar comes from the refused 501002 add, which is then taken back, leaving
        // only 501001.
        await Eventually(() => messages.Shown.Count == 1);
        Assert.Equal(new[] { "501001" }, favorites.GetFavoritesFromMemory().Select(p => p.GimaId));
        Assert.Equal(2, server.Calls.Count(c => c.Method == "AddProduct"));

        favorites.Remove(Item("501001"));
        // The refused delete puts 501001 back and adds a second snackbar.
        await Eventually(() => messages.Shown.Count == 2);
        Assert.True(favorites.IsProductInFavorites(Item("501001")));
        Assert.Equal(new[] { "snackbar Ошибка добавления товара в избранное", "snackbar Ошибка удаления товара из избранного" }, messages.Shown);

        // The heart starts from the current state. Logging out clears favourites, and the heart
        // follows.
        var heart = new FavoritesButtonViewModel(Item("501001"), favorites, Edge<ILoginManager>.Create().Api);
        Assert.True(heart.ProductInFavorites);
        await user.LogOut();
        await Eventually(() => !heart.ProductInFavorites);
    }

    [Fact]
    public async Task A_closed_favourites_screen_no_longer_rebuilds_when_a_heart_changes()
    {
        var (api, _) = Edge<IFavoritesApi>.Create(("AddProduct", _ => new FavoritesDtos.AddDto()));
        var favorites = new Favorites(new FavoritesService(api, Executor()), new SignedInUser(),
            Edge<ILoginManager>.Create().Api, SignedIn(), new RecordingMessages());
        // Both screens watch the same favourites. The disposed one stops following changes, so it
        // stays InProgress while the open one reaches Empty.
        var closed = new FavoritesViewModel(favorites, Edge<IDataBroker>.Create().Api, (_, _) => null!);
        var open = new FavoritesViewModel(favorites, Edge<IDataBroker>.Create().Api, (_, _) => null!);
        closed.Dispose();

        favorites.Add(Item("501001"));
        await Eventually(() => open.State == FavoritesViewModel.VisualState.Empty);
        Assert.Equal(FavoritesViewModel.VisualState.InProgress, closed.State);
    }

    [Fact]
    public async Task The_wait_list_takes_a_product_only_after_the_server_accepts_it_and_its_badge_follows_the_server()
    {
        // A signed-out user's Add asks the login manager and sends nothing to the server.
        var user = new SignedInUser { Authorized = false };
        var messages = new RecordingMessages();
        var (login, loginCalls) = Edge<ILoginManager>.Create();
        var (ecom, _) = Edge<IEcomContext>.Create(("get_ActiveStore", _ => JsonConvert.DeserializeObject<Store>("{\"id\":7}")));
        var (api, server) = Edge<IWaitListApi>.Create(
            ("AddProduct", a => ((WaitListDtos.AddRequestDto)a[1]).GimaId == 501002
                ? throw HttpError(HttpStatusCode.InternalServerError, "{}")
                : new WaitListDtos.AddDto { Data = { QtyActiveProductsInWaitList = 3 } }),
            ("DeleteProduct", _ => new WaitListDtos.DeleteDto { Data = { QtyActiveProductsInWaitList = 2 } }));
        var waitList = new WaitListProducts(new WaitListService(api, Executor()), user, login, SignedIn(), messages, ecom);
        var popups = 0;

        waitList.Add(Item("501001"), () => popups++);
        await Eventually(() => loginCalls.Calls.Count == 1);
        Assert.Empty(server.Calls);

        user.Authorized = true;
        waitList.Add(Item("501002"), () => popups++);
        // The refused add leaves the product out of the list and shows one snackbar.
        await Eventually(() => messages.Shown.Count == 1);
        Assert.False(waitList.IsProductInWaitList(Item("501002")));
        waitList.Add(Item("501001"), () => popups++);
        // Only an accepted add runs the popup callback, and it does so once.
        await Eventually(() => popups == 1);
        Assert.True(waitList.IsProductInWaitList(Item("501001")));
        // The badge count is the server's 3, not a local count.
        Assert.Equal(3, waitList.ProductsCountInWaitList);
        // The last recorded call carries store id 7, taken from the e-commerce context's active
        // store.
        Assert.Equal(7, ((WaitListDtos.AddRequestDto)server.Calls[^1].Args[1]).StoreId);

        waitList.Remove(Item("501001"));
        // After removal the count becomes the 2 from the delete answer.
        await Eventually(() => waitList.ProductsCountInWaitList == 2);
        Assert.False(waitList.IsProductInWaitList(Item("501001")));
        // The list holds only the refused add's message, because the accepted add and the removal
        // show none.
        Assert.Equal(new[] { "snackbar Не удалось подписаться на товар" }, messages.Shown);
    }
}
