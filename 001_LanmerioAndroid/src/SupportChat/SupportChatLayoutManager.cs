/*
 * Lays out support-chat items in wrapped rows, flowing left to right and starting a new row when
 * the next item would pass the right edge or when ItemsPerLine is reached, and keeps the list
 * pinned to its newest items. Each layout pass goes through Fill, from OnLayoutChildren and from
 * every ScrollVerticallyBy call. Fill picks an anchor among the attached children, detaches all
 * children into a position-keyed cache, and rebuilds the rows above the anchor with FillUp and
 * from the anchor down with FillDown. Cached views are reattached without being measured again,
 * and whatever is not reused is recycled. Children are kept in adapter-position order, so the
 * first and last child stand for the top and bottom of the content when scrolling is clamped.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Common.SupportChat.ItemViewModels;
using Java.Lang;
using Java.Lang.Ref;
using Javax.Crypto;

using Math = Java.Lang.Math;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace Lanmerio.Android.SupportChat
{
	internal sealed class SupportChatLayoutManager : RecyclerView.LayoutManager
	{
		const string TAG = "SupportChatLayoutManager: ";

		/// <summary>
		/// Start position for FillUp and FillDown when no anchor view is found; it is only ever
		/// assigned 0, so a scrapped or empty layout starts from the first item.
		/// </summary>
		int _anchorPos;
		/// <summary>
		/// Maps adapter position to a detached child during Fill; entries still present after
		/// FillUp and FillDown are the children that were not reused, and they are recycled.
		/// </summary>
		SparseArray<View> _viewCache = new SparseArray<View>();

		public SupportChatLayoutManager(Context context)
		{
		}

		/// <summary>
		/// When greater than 0, caps the number of items in one row in addition to the width check;
		/// 0 lets only the width decide.
		/// </summary>
		public int ItemsPerLine { get; set; }

		public ICollection<MacroItemViewModel>? MacroButtons { get; set; }

		/// <summary>
		/// Children get MATCH_PARENT width and WRAP_CONTENT height by default (-1 and -2).
		/// </summary>
		public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
		{
			return new RecyclerView.LayoutParams(-1, -2);
		}

		/// <summary>
		/// Always reports true and ignores assignments, so RecyclerView measures itself through the
		/// layout manager's auto-measure pass.
		/// </summary>
		public override bool AutoMeasureEnabled
		{
			get => true;
			set { }
		}

		public override void OnLayoutChildren(RecyclerView.Recycler? recycler, RecyclerView.State? state)
		{
			//Чтобы при изменении вида MeasureSpec для отдельных элементов отображения, если эти же элементы
			//ассоциированы с кешированными позициями, не возникало исключение, необходимо удалить и сбросить
			//кеш прикрепленных/открепленных вьюшек, к которым применялась старая MeasureSpec

			// Toggle visible views onto detach & scrap state
			DetachAndScrapAttachedViews(recycler!);
			// After scrapping there are no children, so Fill finds no anchor and lays items out
			// from _anchorPos at the top edge downward until the screen is filled.
			Fill(recycler!);

			_anchorPos = 0;

			//Сдвигаем вверх на 1 экран, если вниз можно сдвинуть
			if (ItemCount > 0 && ChildCount < ItemCount)
			{
				//Прокручиваем до конца списка
				while (GetChildrenMaxPosition() < ItemCount - 1)
				{
					// Moves every child up by the lowest child's bottom, so that edge sits at the
					// top of the list and the screen below is free for the next Fill to lay out
					// later positions; the loop repeats until the last adapter position is
					// attached.
					var bottom = GetChildrenMaxBottom();
					OffsetChildrenVertical(-bottom);
					Fill(recycler!);
				}
			}

			if (ItemCount > 0 && ChildCount == ItemCount)
			{
				//Прижимаем чат к низу
				var shift = Height - GetChildrenMaxBottom();
				// Moves all rows by the free space so the last row touches the bottom, e.g. Height
				// 1800 with the lowest bottom at 1200 gives a shift of 600.
				OffsetChildrenVertical(shift);
			}
		}

		/// <summary>
		/// Largest decorated bottom among attached children, or 0 when there are none.
		/// </summary>
		int GetChildrenMaxBottom()
		{
			var max = 0;
			for (var i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i);
				max = Math.Max(GetDecoratedBottom(child), max);
			}
			return max;
		}

		/// <summary>
		/// Highest adapter position among attached children, or 0 when there are none.
		/// </summary>
		int GetChildrenMaxPosition()
		{
			var childCount = ChildCount;
			var max = 0;
			for (var i = 0; i < childCount; i++)
			{
				var child = GetChildAt(i);
				max = Math.Max(GetPosition(child), max);
			}
			return max;
		}

		void Fill(RecyclerView.Recycler recycler)
		{
			// The anchor is chosen before detaching, because detaching removes the children that
			// GetAnchorView inspects.
			View? anchorView = GetAnchorView();

			_viewCache.Clear();
			for (int i = 0, cnt = ChildCount; i < cnt; i++)
			{
				var child = GetChildAt(i)!;
				var pos = GetPosition(child);
				_viewCache.Put(pos, child);
			}
			// Views are detached rather than removed, so FillUp and FillDown can reattach the ones
			// still needed at their current placement without measuring them again.
			for (int i = 0; i < _viewCache.Size(); i++)
			{
				DetachView(_viewCache.ValueAt(i)!);
			}

			FillUp(anchorView, recycler);
			FillDown(anchorView, recycler);

			// Only children that were never reattached remain in the cache here; they go back to
			// the recycler.
			for (int i = 0; i < _viewCache.Size(); i++)
			{
				recycler.RecycleView(_viewCache.ValueAt(i)!);
			}
		}

		/// <summary>
		/// Builds rows upward from the position before the anchor down to 0. Items are collected
		/// into line in reverse and written out once a row is full, because every item in a row
		/// must be measured before the row is placed; each row is bottom-aligned to the top of the
		/// row below it.
		/// </summary>
		void FillUp(View? anchorView, RecyclerView.Recycler recycler)
		{
			var firstViewPosition = anchorView is null ? _anchorPos : GetPosition(anchorView);
			var firstViewRect = new Rect();
			if (anchorView is not null)
			{
				GetDecoratedRect(anchorView, firstViewRect);
			}

			var shouldContinueLayout = true;
			// отображение прикреплённых графически вьюшек может происходить в случайном порядке, поэтому сначала
			// заранее рассчитывается расположение всех элементов в строке, после чего воспроизводится их отображение
			var prevViewRect = new Rect(firstViewRect);
			var childViewRect = new Rect();
			var line = new List<ViewLayoutInfo>();
			// Places the collected row from PaddingLeft rightwards and returns its last view,
			// which becomes the reference for the next row up; line is cleared for reuse.
			View? LayoutLine()
			{
				var left = PaddingLeft;
				View? lastLayoutedView = null;
				for (var i = 0; i < line.Count; i++)
				{
					var viewInfo = line[i];
					if (viewInfo.Cached)
					{
						// A cached view keeps its earlier placement, so it is only reattached and
						// taken out of the cache so that Fill does not recycle it.
						AttachView(viewInfo.View, i);
						_viewCache.Remove(viewInfo.Pos);
					}
					else
					{
						// Inserting at index i, with rows emitted from bottom to top, keeps
						// earlier positions before later ones in the child list, which
						// ScrollVerticallyInternal and ComputeScrollVectorForPosition rely on.
						AddView(viewInfo.View, i);
						// Each view's bottom is the top of the row below, so views of different
						// heights share a bottom edge, e.g. heights 120 and 80 under a row whose
						// top is 500 get tops 380 and 420.
						LayoutDecorated(viewInfo.View, left, prevViewRect.Top - viewInfo.Height, left + viewInfo.Width, prevViewRect.Top);
					}

					left = GetDecoratedRight(viewInfo.View);
					lastLayoutedView = viewInfo.View;
				}
				line.Clear();
				return lastLayoutedView;
			}

			var lineWidth = 0;
			for (var i = firstViewPosition - 1; shouldContinueLayout && i >= 0; i--)
			{
				ViewLayoutInfo viewInfo;
				var v = _viewCache.Get(i);
				if (v is not null)
				{
					GetDecoratedRect(v, childViewRect);
					// Cached views use their current decorated size instead of being measured
					// again.
					viewInfo = new ViewLayoutInfo(v, childViewRect.Width(), childViewRect.Height(), i, true);
				}
				else
				{
					// A new view is fetched from the recycler and measured here; it is added only
					// when its row is laid out.
					v = recycler.GetViewForPosition(i)!;
					(var width, var height) = Measure(v, IsNeedToLayoutAtFullWidth(v));
					viewInfo = new ViewLayoutInfo(v, width, height, i, false);
				}

				// Wraps when the item would overflow the list width or the row already holds
				// ItemsPerLine items, e.g. width 1000, a pending row of 700 and a 400-wide item
				// flush the row, and the item starts the next one.
				if (lineWidth + viewInfo.Width > Width || (ItemsPerLine > 0 && line.Count == ItemsPerLine))
				{
					//Перенос строки
					var lastLayoutedView = LayoutLine();
					lineWidth = 0;
					if (lastLayoutedView is not null)
					{
						GetDecoratedRect(lastLayoutedView, prevViewRect);
					}
					// Stops collecting rows once the last written row's top is at 0 or above the
					// screen.
					shouldContinueLayout = prevViewRect.Top > 0;
				}

				lineWidth += viewInfo.Width;

				// если завершили чтение и элементы видны
				if (shouldContinueLayout || i == 1)
				{
					// добавляем элемент в цепочку последовательности
					line.Insert(0, viewInfo);
				}
				else if (!viewInfo.Cached)
				{
					// Items past the stopping point that came fresh from the recycler go straight
					// back to it; cached ones stay in _viewCache and Fill recycles them.
					recycler.RecycleView(viewInfo.View);
				}
			}

			// Flushes the last partial row, which holds the lowest positions.
			LayoutLine();
		}

		/// <summary>
		/// Lays out from the anchor position downward, appending children in position order. Cached
		/// views are reattached where they are and their rects become the reference; new views go
		/// to the right of the previous view or wrap below it. It stops when a placed view's top
		/// passes the bottom edge or the items run out.
		/// </summary>
		void FillDown(View? anchorView, RecyclerView.Recycler recycler)
		{
			var firstViewPosition = anchorView is null ? _anchorPos : GetPosition(anchorView);
			var firstViewRect = new Rect();
			if (anchorView is not null)
			{
				GetDecoratedRect(anchorView, firstViewRect);
			}

			int currentPosition = firstViewPosition;
			var shouldContinueLayout = true;
			var bottomEdge = Height;

			// Starts from the anchor's rect; with no anchor the rect is empty, so the first new
			// view goes at left 0, top 0.
			var childViewRect = new Rect(firstViewRect);
			var itemCount = ItemCount;
			var lineLength = 0;
			while (shouldContinueLayout && currentPosition < itemCount)
			{
				var child = _viewCache.Get(currentPosition);

				if (child is null)
				{
					var shouldMoveToNextRow = false;

					// Places uncached items until one needs a new row; that item is placed at the
					// start of the new row before the inner loop ends, so the outer loop can check
					// its top against the bottom edge.
					while (!shouldMoveToNextRow && currentPosition < ItemCount)
					{
						child = recycler.GetViewForPosition(currentPosition)!;
						(var width, var height) = Measure(child, IsNeedToLayoutAtFullWidth(child));

						AddView(child);

						//В случае, если последующий элемент смещает плоскость на новую строку,
						//обрываем цепочку и переходим на новую строку
						shouldMoveToNextRow = childViewRect.Right + width > Width
							|| (ItemsPerLine > 0 && lineLength == ItemsPerLine);

						// E.g. width 1000, previous right 800 and an item 300 wide: the item wraps
						// to PaddingLeft at the previous view's bottom, while an item 150 wide
						// goes at left 800 on the same top.
						int left = shouldMoveToNextRow ? PaddingLeft : childViewRect.Right;
						int top = shouldMoveToNextRow ? childViewRect.Bottom : childViewRect.Top;

						LayoutDecorated(child, left, top, left + width, top + height);
						GetDecoratedRect(child, childViewRect);
						currentPosition++;

						// lineLength counts the items in the current row, and the item that
						// wrapped is the first of the new row.
						if (shouldMoveToNextRow)
						{
							lineLength = 0;
						}
						lineLength++;
					}
				}
				else
				{
					AttachView(child);
					_viewCache.Remove(currentPosition);
					GetDecoratedRect(child, childViewRect);

					// A cached view not at left 0 continues the current row, and one at left 0
					// starts a new row; this keeps the count used for the ItemsPerLine check.
					if (childViewRect.Left > 0)
					{
						lineLength++;
					}
					else
					{
						lineLength = 1;
					}

					currentPosition++;
				}

				shouldContinueLayout = childViewRect.Top <= bottomEdge;
			}
		}

		/// <summary>
		/// True only when exactly one macro button exists and the view is not a chat content view
		/// such as DateView or IncomingMessageView; a null MacroButtons gives false.
		/// </summary>
		bool IsNeedToLayoutAtFullWidth(View view) =>
			MacroButtons?.Count == 1 && view is not IChatContentView;

		void GetDecoratedRect(View view, Rect rect)
		{
			rect.Top = GetDecoratedTop(view);
			rect.Bottom = GetDecoratedBottom(view);
			rect.Left = GetDecoratedLeft(view);
			rect.Right = GetDecoratedRight(view);
		}

		(int width, int height) MakeMeasureSpecForView(View view, bool enforceWidth)
		{
			// The width is capped at the inner width; wrap-content views get AtMost unless full
			// width is forced, and the height is Unspecified.
			var measuredContentWidth = View.MeasureSpec.MakeMeasureSpec(
				Width - PaddingRight - PaddingLeft,
				!enforceWidth && view.LayoutParameters!.Width == ViewGroup.LayoutParams.WrapContent ? MeasureSpecMode.AtMost : MeasureSpecMode.Exactly);
			var measuredContentHeight = View.MeasureSpec.MakeMeasureSpec(
				0,
				MeasureSpecMode.Unspecified);
			return (measuredContentWidth, measuredContentHeight);
		}

		(int width, int height) Measure(View view, bool enforceWidth)
		{
			(int widthSpec, int heightSpec) = MakeMeasureSpecForView(view, enforceWidth);
			MeasureChildWithDecorationsAndMargin(view, widthSpec, heightSpec);
			// The decorated measured size includes item-decoration insets, matching the decorated
			// rects that the fill methods compare.
			var width = GetDecoratedMeasuredWidth(view);
			var height = GetDecoratedMeasuredHeight(view);

			return (width, height);
		}

		// анкор - первая полностью видимая (имеющая максимальный видимый размер по ширине и высоте)
		// самая левая вьюшка
		View? GetAnchorView()
		{
			var childCount = ChildCount;
			var rvRect = new Rect(0, 0, Width, Height);
			var childRect = new Rect();
			var maxVisibleSize = 0;
			View? foundView = null;
			for (int i = 0; i < childCount; i++)
			{
				var child = GetChildAt(i)!;
				GetDecoratedRect(child, childRect);
				// Intersect clips childRect to the visible area, so the visible part is what gets
				// compared and Left is tested after clipping, e.g. a view with 50 of its 100 px
				// visible loses to a fully visible 80 px view of the same width.
				if (childRect.Intersect(rvRect) && childRect.Left == 0 && childRect.Width() * childRect.Height() > maxVisibleSize)
				{
					maxVisibleSize = childRect.Width() * childRect.Height();
					foundView = child;
				}
			}
			return foundView;
		}

		public override void SmoothScrollToPosition(RecyclerView? recyclerView, RecyclerView.State? state, int position)
		{
			// Positions past the end are ignored.
			if (position >= ItemCount)
			{
				return;
			}
			var linearSmoothScroller = new CustomLinearSmoothScroller(recyclerView!.Context, this);
			linearSmoothScroller.TargetPosition = position;
			StartSmoothScroll(linearSmoothScroller);
		}

		PointF? ComputeScrollVectorForPosition(int targetPosition)
		{
			if (ChildCount == 0)
			{
				return null;
			}
			var firstChildPos = GetPosition(GetChildAt(0)!);
			// Only the direction matters: -1 scrolls up when the target comes before the first
			// attached child, and 1 otherwise, including the first child itself.
			var direction = targetPosition < firstChildPos ? -1 : 1;
			return new PointF(0, direction);
		}

		public override bool CanScrollVertically()
		{
			return true;
		}

		public override bool CanScrollHorizontally()
		{
			return false;
		}

		/// <summary>
		/// Scrolls by the clamped amount and then refills, so rows entering the screen are added
		/// and unused ones are recycled; the returned value tells RecyclerView how far the content
		/// actually moved.
		/// </summary>
		public override int ScrollVerticallyBy(int dy, RecyclerView.Recycler? recycler, RecyclerView.State? state)
		{
			var scrolled = ScrollVerticallyInternal(dy);
			OffsetChildrenVertical(-scrolled);
			Fill(recycler!);
			return scrolled;
		}

		int ScrollVerticallyInternal(int dy)
		{
			var childCount = ChildCount;
			var itemCount = ItemCount;

			if (childCount == 0)
			{
				return 0;
			}

			var firstChild = GetChildAt(0)!;
			var lastChild = GetChildAt(childCount - 1)!;

			var firstChildTop = GetDecoratedTop(firstChild);
			var lastChildBottom = GetDecoratedBottom(lastChild);
			var getDecoratedLength = lastChildBottom - firstChildTop;

			var viewSpace = Height;

			// There is nothing to scroll when every item is attached and the content fits in the
			// height.
			if (itemCount == childCount && getDecoratedLength <= viewSpace)
			{
				return 0;
			}

			var delta = 0;

			//Если смахивают вверх, нужно проверить, что верхний элемент не выше первого
			if (dy < 0)
			{
				// Upward: while earlier items are still unattached the full dy is allowed; at
				// position 0 the amount is limited by the first child's top, e.g. top -30 and dy
				// -100 give -30.
				var v = GetChildAt(0)!;
				if (GetPosition(v) > 0)
				{
					delta = dy;
				}
				else
				{
					var vTop = GetDecoratedTop(v);
					delta = Math.Max(vTop, dy);
				}
			}
			//Watch out for bounds when scrolling down
			else if (dy > 0)
			{
				//Если смахивают вниз, надо проверить, что нижний элемент не ниже последнего
				var v = GetChildAt(childCount - 1)!;
				// Downward: the same limit applies at the end, e.g. a last bottom 40 px below the
				// list and dy 100 give 40.
				if (GetPosition(v) < itemCount - 1)
				{
					delta = dy;
				}
				else
				{
					var vBottom = GetDecoratedBottom(v);
					var height = Height;
					delta = Math.Min(vBottom - height, dy);
				}
			}
			return delta;
		}

		/// <summary>
		/// The spec size shrinks by the margins plus the decoration insets on each side before the
		/// child measures itself.
		/// </summary>
		void MeasureChildWithDecorationsAndMargin(View child, int widthSpec, int heightSpec)
		{
			var childDecorationsDecoratedRect = new Rect();
			CalculateItemDecorationsForChild(child, childDecorationsDecoratedRect);

			var lp = (RecyclerView.LayoutParams)child.LayoutParameters!;
			widthSpec = UpdateSpecWithExtra(widthSpec, lp.LeftMargin + childDecorationsDecoratedRect.Left, lp.RightMargin + childDecorationsDecoratedRect.Right);
			heightSpec = UpdateSpecWithExtra(heightSpec, lp.TopMargin + childDecorationsDecoratedRect.Top, lp.BottomMargin + childDecorationsDecoratedRect.Bottom);

			child.Measure(widthSpec, heightSpec);
		}

		/// <summary>
		/// E.g. Exactly 1048 with 8 px margins and 4 px insets on both sides becomes Exactly 1024;
		/// Unspecified specs and zero insets are returned unchanged.
		/// </summary>
		int UpdateSpecWithExtra(int spec, int startInset, int endInset)
		{
			if (startInset == 0 && endInset == 0)
			{
				return spec;
			}
			var mode = View.MeasureSpec.GetMode(spec);
			if (mode == MeasureSpecMode.AtMost || mode == MeasureSpecMode.Exactly)
			{
				return View.MeasureSpec.MakeMeasureSpec(View.MeasureSpec.GetSize(spec) - startInset - endInset, mode);
			}
			return spec;
		}

		/// <summary>
		/// Smooth scroller that takes its direction from the layout manager and snaps the target
		/// item to the top of the list.
		/// </summary>
		sealed class CustomLinearSmoothScroller : LinearSmoothScroller
		{
			readonly SupportChatLayoutManager _parent;

			public CustomLinearSmoothScroller(Context? context, SupportChatLayoutManager parent) : base(context!)
			{
				_parent = parent;
			}

			public override PointF? ComputeScrollVectorForPosition(int targetPosition)
			{
				return _parent.ComputeScrollVectorForPosition(targetPosition);
			}

			protected override int VerticalSnapPreference => SnapToStart;
		}

		/// <summary>
		/// Pending placement for one item in FillUp: its view, decorated size, adapter position,
		/// and whether it came from _viewCache.
		/// </summary>
		sealed class ViewLayoutInfo
		{
			public ViewLayoutInfo(View view, int width, int height, int pos, bool cached)
			{
				View = view;
				Width = width;
				Height = height;
				Pos = pos;
				Cached = cached;
			}

			public View View { get; }
			public int Width { get; }
			public int Height { get; }
			public int Pos { get; }
			public bool Cached { get; }
		}
	}
}
