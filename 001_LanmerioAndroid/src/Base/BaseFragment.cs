/*
 * Fragment base that provides layout inflation and navigation within the parent fragment manager.
 * Each NavigateTo overload goes through one transaction helper. The helper hides this fragment,
 * then either replaces it or adds the target beside it, with the parameter packed by ToNavBundle,
 * and records the step on the back stack. The async variants first await the parent fragment
 * manager, so they can be called before the fragment is attached. Show and ShowAsync create dialog
 * fragments through the FragmentFactory resolved from DI and show them in the child fragment
 * manager.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.DependencyInjection;
using DryIoc;
using System.Threading.Tasks;

namespace Lanmerio.Android.Base;

internal abstract class BaseFragment : Fragment
{
	protected abstract int LayoutId { get; }

	/// <summary>
	/// A new binding for the caller to fill and dispose.
	/// </summary>
	protected EBind.EBinding Bind => new EBind.EBinding();

	/// <summary>
	/// The parent fragment as the type this fragment expects its host to be.
	/// </summary>
	protected TParent RequireParentFragment<TParent>() => (TParent)(object)RequireParentFragment();

	/// <summary>
	/// The parent fragment manager, once this fragment is attached and created.
	/// </summary>
	public Task<FragmentManager> GetParentFragmentManagerAsync() => LifecycleAwaitExtensions.GetParentFragmentManagerAsync(this);

	public Task PopBackStackAsync() => LifecycleAwaitExtensions.PopBackStackAsync(this);
	public Task PopBackStackAsync(int popTo) => LifecycleAwaitExtensions.PopBackStackAsync(this, popTo);

	public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	{
		return inflater.Inflate(LayoutId, container, false);
	}

	public void NavigateTo<TFragment>() where TFragment : Fragment
	{
		CommitFragmentTransaction<TFragment, object>(null, add: false);
	}
	public void NavigateTo<TFragment>(bool add) where TFragment : Fragment
	{
		CommitFragmentTransaction<TFragment, object>(null, add);
	}

	public void NavigateTo<TFragment, TParameter>(TParameter parameter) where TFragment : Fragment where TParameter : class
	{
		CommitFragmentTransaction<TFragment, TParameter>(parameter, add: false);
	}

	public void NavigateTo<TFragment, TParameter>(TParameter parameter, bool add) where TFragment : Fragment where TParameter : class
	{
		CommitFragmentTransaction<TFragment, TParameter>(parameter, add);
	}

	/// <summary>
	/// ParentFragmentManager is read synchronously, so these overloads need the fragment to be
	/// attached already; Commit schedules the transaction rather than running it at once.
	/// </summary>
	void CommitFragmentTransaction<TFragment, TParameter>(TParameter parameter, bool add = false) where TFragment : Fragment where TParameter : class
	{
		var transition = ParentFragmentManager.BeginTransaction();
		transition.Hide(this);
		if (!add)
			transition.Replace<TFragment>(this, parameter?.ToNavBundle(), default, default);
		else
			transition.Add<TFragment>(this, parameter?.ToNavBundle(), default, default);
		// Popping this back stack entry reverses both the hide and the replace or add, which shows
		// this fragment again.
		transition.AddToBackStack(null);
		transition.Commit();
	}

	public Task NavigateToAsync<TFragment>() where TFragment : Fragment
	{
		return CommitFragmentTransactionAsync<TFragment, object>(null, false);
	}

	public Task NavigateToAsync<TFragment>(bool add) where TFragment : Fragment
	{
		return CommitFragmentTransactionAsync<TFragment, object>(null, add);
	}

	public Task NavigateToAsync<TFragment, TParameter>(TParameter parameter) where TFragment : Fragment where TParameter : class
	{
		return CommitFragmentTransactionAsync<TFragment, TParameter>(parameter, false);
	}

	public Task NavigateToAsync<TFragment, TParameter>(TParameter parameter, bool add) where TFragment : Fragment where TParameter : class
	{
		return CommitFragmentTransactionAsync<TFragment, TParameter>(parameter, add);
	}

	/// <summary>
	/// The returned task completes once Commit has scheduled the transaction, not when the target
	/// fragment is shown.
	/// </summary>
	async Task CommitFragmentTransactionAsync<TFragment, TParameter>(TParameter parameter, bool add = false) where TFragment : Fragment where TParameter : class
	{

		var parentFragmentManager = await GetParentFragmentManagerAsync();

		var transition = parentFragmentManager.BeginTransaction();
		transition.Hide(this);
		if (!add)
			transition.Replace<TFragment>(this, parameter?.ToNavBundle(), default, default);
		else
			transition.Add<TFragment>(this, parameter?.ToNavBundle(), default, default);
		transition.AddToBackStack(null);
		transition.Commit();
	}

	protected TFragment Show<TFragment>() where TFragment : DialogFragment
	{
		return Show<TFragment, object>(null);
	}

	protected TFragment Show<TFragment, TParameter>(TParameter parameter) where TFragment : DialogFragment
	{
		// Dialogs are created through the resolved FragmentFactory rather than a constructor call;
		// a null parameter leaves Arguments unset.
		var dialog = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<FragmentFactory>().Instantiate<TFragment>();

		if (parameter != null)
		{
			dialog.Arguments = parameter.ToNavBundle();
		}

		// Showing in ChildFragmentManager ties the dialog to this fragment, and the null tag means
		// it cannot be found by tag later.
		dialog.Show(ChildFragmentManager, null);

		return dialog;
	}

	protected Task<TFragment> ShowAsync<TFragment>() where TFragment : DialogFragment
	{
		return ShowAsync<TFragment, object>(null);
	}

	protected async Task<TFragment> ShowAsync<TFragment, TParameter>(TParameter parameter) where TFragment : DialogFragment
	{
		// Waits until the activity is resumed before showing, because Show commits a transaction,
		// and a commit fails once the activity's state has been saved.
		await Activity.WaitForStateAsync(AndroidX.Lifecycle.Lifecycle.State.Resumed);

		var dialog = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<FragmentFactory>().Instantiate<TFragment>();

		if (parameter != null)
		{
			dialog.Arguments = parameter.ToNavBundle();
		}

		dialog.Show(ChildFragmentManager, null);

		return dialog;
	}
}
