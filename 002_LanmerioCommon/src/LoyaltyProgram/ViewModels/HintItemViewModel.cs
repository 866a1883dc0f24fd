/*
 * Holds one hint's text, position and flags for display, and exposes Next and Close presses as
 * observable streams.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.Extensions;
using PropertyChanged;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels;

public class HintItemViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Fed only by Next() and read only through NextCommand; _close pairs with Close() and
    /// CloseCommand the same way.
    /// </summary>
    private readonly Subject<Unit> _next = new Subject<Unit>();
    private readonly Subject<Unit> _close = new Subject<Unit>();

    public event PropertyChangedEventHandler PropertyChanged;

    public AttributedText Text { get; set; }
    public bool IsLast { get; set; }
    public int Index { get; set; }
    public bool IsVisible { get; set; }

    public string NextString => "Далее";
    public string CloseString => "Закрыть";

    /// <summary>
    /// Each read wraps the subject in a new Debounce(300) sequence, so subscribers should keep the
    /// instance they got.
    /// </summary>
    public IObservable<Unit> NextCommand => _next.Debounce(300);
    public IObservable<Unit> CloseCommand => _close.Debounce(300);

    public void Next() => _next.OnNext(Unit.Default);
    public void Close() => _close.OnNext(Unit.Default);

    /// <summary>
    /// Copies text, last flag and index from the entity; IsVisible is left unchanged.
    /// </summary>
    public void SetContext(HintEntity entity)
    {
        Text = entity.Text;
        IsLast = entity.IsLast;
        Index = entity.Index;
    }
}
