/*
 * Startup step that runs app initialization and returns an AppInitializationResult.
 */
using System.Threading.Tasks;

namespace Lanmerio.Common.Splash;

public interface IApplicationInitializer {

    public Task<AppInitializationResult> Initialize();

}
