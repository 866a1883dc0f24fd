/*
 * Balance block of four text rows that Setup binds to a NewLoyaltyBalanceItemViewModel: points,
 * express points, stamps, and a message shown while the balance is empty. The bindings end at the
 * given lifecycle owner's destroy event. Each Setup call creates a new EBinding.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.NewLoyaltyCard;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    /// <summary>
    /// The card balance: points, express points and stamps, or the message when there is none.
    /// </summary>
    public class NewLoyaltyBalanceView : LinearLayout
    {
        private readonly TextView _points;
        private readonly TextView _expressPoints;
        private readonly TextView _marks;
        private readonly TextView _message;

        public NewLoyaltyBalanceView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;

            _points = AddText(context);
            _expressPoints = AddText(context);
            _marks = AddText(context);
            _message = AddText(context);
        }

        public void Setup(NewLoyaltyBalanceItemViewModel viewModel, ILifecycleOwner viewLifecycleOwner)
        {
            // Rows read as name, colon and value, and the points rows add the kopecks after a
            // comma: PointsName "Points", Points 120 and Kopecks 50 give "Points: 120,50". Only
            // the stamps and message rows have bound visibility, and tapping the points row calls
            // NavigateToPointsExpiration.
            new EBinding
            {
                () => _points.Text == viewModel.PointsName + ": " + viewModel.Points + "," + viewModel.Kopecks,
                () => _expressPoints.Text == viewModel.ExpressPointsName + ": " + viewModel.ExpressPoints + "," + viewModel.ExpressKopecks,
                () => _marks.Text == viewModel.MarksName + ": " + viewModel.Marks,
                () => _marks.Visibility == Converter.BoolToVisible(viewModel.IsMarksViewAvailable),
                () => _message.Text == viewModel.MessageText,
                () => _message.Visibility == Converter.BoolToVisible(viewModel.IsBalanceEmpty),
                { _points, nameof(_points.Click), viewModel.NavigateToPointsExpiration }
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
