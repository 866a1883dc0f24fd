/*
 * Page indicator that draws a row of circles: one dot per page when the pages fit, and otherwise a
 * sliding window of VisibleDotCounts dots whose edges shrink to Medium and Small. Each Dot holds
 * only a state, and DrawCircles turns states into sizes while advancing x from StartPosX.
 * OnPageChange (animated) and SetPage (stepwise, unanimated) move the Active dot one slot. Near a
 * window edge the list drops a dot at one end and shifts StartPosX, a ValueAnimator slides it
 * back, and the Active dot is re-inserted at the end. SetNoOfPages and SetVisibleDotCounts rebuild
 * everything at page 0.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Core.Content;
using Math = Java.Lang.Math;

namespace Lanmerio.Android.Controls;

public class DotsIndicatorView : View, ValueAnimator.IAnimatorUpdateListener, ICustomAnimationListener
{
    /// <summary>
    /// SetVisibleDotCounts rejects anything below this; with at least six slots, the Active, Medium
    /// and Small positions built in InitCircles never coincide.
    /// </summary>
    const int MIN_VISIBLE_DOT_COUNT = 6;
    const int DEFAULT_VISIBLE_DOTS_COUNT = 6;

    private int activeDotSize;
    private int inactiveDotSize;
    private int mediumDotSize;
    private int smallDotSize;
    private int dotMargin;

    /// <summary>
    /// Vertical centre of every dot: half the active size, matching the measured height.
    /// </summary>
    private int posY;
    private Paint activePaint = new Paint(PaintFlags.AntiAlias);
    private Paint inactivePaint = new Paint(PaintFlags.AntiAlias);
    private ValueAnimator translationAnim;
    private int _startPosX;
    private int _marginLeft;

    public int StartPosX
    {
        get => _startPosX;
        // Every assignment adds _marginLeft, so reading back gives the value plus that margin.
        set => _startPosX = value + _marginLeft;
    }

    public int VisibleDotCounts { get; set; } = DEFAULT_VISIBLE_DOTS_COUNT;
    public int NoOfPages { get; set; }
    public int CurrentPage { get; private set; }

    /// <summary>
    /// Each StartX value is how far DrawCircles advances x before drawing a dot of that kind: its
    /// full size plus dotMargin.
    /// </summary>
    public int ActiveDotRadius => activeDotSize / 2;
    public int ActiveDotStartX => activeDotSize + dotMargin;

    public int InactiveDotRadius => inactiveDotSize / 2;
    public int InactiveDotStartX => inactiveDotSize + dotMargin;

    public int MediumDotRadius => mediumDotSize / 2;
    public int MediumDotStartX => mediumDotSize + dotMargin;

    public int SmallDotRadius => smallDotSize / 2;
    public int SmallDotStartX => smallDotSize + dotMargin;

    /// <summary>
    /// Page whose dot was last made Active; UpdateDots compares it with CurrentPage to tell the
    /// direction.
    /// </summary>
    private int previousPage = 0;

    List<Dot> dotsList = new List<Dot>();

    public DotsIndicatorView(Context context) : base(context)
    {
        Setup(context, null);
    }

    public DotsIndicatorView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Setup(context, attrs);
    }

    public DotsIndicatorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        Setup(context, attrs);
    }

    public DotsIndicatorView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        Setup(context, attrs);
    }

    private void Setup(Context context, IAttributeSet attributeSet)
    {
        var r = Resources;

        if (attributeSet != null)
        {
            // Without attributes, the sizes and margin stay 0 and the paints keep their Paint
            // defaults.
            TypedArray typedArray = context.ObtainStyledAttributes(attributeSet, _Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.InstaDotView);

            activePaint.SetStyle(Paint.Style.Fill);
            activePaint.Color = typedArray.GetColor(Resource.Styleable.InstaDotView_active_dot_color, ContextCompat.GetColor(Context, Resource.Color.charcoalV2));

            inactivePaint.SetStyle(Paint.Style.Fill);
            inactivePaint.Color = typedArray.GetColor(Resource.Styleable.InstaDotView_inactive_dot_color, ContextCompat.GetColor(Context, Resource.Color.silver_v2));

            activeDotSize = typedArray.GetDimensionPixelSize(Resource.Styleable.InstaDotView_active_dot_size, r.GetDimensionPixelSize(Resource.Dimension.instdot_active_dot_size));
            inactiveDotSize = typedArray.GetDimensionPixelSize(Resource.Styleable.InstaDotView_inactive_dot_size, r.GetDimensionPixelSize(Resource.Dimension.instdot_inactive_dot_size));
            mediumDotSize = typedArray.GetDimensionPixelSize(Resource.Styleable.InstaDotView_medium_dot_size, r.GetDimensionPixelSize(Resource.Dimension.instdot_medium_dot_size));
            smallDotSize = typedArray.GetDimensionPixelSize(Resource.Styleable.InstaDotView_small_dot_size, r.GetDimensionPixelSize(Resource.Dimension.instdot_small_dot_size));
            dotMargin = typedArray.GetDimensionPixelSize(Resource.Styleable.InstaDotView_dot_margin, r.GetDimensionPixelSize(Resource.Dimension.instdot_dot_margin));

            // This also runs Recreate, but NoOfPages is still 0 during construction, so
            // InitCircles returns at once.
            SetVisibleDotCounts(typedArray.GetInteger(Resource.Styleable.InstaDotView_visible_dot_count, DEFAULT_VISIBLE_DOTS_COUNT));
            typedArray.Recycle();
        }

        posY = activeDotSize / 2;

        InitCircles();
    }

    /// <summary>
    /// Method to set the page position.
    /// </summary>
    /// <param name="pos"></param>
    public void SetPage(int pos)
    {
        // Moves forward only, one page per pass, because UpdateDots shifts the Active dot by a
        // single slot; a target at or before CurrentPage does nothing. Each pass resets StartPosX
        // to its resting value, SmallDotStartX when pages overflow and 0 otherwise, since the
        // unanimated path leaves it shifted.
        for (int i = CurrentPage + 1; i <= pos; i++)
        {
            OnDirectPageChange(i);
            UpdateLayoutLocation(NoOfPages > VisibleDotCounts ? (SmallDotStartX) : 0);
        }
    }
        
    private void OnDirectPageChange(int page)
    {
        CurrentPage = page;

        // Same guard as OnPageChange, but the window shift is applied at once; SetPage corrects
        // the row start afterwards.
        if (page != previousPage && (page >= 0 && page <= NoOfPages - 1))
        {
            UpdateDots(true);
            previousPage = CurrentPage;
        }
    }

    /// <summary>
    /// Method to set the total number of visible dot coutns to be displayed
    /// </summary>
    /// <param name="visibleDotCounts"> visibleDotCounts</param>
    public void SetVisibleDotCounts(int visibleDotCounts)
    {
        if (visibleDotCounts < MIN_VISIBLE_DOT_COUNT) throw new Java.Lang.RuntimeException("Visible Dot count cannot be smaller than " + MIN_VISIBLE_DOT_COUNT);
        VisibleDotCounts = visibleDotCounts;
        Recreate();
    }
        
    public void SetNoOfPages(int noOfPages)
    {
        if (noOfPages == NoOfPages)
            return;

        // One page or fewer hides the view; Recreate then resets the dots and the page to 0.
        Visibility = noOfPages <= 1 ? ViewStates.Gone : ViewStates.Visible;
        NoOfPages = noOfPages;
        Recreate();
    }

    /// <summary>
    /// Method that recreate the dots, invalidate and request for a new layout.
    /// </summary>
    public void Recreate()
    {
        InitCircles();
        RequestLayout();
        Invalidate();
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        // Leaves room for one extra active-size slot: with 6 dots, size 10 and margin 4, the
        // desired width is 14 * 7 = 98 px.
        var desiredWidth = (activeDotSize + dotMargin) * (dotsList.Count + 1);
        var desiredHeight = activeDotSize;

        MeasureSpecMode widthMode = MeasureSpec.GetMode(widthMeasureSpec);
        int widthSize = MeasureSpec.GetSize(widthMeasureSpec);

        MeasureSpecMode heightMode = MeasureSpec.GetMode(heightMeasureSpec);
        int heightSize = MeasureSpec.GetSize(heightMeasureSpec);

        int width = 0;
        int height = 0;

        // Exactly takes the given size, AtMost caps the desired size, and Unspecified takes the
        // desired size as is; the height follows the same rule.
        if (widthMode == MeasureSpecMode.Exactly)
        {
            width = widthSize;
        }
        else if (widthMode == MeasureSpecMode.AtMost)
        {
            width = Math.Min(desiredWidth, widthSize);
        }
        else
        {
            width = desiredWidth;
        }

        if (heightMode == MeasureSpecMode.Exactly)
        {
            height = heightSize;
        }
        else if (heightMode == MeasureSpecMode.AtMost)
        {
            height = Math.Min(desiredHeight, heightSize);
        }
        else
        {
            height = desiredHeight;
        }
        SetMeasuredDimension(width, height);
    }

    protected override void OnDraw(Canvas canvas)
    {
        base.OnDraw(canvas);
        DrawCircles(canvas);
    }

    private void DrawCircles(Canvas canvas)
    {
        // x is advanced before each draw, so the first centre sits one step right of StartPosX.
        // With StartPosX 0 and margin 4, an Active dot of size 10 is centred at 14, and a
        // following Inactive dot of size 6 at 24.
        var tempPosX = StartPosX;

        for (int i = 0; i < dotsList.Count; i++)
        {
            Dot dot = dotsList[i];
            Paint paint = inactivePaint;
            int radius;

            switch (dot.State)
            {
                case Dot.DotState.Active:
                    paint = activePaint;
                    radius = ActiveDotRadius;
                    tempPosX += ActiveDotStartX;
                    break;
                case Dot.DotState.Inactive:
                    radius = InactiveDotRadius;
                    tempPosX += InactiveDotStartX;
                    break;
                case Dot.DotState.Medium:
                    radius = MediumDotRadius;
                    tempPosX += MediumDotStartX;
                    break;
                case Dot.DotState.Small:
                    radius = SmallDotRadius;
                    tempPosX += SmallDotStartX;
                    break;
                default:
                    tempPosX = 0;
                    radius = 0;
                    break;
            }
            canvas.DrawCircle(tempPosX, posY, radius, paint);
        }
    }

    /// <summary>
    /// Method that initializes the dots list using the visible dot count
    /// and the states
    /// </summary>
    private void InitCircles()
    {
        // Nothing is built for zero pages, and the previous list is kept.
        int visibledotcount = Math.Min(NoOfPages, VisibleDotCounts);
        if (visibledotcount < 1) return;

        // Overflowing pages start the row one small step in, which is also the value the slide
        // animations settle on.
        StartPosX = NoOfPages > VisibleDotCounts ? SmallDotStartX : 0;
        dotsList = new List<Dot>(visibledotcount);
        for (int i = 0; i < visibledotcount; i++)
        {
            Dot dot = new Dot();

            // With 6 visible slots and 10 pages, the row starts as Active, Inactive, Inactive,
            // Inactive, Medium, Small; with 4 pages it is Active followed by three Inactive.
            if (NoOfPages > VisibleDotCounts)
            {
                if (i == VisibleDotCounts - 1)
                    dot.State = Dot.DotState.Small;
                else if (i == VisibleDotCounts - 2)
                    dot.State = Dot.DotState.Medium;
                else
                    dot.State = i == 0 ? Dot.DotState.Active : Dot.DotState.Inactive;
            }
            else
                dot.State = i == 0 ? Dot.DotState.Active : Dot.DotState.Inactive;

            dotsList.Add(dot);
        }
        // Rebuilding always returns to page 0, so a later page has to be set again.
        CurrentPage = 0;
        previousPage = 0;
        Invalidate();
    }

    /// <summary>
    /// Method to setup each dot when page changes
    /// </summary>
    /// <param name="page"> position</param>
    public void OnPageChange(int page)
    {
        CurrentPage = page; //current

        // CurrentPage takes the value even when it is out of range, but the dots change only for a
        // new page inside 0 to NoOfPages - 1.
        if (page != previousPage && (page >= 0 && page <= NoOfPages - 1))
        {
            UpdateDots(false);
            previousPage = CurrentPage;
        }
    }

    /// <summary>
    /// Method to initialize the dot sizes when starting and
    /// setup each dot size when page changes from right to left or
    /// left to right
    /// </summary>
    private void UpdateDots(bool withoutAnimation)
    {
        // When every page has its own dot, indices equal pages and no window is needed.
        if (NoOfPages <= VisibleDotCounts)
        {
            SetupNormalDots();
            return;
        }

        // make active dot inactive
        for (int i = 0; i < dotsList.Count; i++)
        {
            var dot = dotsList[i];
            if (dot.State == Dot.DotState.Active)
            {
                dot.State = Dot.DotState.Inactive;
                // Direction comes from comparing with previousPage; the callers' guard rules out
                // equal pages.
                if (CurrentPage > previousPage)
                {
                    SetupFlexibleCirclesRight(i, withoutAnimation);
                    return;
                }
                SetupFlexibleCirclesLeft(i, withoutAnimation);
                return;
            }

        }
    }

    /// <summary>
    /// Method to setup each dot size when page changes from right to left
    /// </summary>
    /// <param name="position"></param>
    private void SetupFlexibleCirclesLeft(int position, bool withoutAnimation)
    {
        // position is the slot that was Active. At slot 2 or less the window is near its left end:
        // page 1 turns the first dot Medium and the second Active, page 0 makes the first dot
        // Active, and any other page scrolls the window through RemoveAddLeft. Further right, the
        // Active dot just moves one slot left.
        if (position <= 2)
        {
            if (CurrentPage == 0)
            {
                dotsList[0].State = Dot.DotState.Active;
                Invalidate();
                return;
            }
            if (CurrentPage == 1)
            {
                dotsList[0].State = Dot.DotState.Medium;
                dotsList[1].State = Dot.DotState.Active;
                Invalidate();
                return;
            }
            RemoveAddLeft(position, withoutAnimation);
        }
        else
        {
            dotsList[position - 1].State = Dot.DotState.Active;
            Invalidate();
        }
    }

    /// <summary>
    /// Method to perform animation while adding and removing dots
    /// from right to left
    /// </summary>
    /// <param name="position"></param>
    private void RemoveAddLeft(int position, bool withoutAnimation)
    {
        // Remove the last dot
        dotsList.RemoveAt(dotsList.Count - 1);

        // Animate the X position to right because we have added new dot in the beginning
        StartPosX = 0;
                    
        // The unanimated path restores the dots at once and leaves StartPosX where it was just
        // set.
        if (withoutAnimation)
        {
            EndAnimation(DotDirection.Left, position);
            return;
        }
        // Slides the row start from 0 to SmallDotStartX over 120 ms; EndAnimation runs when the
        // slide ends.
        GetTranslationAnimation(StartPosX, SmallDotStartX, this, position, DotDirection.Left).Start();
    }

    /// <summary>
    /// Method to setup each dot size when page changes from left to right
    /// </summary>
    /// <param name="position"></param>
    private void SetupFlexibleCirclesRight(int position, bool withoutAnimation)
    {
        // Mirror of the left case: with 6 slots, a former Active slot of 3 or more is near the
        // right end. The last page makes the final dot Active; the page before it turns the final
        // dot Medium and the one before that Active. Any other page scrolls the window.
        if (position >= VisibleDotCounts - 3)
        {
            if (CurrentPage == NoOfPages - 1)
            {
                dotsList[dotsList.Count - 1].State = Dot.DotState.Active;
                Invalidate();
                return;
            }
            if (CurrentPage == NoOfPages - 2)
            {
                dotsList[dotsList.Count - 1].State = Dot.DotState.Medium;
                dotsList[dotsList.Count - 2].State = Dot.DotState.Active;
                Invalidate();
                return;
            }

            RemoveAddRight(position, withoutAnimation);
        }
        else
        {
            dotsList[position + 1].State = Dot.DotState.Active;
            Invalidate();
        }
    }

    /// <summary>
    /// Method to perform animation while adding and removing dots
    /// from left to right
    /// </summary>
    /// <param name="position"></param>
    private void RemoveAddRight(int position, bool withoutAnimation)
    {
        // Remove the first dot of the list
        dotsList.RemoveAt(0);

        // Animate the X position to left because we have added new dot in the end
        StartPosX += SmallDotStartX;

        // Trace with 6 slots and 10 pages, going from page 3 to 4: [I,I,I,A,M,S] loses its Active
        // state and first dot, giving [I,I,I,M,S]. The end step makes it [S,M,I,M,S] and inserts
        // Active at slot 3, giving [S,M,I,A,M,S]. Dropping the first dot shifts the row left,
        // which the StartPosX increase offsets before the slide back.
        if (withoutAnimation)
        {
            EndAnimation(DotDirection.Right, position);
            return;
        }
        // Animates StartPosX from the raised value down to SmallDotStartX, sliding the row left.
        GetTranslationAnimation(StartPosX, SmallDotStartX, this, position, DotDirection.Right).Start();
    }

    /// <summary>
    /// Method to setup dots when number of dots are
    /// less than available visible dots
    /// </summary>
    private void SetupNormalDots()
    {
        // The callers' guard keeps the two indices different, so the new Active dot is never
        // overwritten.
        dotsList[CurrentPage].State = Dot.DotState.Active;
        dotsList[previousPage].State = Dot.DotState.Inactive;
        Invalidate();
    }

    /// <summary>
    /// Method to get ValueAnimator holding values of X position animation.
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"> From One Position to anotherposition. </param>
    /// <param name="listener"> performs the animation.</param>
    /// <returns></returns>
    private ValueAnimator GetTranslationAnimation(int from, int to, ICustomAnimationListener listener, int position, DotDirection dotDirection)
    {
        // Only one slide runs at a time; a running one is cancelled before a new animator replaces
        // it.
        if (translationAnim != null)
            translationAnim.Cancel();

        translationAnim = ValueAnimator.OfInt(from, to);
        translationAnim.SetDuration(120);
        translationAnim.SetInterpolator(new AccelerateDecelerateInterpolator());
        translationAnim.AddUpdateListener(this);
        translationAnim.AddListener(new AnimationListener(listener, position, dotDirection));
        return translationAnim;
    }

    public void OnAnimationUpdate(ValueAnimator animation)
    {
        int val = (int)animation.AnimatedValue;
        UpdateLayoutLocation(val);
    }

    void ICustomAnimationListener.OnAnimationEnd(DotDirection dotDirection, int position)
    {
        EndAnimation(dotDirection, position);
    }

    /// <summary>
    /// Runs after the slide, or at once when unanimated, on a list that is one dot short. The edge
    /// Small and Medium states are set first, then the Active dot is inserted at the freed slot.
    /// That slot is at most 2 going left and at least VisibleDotCounts - 3 going right, so the edge
    /// dots stay at the edges.
    /// </summary>
    private void EndAnimation(DotDirection dotDirection, int position)
    {
        if (dotDirection == DotDirection.Left)
        {
            dotsList[dotsList.Count - 1].State = Dot.DotState.Small;
            dotsList[dotsList.Count - 2].State = Dot.DotState.Medium;
        }
        if (dotDirection == DotDirection.Right)
        {
            dotsList[0].State = Dot.DotState.Small;
            dotsList[1].State = Dot.DotState.Medium;
        }

        var value = new Dot();
        value.State = Dot.DotState.Active;
        dotsList.Insert(position, value);
        Invalidate();
    }

    private void UpdateLayoutLocation(int val)
    {
        // Skips the redraw when the start is unchanged; the check compares against the stored
        // value, which includes _marginLeft.
        if (StartPosX != val)
        {
            StartPosX = val;
            Invalidate();
        }
    }
}
