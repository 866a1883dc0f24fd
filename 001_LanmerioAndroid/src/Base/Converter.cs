/*
 * Static helpers that map bools, nullable bools, enums and strings to view visibility, and convert
 * between sp, dp and pixels using the application display metrics.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;

namespace Lanmerio.Android.Base
{
	internal static class Converter
	{
		public static ViewStates BoolToVisible(this bool value)
		{
			return value ? ViewStates.Visible : ViewStates.Gone;
		}

		public static bool VisibilityToBool(ViewStates value)
		{
			// Has no default arm, so a value outside the three listed throws.
			return value switch
			{
				ViewStates.Visible => true,
				ViewStates.Invisible => false,
				ViewStates.Gone => false
			};
		}

		public static ViewStates BoolToVisible(this bool? value)
		{
			return value.HasValue && value.Value ? ViewStates.Visible : ViewStates.Gone;
		}

		public static ViewStates BoolToInvisibleVisibility(this bool value)
		{
			return value ? ViewStates.Visible : ViewStates.Invisible;
		}

		public static int BoolToInts(bool value, int positiveInt, int negativeInt)
		{
			return value ? positiveInt : negativeInt;
		}

		public static ViewStates EnumToVisible<TEnum>(TEnum value, TEnum visibleFlag) where TEnum : Enum
		{
			// Exact equality, not a flag test: a combined value that merely contains visibleFlag
			// gives Gone.
			return EqualityComparer<TEnum>.Default.Equals(value, visibleFlag) ? ViewStates.Visible : ViewStates.Gone;
		}

		public static ViewStates StringToVisibility(string value)
		{
			return !string.IsNullOrWhiteSpace(value) ? ViewStates.Visible : ViewStates.Gone;
		}

		public static int SpToPx(float spValue)
		{
			var scale = Application.Context.Resources.DisplayMetrics.ScaledDensity;
			// Adding 0.5 before truncation rounds to nearest: 14 sp at scale 2.625 is 36.75, plus
			// 0.5 gives 37.
			return (int) (spValue * scale + 0.5f);
		}

		public static int DpToPx(this float dpValue)
		{
			var scale = Application.Context.Resources.DisplayMetrics.Density;
			return (int) (dpValue * scale + 0.5f);
		}

		public static int PxToDp(this float pxValue)
		{
			// Truncates without rounding: 100 px at density 2.625 is 38.09, giving 38.
			return (int) (pxValue / Application.Context.Resources.DisplayMetrics.Density);
		}

		public static int DpToPx(this int dpValue) => DpToPx((float) dpValue);

		public static int PxToDp(this int pxValue) => PxToDp((float) pxValue);
	}
}
