/*
 * Checks how AdminToolService fetches the app config, with every API replaced by an Edge object
 * whose member calls are answered by delegates. The stamps API throws a 500 error on both of its
 * calls. The tests check that the config request carries the device key, that the config arrives
 * without stamps, and that a 403 carrying update_required becomes UpdateRequiredError.
 */
using System.Net;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.DTO;
using Lanmerio.Common.Common;
using Lanmerio.Common.Networking;
using Lanmerio.Tests.Profile;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Home;

/// <summary>
/// The app config the home screen and the other blocks are built from, as the admin tool serves it.
/// </summary>
public class AppConfigTests
{
    /// <summary>
    /// Returns the service together with the edge for IAdminToolApi, so the test can read back the
    /// calls made to AppConfig.
    /// </summary>
    private static (AdminToolService Service, Edge<IAdminToolApi> Api) AdminTool(System.Func<object[], object> appConfig)
    {
        // The delegate receives the call's arguments and either returns the config DTO or throws.
        var (api, edge) = Edge<IAdminToolApi>.Create(("AppConfig", appConfig));
        // The stamps section is down.
        var (stamps, _) = Edge<IStampsApi>.Create(
            ("SectionVisible", _ => throw HttpError(HttpStatusCode.InternalServerError, "{}")),
            ("GetInformers", _ => throw HttpError(HttpStatusCode.InternalServerError, "{}")));
        var device = Edge<IDeviceService>.Create().Api;
        var authorizer = new AdminToolAuthorizer(Edge<IAuthApi>.Create().Api, new EnvironmentManager(), device, Executor());
        // The key is set before the service is built. The first assertion of the next test expects
        // this same key as the AppConfig call's first argument.
        authorizer.InitializeUdidKeyAtAppStart("device-key");
        return (new AdminToolService(api, stamps, authorizer, device), edge);
    }

    [Fact]
    public async Task The_config_is_asked_for_with_the_device_key_and_comes_without_stamps_when_their_section_is_down()
    {
        var (adminTool, api) = AdminTool(_ => new AppConfigDto { GiftCardsEnabled = true, IsChatEnabled = false, BannerAutoscrollDelay = 4 });

        var config = await adminTool.AppConfig();

        // Assert.Single also checks that the config was requested exactly once.
        Assert.Equal("device-key", Assert.Single(api.Calls).Args[0]);
        Assert.True(config.Value.GiftCardsEnabled);
        Assert.False(config.Value.IsChatEnabled);
        Assert.Null(config.Value.StampsConfig);
    }

    [Fact]
    public async Task A_refusal_asking_for_an_update_becomes_the_update_required_error_with_its_text()
    {
        // The 403 body carries the update_required code and a message. The test expects that
        // message to become the error's Message.
        var (adminTool, _) = AdminTool(_ => throw HttpError(HttpStatusCode.Forbidden,
            "{\"errors\":[{\"code\":\"update_required\",\"message\":\"Обновите приложение\"}]}"));

        var config = await adminTool.AppConfig();

        var error = Assert.IsType<UpdateRequiredError>(config.Error);
        Assert.Equal("Обновите приложение", error.Message);
    }
}
