/*
 * Runs a step-by-step tooltip tutorial over the fixed array passed in through Parameter. Start
 * wires a debounced NextCommand to advance one step, and after the last step it triggers
 * CloseCommand instead. Each step change re-raises the bound text, icon, target, counter and
 * analytics screen name. RedrawCommand fires on resume and whenever receive-method selection
 * updates, so the view can redraw. Subscriptions live until CloseDisposable is disposed.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.Address;

// ReSharper disable AsyncVoidLambda

namespace Lanmerio.Common.Tooltips;

public class TooltipViewModel : ScreenViewModel
{
    private readonly IAdminContext _adminContext;
    private readonly Tooltip[] _tooltips;

    /// <summary>
    /// The step number is one-based, so index 0 yields loyality_tutorial_1step.
    /// </summary>
    protected override string ScreenName => $"loyality_tutorial_{CurrentIndex + 1}step";
    public UICommand CloseCommand { get; } = new();
    public UICommand NextCommand { get; } = new();
    public UICommand RedrawCommand { get; } = new();

    public TooltipViewModel(Parameter parameter, IAdminContext adminContext)
    {
        _tooltips = parameter.Tooltips;
        _adminContext = adminContext;
    }

    private int _currentIndex;
    private int CurrentIndex
    {
        get => _currentIndex;
        set
        {
            // Equal values return early and raise no notifications. For that reason the initial
            // index 0 is never announced.
            if (_currentIndex == value)
            {
                return;
            }

            _currentIndex = value;
            RaisePropertyChanged(nameof(CurrentTooltip));
            RaisePropertyChanged(nameof(TitleText));
            RaisePropertyChanged(nameof(DescriptionText));
            RaisePropertyChanged(nameof(TitleIconType));
            RaisePropertyChanged(nameof(TitleTargetType));
            RaisePropertyChanged(nameof(NextText));
            RaisePropertyChanged(nameof(ScreenName));
            RaisePropertyChanged(nameof(TooltipNumberText));
            RaisePropertyChanged(nameof(CurrentIndex));
        }
    }
    
    /// <summary>
    /// Every text property reads through here, so an empty tooltip array throws as soon as one is
    /// bound.
    /// </summary>
    private Tooltip CurrentTooltip => _tooltips[CurrentIndex];

    public string SkipText { get => "Пропустить"; }
    /// <summary>
    /// With three tooltips, indices 0 and 1 show Дальше and index 2 shows Понятно.
    /// </summary>
    public string NextText { get => CurrentIndex < _tooltips.Length - 1 
        ? "Дальше" 
        : "Понятно"; }
    
    public string TooltipNumberText { get => $"{CurrentIndex + 1} / {_tooltips.Length}"; }

    public int TitleMaxLines { get => 2;}
    public int DescriptionMaxLines { get => 3; }

    public string? TitleText { get => CurrentTooltip.Title; }
    public string? DescriptionText { get => CurrentTooltip.Description; }
    public TooltipTitleIconType TitleIconType { get => CurrentTooltip.TitleIcon; }
    public TooltipTargetType TitleTargetType { get => CurrentTooltip.Target; }

    public override async Task Start()
    {
        await base.Start();

        _adminContext.OnTooltipPopupShown();
        // The debounce collapses a burst of taps into one advance, so a double tap does not skip a
        // step.
        NextCommand
            .Debounce(100)
            .Subscribe(_ =>
            {
                ShowNext();
            })
            .AddTo(CloseDisposable);

        ReceiveMethodSelectElementViewModel.ReceiveMethodsSelectUpdated.Subscribe(_ =>
        {
            RedrawCommand.Trigger();
        }).AddTo(CloseDisposable);
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();
        RedrawCommand.Trigger();
    }

    private void ShowNext()
    {
        // On the last step Next closes the tutorial instead of advancing, and the clamp below
        // keeps the index within the array as a second guard.
        if (CurrentIndex + 1 >= _tooltips.Length)
        {
            CloseCommand.Trigger();
        }
        else
        {
            CurrentIndex = (CurrentIndex + 1).Clamp(0, _tooltips.Length - 1);
            // Analytics are tracked after the index changes, so the reported ScreenName belongs to
            // the new step.
            TrackScreenAnalytics();
        }
    }

    public class Parameter
    {
        public Tooltip[] Tooltips { get; }
        public Parameter(Tooltip[] tooltips)
        {
            Tooltips = tooltips;
        }
    }
}
