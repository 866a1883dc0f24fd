/*
 * Collects tooltip targets by view id through chained calls, then packs them with the target and
 * scroll view ids into an Android Bundle for a TooltipFragment. The fragment is either handed to a
 * DroidPopupQueue or shown directly. BuildBundle serializes the view map to JSON, so every AddView
 * call must come before Show or ShowInQueue to be included.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Tooltips;
using AndroidX.Fragment.App;
using Android.OS;

using Newtonsoft.Json;

namespace Lanmerio.Android.Tooltips;

internal class TooltipBuilder
{
    /// <summary>
    /// Keyed by view id; each value holds the target type, inset, optional corner radius and the id
    /// to scroll to.
    /// </summary>
    private readonly Dictionary<int, (TooltipTargetType, float, float?, int)> _views = new();
    private int _targetViewId;
    private int _scrollViewId;

    public TooltipBuilder AddView(
        int targetId,
        TooltipTargetType type,
        float insets = 0,
        float? customRadius = null,
        int? scrollTargetId = null)
    {
        // A view id can be registered only once; a second AddView with the same id throws instead
        // of replacing the entry.
        if (_views.ContainsKey(targetId))
        {
            throw new InvalidOperationException($"View {targetId} is already used as {(_views[targetId])}");
        }

        // Without scrollTargetId the view scrolls to itself, so the stored scroll id is never
        // null.
        _views.Add(targetId, (type, insets, customRadius, scrollTargetId ?? targetId));
        return this;
    }

    public TooltipBuilder SetTargetView(int targetViewId)
    {
        _targetViewId = targetViewId;
        return this;
    }

    public TooltipBuilder SetScrollView(int scrollViewId)
    {
        _scrollViewId = scrollViewId;
        return this;
    }

    public void ShowInQueue(DroidPopupQueue queueManager, object? arg)
    {
        var bundle = BuildBundle();

        if (arg is not null)
        {
            // Extra arguments are written into the same bundle after the tooltip keys.
            arg.ToNavBundle(bundle);
        }

        queueManager.Show<TooltipFragment>(bundle);
    }

    public void Show(FragmentManager fragmentManager, object? arg = null, string? tag = null)
    {
        var fragment = fragmentManager.FragmentFactory.Instantiate<TooltipFragment>();
        var bundle = BuildBundle();

        if (arg is not null)
        {
            arg.ToNavBundle(bundle);
        }

        fragment.Arguments = bundle;
        fragment.Show(fragmentManager, tag);
    }

    private Bundle BuildBundle()
    {
        var bundle = new Bundle();
        var json = JsonConvert.SerializeObject(_views);

        bundle.PutInt("tooltip_fragment_target_key", _targetViewId);
        bundle.PutInt("tooltip_fragment_scroll_key", _scrollViewId);
        bundle.PutString("tooltip_fragment_views_key", json);
        return bundle;
    }
}
