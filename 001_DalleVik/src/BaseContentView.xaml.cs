/*
 * Runs the bound view model's load command once the view is built and ties the view model's
 * message subscriptions to whether the enclosing page is showing. A one-shot timer callback does
 * the load, then walks up the parent chain to the nearest Page. It hooks that page's Appearing and
 * Disappearing events to SubscribeMessages and UnsubscribeMessages.
 */
using System;
using Xamarin.Forms;

namespace DalleVik
{
	public partial class BaseContentView : ContentView
	{
		public BaseContentView ()
		{
			InitializeComponent ();
			try{
				// Deferring to a timer callback lets the work run after the constructor has
				// returned, by which time BindingContext and Parent can have been set by XAML or
				// the caller.
				Device.StartTimer(new TimeSpan(0), () => {
					var vm = BindingContext as BaseViewModel;
					if(vm != null && vm.LoadDataCommand != null){
						vm.LoadDataCommand.Execute(null);
					}

					// The page that holds this view, which a modal page is not the navigation page's.
					Element page = Parent;
					while (page != null && !(page is Page))
						page = page.Parent;
					(page as Page).Appearing += parentAppearing;
					(page as Page).Disappearing += parentDisappearing;

					// Returning false stops the timer, so the load and the event hookup happen
					// once per view.
					return false;
				});
				
			}catch(Exception ex) {
				ExceptionHandler.HandleException(ex);
			}
		}

		public NavigationPage NavigationPage{
			get{
				try{
					return ((App)Xamarin.Forms.Application.Current).NavigationPage;
				}catch(Exception ex) {
					ExceptionHandler.HandleException(ex);
				}
				return null;
			}
		}

		protected void parentAppearing(Object sender, EventArgs e)
		{
			try{
				var vm = BindingContext as BaseViewModel;
				if(vm == null){
					return;
				}
				vm.SubscribeMessages();

			}catch(Exception ex) {
				ExceptionHandler.HandleException(ex);
			}
		}

		protected void parentDisappearing(Object sender, EventArgs e)
		{
			try{
				var vm = BindingContext as BaseViewModel;
				if(vm == null){
					return;
				}
				vm.UnsubscribeMessages();

			}catch(Exception ex) {
				ExceptionHandler.HandleException(ex);
			}
		}
	}
}
