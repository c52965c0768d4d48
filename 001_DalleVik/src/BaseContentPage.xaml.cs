/*
 * A base page that links Xamarin.Forms pages to a BaseViewModel bound as their BindingContext and
 * to the App-wide helpers. LoadData hands an optional parameter to the view model and runs its
 * LoadDataCommand. RequestDataAsync sends requests through Web.Instance and reacts to
 * authentication and network failures. The page's appearing and disappearing events switch the
 * view model's message subscriptions on and off. Almost every member catches exceptions and passes
 * them to HandleException instead of letting them reach the caller.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Toasts.Forms.Plugin.Abstractions;

namespace DalleVik
{
	public partial class BaseContentPage : ContentPage
	{
		string _theme;
		bool _isModal;
		bool _loginRequired;


		public BaseContentPage ()
		{
			InitializeComponent ();
		}

		public NavigationPage NavigationPage
		{
			get
			{
				try
				{
					// Casts Application.Current to App; if that throws, the exception is handled
					// below and the getter returns null.
					return ((App)Application.Current).NavigationPage;
				}
				catch(Exception e)
				{
					e.HandleException(); 
				}

				return null;
			}
		}


		public string Theme
		{
			get
			{
				return _theme;
			}
			set
			{
				// Ordinal comparison; an equal value, including null set over null, leaves the
				// field alone and raises no notification.
				if (String.Equals(_theme, value, StringComparison.Ordinal))
					return;
						
				_theme = value;
				OnPropertyChanged("Theme");
			}
		}


		public bool IsModal
		{
			get
			{
				return _isModal;
			}
			set
			{
				if (_isModal == value)
					return;

				_isModal = value;
				OnPropertyChanged("IsModal");
			}
		}


		public bool LoginRequired
		{
			get
			{
				return _loginRequired;
			}
			set
			{
				if (_loginRequired == value)
					return;

				_loginRequired = value;
				OnPropertyChanged("LoginRequired");
			}
		}


		public void LoadData(object parameter = null)
		{
			try
			{
				// A zero-length timer whose callback returns false runs only once, on the main
				// thread, after LoadData has already returned.
				Device.StartTimer(new TimeSpan(0), () =>
				{
					try
					{
						var viewModel = BindingContext as BaseViewModel;

						// A BindingContext that is null or not a BaseViewModel throws here, is
						// caught below, and the command never runs.
						if (viewModel == null)
							throw new NullReferenceException("BindingContext is null. Did you remember to set BaseContentPage.BindingContext in your XAML file or inherit from BaseViewModel on your view model?");

						// Parameter is set before the command executes so the command can read it.
						viewModel.Parameter = parameter;

						if (viewModel != null && viewModel.LoadDataCommand != null)
							viewModel.LoadDataCommand.Execute(null);
					}
					catch(Exception e)
					{
						e.HandleException(); 
					}

					return false;
				});
			}
			catch(Exception e)
			{
				e.HandleException(); 
			}
		}


		public async Task<RequestResult> RequestDataAsync(string path, object content = null, bool strict = false)
		{
			try
			{
				var result = await Web.Instance.RequestDataAsync(path, content, strict, true);
					
				// After returning to the root and asking for login, the same result is still
				// returned, so the caller sees the exception too.
				if (result.Exception is WebAuthenticationException)
				{
					//Stop doing whatever we were doing so we don't hit multiple authentication exceptions in a row and pop multiple login pages
					await Navigation.PopToRootAsync();

					await LoginPage.Instance.RequestLogin();
				}

				if (result.Exception is WebException)
					await ShowErrorMessage("Network Error", "Please try again");

				return result;
			}
			catch(Exception e)
			{
				e.HandleException(); 
			}

			// Reached only when an exception is caught, so callers must check for null.
			return null;
		}


		protected async Task<bool> ShowErrorMessage(string subject, string message)
		{
			try
			{
				// Each message helper forwards to App and returns false if forwarding throws.
				return await ((App)Application.Current).ShowErrorMessage(subject, message);
			}
			catch(Exception e)
			{
				e.HandleException(); 
				return false;
			}
		}


		protected async Task<bool> ShowWarningMessage(string subject, string message)
		{
			try
			{
				return await ((App)Application.Current).ShowWarningMessage(subject, message);
			}
			catch (Exception e)
			{
				e.HandleException(); 
				return false;
			}
		}


		protected async Task<bool> ShowMessage(string subject, string message, ToastNotificationType type = ToastNotificationType.Info)
		{
			try
			{
				return await ((App)Application.Current).ShowMessage(subject, message, type);
			}
			catch(Exception e)
			{
				e.HandleException(); 
				return false;
			}
		}


		protected async Task<bool> ShowMessage(string subject, string message, ToastNotificationType type, TimeSpan duration)
		{
			try
			{
				return await ((App)Application.Current).ShowMessage(subject, message, type, duration);
			}
			catch (Exception e)
			{
				e.HandleException(); 
				return false;
			}
		}


		protected override void OnAppearing()
		{
			try
			{
				var viewModel = BindingContext as BaseViewModel;

				if (viewModel == null)
					return;

				// Paired with UnsubscribeMessages in OnDisappearing, so the view model listens
				// only while the page is shown.
				viewModel.SubscribeMessages();
			}
			catch(Exception e)
			{
				e.HandleException(); 
			}
		}


		protected override void OnDisappearing()
		{
			try
			{
				var viewModel = BindingContext as BaseViewModel;

				if (viewModel == null)
					return;

				viewModel.UnsubscribeMessages();
			}
			catch(Exception e)
			{
				e.HandleException(); 
			}
		}
	}
}
