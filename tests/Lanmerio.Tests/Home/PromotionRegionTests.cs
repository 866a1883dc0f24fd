using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Tests.Core;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Home
{
    /// <summary>
    /// Promotions are asked for the active store's region and store; choosing a store in another
    /// region loads that region's promotions, and until then the loaded ones are reused.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class PromotionRegionTests
    {
        private const string Moscow = "region_fias_id=0c5b2444-70a0-4932-980c-b4dc0d3f02b5", Petersburg = "region_fias_id=c2deb16a-0330-4f05-821f-1d09c93331e6";

        [Fact]
        public async Task Promotions_follow_the_region_and_store_of_the_chosen_store()
        {
            var app = await (await new TestApp().WithAppConfig()).WithStore();
            app.Backend.Answer("/promotions", HttpStatusCode.OK, "[{\"id\":5,\"name\":\"Весна\"}]");
            var admin = app.Resolve<IAdminContext>();
            var promotions = () => app.Backend.Requests.Where(r => r.Contains("/promotions?")).ToList();

            Assert.Equal(5, Assert.Single((await admin.GetPromotions(forceUpdate: true)).Value).Id);
            Assert.Contains(promotions(), r => r.Contains(Moscow) && r.Contains("store_id=012"));
            var loaded = promotions().Count;
            Assert.True((await admin.GetPromotions()).IsSuccess);
            Assert.Equal(loaded, promotions().Count);

            // Choosing a store is saved on the server for a signed-in customer; the chosen store is
            // kept in Preferences, so the default one is chosen again at the end.
            var tokens = app.Resolve<ITokenService>();
            var ecom = app.Resolve<IEcomContext>();
            var stores = (await app.Resolve<IStoreService>().AllCityShops()).Value.SelectMany(g => g).ToList();
            await tokens.SaveToken(new TokenModel("token80", TokenLevel.L80));
            try
            {
                Assert.True((await ecom.SaveOnServer(stores.Single(s => s.Id == 21), ReceivingMethod.Pickup)).IsSuccess);
                await Eventually(() => promotions().Any(r => r.Contains(Petersburg)));
                Assert.Contains("store_id=021", promotions().Last());
            }
            finally
            {
                await ecom.SaveOnServer(stores.Single(s => s.Id == 12), ReceivingMethod.Pickup);
                await tokens.ClearTokens();
            }
        }
    }
}
