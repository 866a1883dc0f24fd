/*
 * Shows an info page inside a bottom sheet dialog, so that the page's navigation button dismisses
 * the BottomSheetDialogFragment that hosts it as its parent.
 */
using System;
using Google.Android.Material.BottomSheet;
using AndroidX.Fragment.App;
using Lanmerio.Common.InfoPages;

namespace Lanmerio.Android.InfoPages
{
	using JetBrains.Annotations;

	[UsedImplicitly]
	internal class DialogInfoPageFragment : InfoPageFragment
	{
		public DialogInfoPageFragment(Func<InfoPageViewModel.Parameter, InfoPageViewModel> newViewModel): base(newViewModel)
		{
		}

		protected override void OnNavigationButtonClick()
		{
			if (ParentFragment is BottomSheetDialogFragment bottomsheetDialog)
			{
				bottomsheetDialog.Dismiss();
			}
		}
	}
}
