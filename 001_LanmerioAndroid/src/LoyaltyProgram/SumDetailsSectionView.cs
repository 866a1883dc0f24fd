/*
 * Purchase sum section that Setup binds to a SumDetailsSectionViewModel. It has nine text rows and
 * an info icon: the total; added and spent points, express points and stamps; and the delayed
 * points with their book date. Every row except the total has its visibility tied to its own Has
 * flag. The info icon shares the delayed points flag and is exposed so the owner can handle its
 * tap. The bindings end at the given lifecycle owner's destroy event.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    /// <summary>
    /// The sums of a purchase: the total, the points and stamps added and spent, and the points
    /// that become active later, with an info sign beside them.
    /// </summary>
    public class SumDetailsSectionView : LinearLayout
    {
        private readonly TextView _resultSum;
        private readonly TextView _addedPoints;
        private readonly TextView _addedExpressPoints;
        private readonly TextView _addedStamps;
        private readonly TextView _spentPoints;
        private readonly TextView _spentExpressPoints;
        private readonly TextView _spentStamps;
        private readonly TextView _delayedPoints;
        /// <summary>
        /// The book date row has its own flag, so it can be hidden while the delayed points row and
        /// icon show, or shown while they are hidden.
        /// </summary>
        private readonly TextView _delayedPointsBookDate;

        public SumDetailsSectionView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;

            _resultSum = AddText(context);
            _addedPoints = AddText(context);
            _addedExpressPoints = AddText(context);
            _addedStamps = AddText(context);
            _spentPoints = AddText(context);
            _spentExpressPoints = AddText(context);
            _spentStamps = AddText(context);
            _delayedPoints = AddText(context);
            _delayedPointsBookDate = AddText(context);
            // The icon is appended after all nine text rows, so it is the last child, below the
            // book date row.
            DelayedPointsInfoIcon = new ImageView(context);
            AddView(DelayedPointsInfoIcon);
        }

        /// <summary>
        /// Public so the hosting screen can attach a tap; this class binds only its visibility.
        /// </summary>
        public ImageView DelayedPointsInfoIcon { get; }

        public void Setup(SumDetailsSectionViewModel viewModel, ILifecycleOwner viewLifecycleOwner)
        {
            // Titled rows read as title, colon and value: ResultSumTitle "Total" with ResultSum
            // "540" gives "Total: 540". The express points rows take their whole text from the
            // view-model with no title. Added and spent stamps both use StampsSectionTitle, so
            // those two rows share a label and differ only in value and flag.
            new EBinding
            {
                () => _resultSum.Text == viewModel.ResultSumTitle + ": " + viewModel.ResultSum,
                () => _addedPoints.Text == viewModel.AddedPointsSectionTitle + ": " + viewModel.AddedPoints,
                () => _addedPoints.Visibility == Converter.BoolToVisible(viewModel.HasAddedPoints),
                () => _addedExpressPoints.Text == viewModel.AddedExpressPoints,
                () => _addedExpressPoints.Visibility == Converter.BoolToVisible(viewModel.HasAddedExpressPoints),
                () => _addedStamps.Text == viewModel.StampsSectionTitle + ": " + viewModel.AddedStamps,
                () => _addedStamps.Visibility == Converter.BoolToVisible(viewModel.HasAddedStamps),
                () => _spentPoints.Text == viewModel.SpentPointsSectionTitle + ": " + viewModel.SpentPoints,
                () => _spentPoints.Visibility == Converter.BoolToVisible(viewModel.HasSpentPoints),
                () => _spentExpressPoints.Text == viewModel.SpentExpressPoints,
                () => _spentExpressPoints.Visibility == Converter.BoolToVisible(viewModel.HasSpentExpressPoints),
                () => _spentStamps.Text == viewModel.StampsSectionTitle + ": " + viewModel.SpentStamps,
                () => _spentStamps.Visibility == Converter.BoolToVisible(viewModel.HasSpentStamps),
                () => _delayedPoints.Text == viewModel.DelayedPointsSectionTitle + ": " + viewModel.DelayedPoints,
                () => _delayedPoints.Visibility == Converter.BoolToVisible(viewModel.HasDelayedPoints),
                () => DelayedPointsInfoIcon.Visibility == Converter.BoolToVisible(viewModel.HasDelayedPoints),
                () => _delayedPointsBookDate.Text == viewModel.DelayedPointsBookDate,
                () => _delayedPointsBookDate.Visibility == Converter.BoolToVisible(viewModel.HasDelayedPointsBookDate)
            }.AutoDispose(viewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }

        /// <summary>
        /// Appends a default TextView as the last child, so call order sets row order.
        /// </summary>
        private TextView AddText(Context context)
        {
            var textView = new TextView(context);
            AddView(textView);
            return textView;
        }
    }
}
