/*
 * A host exposes a settable navigation provider, which pushes a Xamarin.Forms page with its
 * view-model request and pops a view model.
 */
using MvvmCross.Core.ViewModels;
using System.Reactive.Subjects;
using Xamarin.Forms;
using Android.App;

namespace AlvoNia.Helpers
{
	public interface IMvxPageNavigationHost
	{
		IMvxPageNavigationProvider NavigationProvider { get; set; }
	}

	public interface IMvxPageNavigationProvider
	{
		void Push (Page page, MvxViewModelRequest request);

		void Pop(IMvxViewModel toClose);
	}
}
