/*
 * Vertical loyalty card block built in code from nine text rows: card code, points, ePoints,
 * marks, three burning and delayed notes, an employee label and the employee info. Bind links each
 * row's text, visibility and taps to a LoyaltyCardElementViewModel. Rows appear in the order the
 * constructor adds them. Bind needs the view-model and the view's lifecycle owner, and its
 * bindings end at that owner's destroy event. The owning fragment is only stored through
 * SetParentFragment, for callers to read.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram;
using EBind;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Android.LoyaltyProgram
{
    /// <summary>
    /// The loyalty card block of the home and loyalty tabs: the card code, the balances and the
    /// burning and delayed points notes; each part opens its screen through the card's commands.
    /// </summary>
    public class LoyaltyCardView : LinearLayout
    {
        private readonly TextView _code;
        private readonly TextView _points;
        private readonly TextView _ePoints;
        private readonly TextView _marks;
        private readonly TextView _pointsBurning;
        private readonly TextView _delayedPoints;
        private readonly TextView _marksBurning;
        private readonly TextView _employee;
        private readonly TextView _employeeInfo;

        /// <summary>
        /// Each AddText call appends the next row, so reordering these lines reorders the rows on
        /// screen.
        /// </summary>
        public LoyaltyCardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;

            _code = AddText(context);
            _points = AddText(context);
            _ePoints = AddText(context);
            _marks = AddText(context);
            _pointsBurning = AddText(context);
            _delayedPoints = AddText(context);
            _marksBurning = AddText(context);
            _employee = AddText(context);
            _employeeInfo = AddText(context);
        }

        /// <summary>
        /// The fragment that holds the card.
        /// </summary>
        public Fragment ParentFragment { get; private set; }

        /// <summary>
        /// Only stores the reference; nothing in this class reads ParentFragment.
        /// </summary>
        public void SetParentFragment(Fragment fragment) => ParentFragment = fragment;

        /// <summary>
        /// Binds every row in a single EBinding, so one lifecycle event ends all text, visibility
        /// and click bindings together.
        /// </summary>
        public void Bind(LoyaltyCardElementViewModel viewModel, ILifecycleOwner viewLifecycleOwner)
        {
            // Each visibility follows its own flag, independent of whether the text is empty.
            // Points and ePoints join their whole and decimal parts with a comma, e.g. Points 12
            // and PointDecimals 50 give "12,50", while marks join their two parts with no
            // separator. Six rows forward taps to commands; ePoints, marks and employee info take
            // no tap. The employee tap triggers SwitchEmployeeInfoCommand, and the info row's
            // visibility follows EmployeeInfoVisible.
            new EBinding
            {
                () => _code.Text == viewModel.Code,
                () => _code.Visibility == Converter.BoolToVisible(viewModel.CodeAvailable),
                () => _points.Text == viewModel.Points + "," + viewModel.PointDecimals,
                () => _points.Visibility == Converter.BoolToVisible(viewModel.PointsAvailable),
                () => _ePoints.Text == viewModel.EPoints + "," + viewModel.EPointDecimals,
                () => _ePoints.Visibility == Converter.BoolToVisible(viewModel.EPointsAvailable),
                () => _marks.Text == viewModel.Marks + viewModel.MarkDecimals,
                () => _marks.Visibility == Converter.BoolToVisible(viewModel.MarksAvailable),
                () => _pointsBurning.Text == viewModel.PointsBurningText,
                () => _pointsBurning.Visibility == Converter.BoolToVisible(viewModel.PointsBurningAvailable),
                () => _delayedPoints.Text == viewModel.DelayedPointsText,
                () => _delayedPoints.Visibility == Converter.BoolToVisible(viewModel.DelayedPointsAvailable),
                () => _marksBurning.Text == viewModel.MarksBurningText,
                () => _marksBurning.Visibility == Converter.BoolToVisible(viewModel.MarksBurningAvailable),
                () => _employee.Text == viewModel.EmployeeText,
                () => _employee.Visibility == Converter.BoolToVisible(viewModel.IsEmployee),
                () => _employeeInfo.Text == viewModel.EmployeeInfoText,
                () => _employeeInfo.Visibility == Converter.BoolToVisible(viewModel.EmployeeInfoVisible),
                { _code, nameof(_code.Click), () => viewModel.OpenCodeCommand.Trigger() },
                { _points, nameof(_points.Click), () => viewModel.OpenPointsCommand.Trigger() },
                { _pointsBurning, nameof(_pointsBurning.Click), () => viewModel.OpenPointsBurningCommand.Trigger() },
                { _delayedPoints, nameof(_delayedPoints.Click), () => viewModel.OpenDelayedPointsCommand.Trigger() },
                { _marksBurning, nameof(_marksBurning.Click), () => viewModel.OpenStampsBurningCommand.Trigger() },
                { _employee, nameof(_employee.Click), () => viewModel.SwitchEmployeeInfoCommand.Trigger() }
            }.AutoDispose(viewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }

        /// <summary>
        /// Creates a bare TextView with default layout parameters and appends it as the last child,
        /// so call order sets row order.
        /// </summary>
        private TextView AddText(Context context)
        {
            var textView = new TextView(context);
            AddView(textView);
            return textView;
        }
    }
}
