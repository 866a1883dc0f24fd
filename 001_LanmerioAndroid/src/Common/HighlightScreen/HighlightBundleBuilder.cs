/*
 * Collects the views to highlight on a spotlight screen and turns them into a Bundle for a
 * HighlightScreenFragment, shown either through a DroidPopupQueue or a FragmentManager. AddView
 * and SetTargetView only record state, so call them before ShowInQueue or Show. Each show builds a
 * fresh Bundle from whatever has been recorded at that moment.
 */
namespace Lanmerio.Android.Common.HighlightScreen;

using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using global::Android.OS;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;

internal class HighlightBundleBuilder
{
    /// <summary>
    /// View id mapped to its inset and optional corner radius; serialized as a whole to JSON in
    /// BuildBundle.
    /// </summary>
    private readonly Dictionary<int, (float insets, float? radius)> _views = new();
    /// <summary>
    /// Stays 0 unless SetTargetView is called.
    /// </summary>
    private int _targetViewId;

    public HighlightBundleBuilder AddView(int? targetId, float insets = 0f, float? customRadius = null)
    {
        // A null id is skipped, so callers can pass ids that may be absent.
        if (!targetId.HasValue)
            return this;

        // Each id may be added once; a repeat throws and reports the pair already stored.
        if (_views.ContainsKey(targetId.Value))
        {
            throw new InvalidOperationException($"View {targetId.Value} is already used as {_views[targetId.Value]}");
        }

        _views.Add(targetId.Value, (insets, customRadius));
        return this;
    }

    public HighlightBundleBuilder SetTargetView(int targetViewId)
    {
        _targetViewId = targetViewId;
        return this;
    }

    public void ShowInQueue(
        DroidPopupQueue queueManager,
        object? arg)
    {
        var bundle = BuildBundle();

        // The optional argument is written into the same bundle, next to the two highlight keys.
        if (arg is not null)
            arg.ToNavBundle(bundle);
        
        queueManager.Show<HighlightScreenFragment>(bundle);
    }

    public void Show(FragmentManager fragmentManager, object? args = null, string? tag = null)
    {
        var fragment = fragmentManager.FragmentFactory.Instantiate<HighlightScreenFragment>();

        var bundle = BuildBundle();
        
        if (args is not null)
            args.ToNavBundle(bundle);

        fragment.Arguments = bundle;
        
        fragment.Show(fragmentManager, tag);
    }

    private Bundle BuildBundle()
    {
        var bundle = new Bundle();
        var paramsJson = JsonConvert.SerializeObject(_views);
        
        bundle.PutInt("highlight_fragment_target_key", _targetViewId);
        bundle.PutString("highlight_fragment_views_key", paramsJson);

        return bundle;
    }
}
