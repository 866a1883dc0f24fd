/*
 * A clickable text span that passes clicks to an optional action and draws underlined text only
 * when Underline is true, overriding whatever the base draw state set.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;

namespace Lanmerio.Android.Base
{
	public class CustomClickableSpan : ClickableSpan
	{
		private readonly Action<View> _clickAction;
		
		public CustomClickableSpan()
		{
		}
		
		public CustomClickableSpan(Action<View> clickAction)
		{
			_clickAction = clickAction;
		}

		public bool Underline
		{
			get;
			set;
		}

		public override void OnClick(View widget)
		{
			_clickAction?.Invoke(widget);
		}

		public override void UpdateDrawState(TextPaint ds)
		{
			base.UpdateDrawState(ds);
			ds.UnderlineText = Underline;
		}
	}
}
