/*
 * Where the splash screen goes next, including the safe-entrance and extra-safe prompts.
 */
namespace Lanmerio.Common.Splash;

public enum SplashScreenNextNavigation
{
    None,
    MainScreen,
    AskForExtraSafe,
    SafeEntrance
}
