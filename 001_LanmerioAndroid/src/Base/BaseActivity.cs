using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using DryIoc;
using Lanmerio.Common.DependencyInjection;

namespace Lanmerio.Android.Base;

/// <summary>
/// Base of the app's activities: fragments are created through the container's factory, the
/// layout is set from LayoutId, and deep-link and push intents go to the intent handler.
/// </summary>
public abstract class BaseActivity : AppCompatActivity
{
    private int? _layoutId;

    protected virtual int? LayoutId => _layoutId;

    protected AppIntentHandler AppIntentHandler { get; }

    protected BaseActivity()
    {
        AppIntentHandler = new AppIntentHandler(this);
    }

    /// <summary>
    /// Sets the layout that OnCreate shows; call it before base.OnCreate.
    /// </summary>
    protected void SetLayoutId(int layoutId)
    {
        _layoutId = layoutId;
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        // The factory must be in place before base.OnCreate, which recreates saved fragments.
        SupportFragmentManager.FragmentFactory = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<FragmentFactory>();

        base.OnCreate(savedInstanceState);

        if (LayoutId is { } layoutId)
        {
            SetContentView(layoutId);
        }
    }

    protected override void OnNewIntent(Intent intent)
    {
        base.OnNewIntent(intent);
        Intent = intent;
        AppIntentHandler.HandleIntent(intent);
    }
}
