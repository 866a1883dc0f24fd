/*
 * Carries the outcome of app start-up for the splash screen: which visual state to show, where to
 * navigate next, and an optional error with the text for its title, message and retry button.
 */
namespace Lanmerio.Common.Splash;

public class AppInitError(string title, string message, string retryButtonText)
{
    public string Title { get; } = title;
    public string Message { get; } = message;
    public string RetryButtonText { get; } = retryButtonText;
}

public class AppInitializationResult
{
    public AppInitializationResult(SplashViewModel.VisualState splashScreenState, SplashScreenNextNavigation splashScreenNextNavigation, AppInitError? initError = null)
    {
        SplashScreenState = splashScreenState;
        InitError = initError;
        SplashScreenNextNavigation = splashScreenNextNavigation;
    }
    
    public SplashViewModel.VisualState SplashScreenState { get; }
    public AppInitError? InitError { get; }
    public SplashScreenNextNavigation SplashScreenNextNavigation { get; }
    /// <summary>
    /// Needs both a non-Default state and an error object, so a Default state with an error, or an
    /// error state with a null error, gives false.
    /// </summary>
    public bool HasError => SplashScreenState != SplashViewModel.VisualState.Default && InitError != null;
}
