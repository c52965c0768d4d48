/*
 * Provides a base view model for Xamarin.Forms pages. It raises PropertyChanged for bindable state
 * such as busy, refreshing, loading message and a free parameter. It exposes bindable commands
 * wired to overridable load, reload, search and modal-close methods. It also wraps navigation,
 * alerts, action sheets and toast messages around the App's NavigationPage. The constructor
 * creates the commands and subscribes to login-finished messages so IsAuthenticated bindings
 * refresh. Many members catch exceptions, pass them to ExceptionHandler.HandleException and return
 * a fallback such as false, null or a default color instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Input;
using Xamarin.Forms;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using Toasts.Forms.Plugin.Abstractions;
using System.Threading.Tasks;

namespace DalleVik
{
	/// <summary>
	/// Implements INotifyPropertyChanged so XAML bindings on derived pages re-read properties
	/// whenever OnPropertyChanged is raised.
	/// </summary>
	public class BaseViewModel : INotifyPropertyChanged
	{
		public BaseViewModel()
		{
		    try
		    {
                // Each command wraps a delegate to a virtual method, so when a derived class
                // overrides LoadData or the others, executing the command runs the override.
                this.LoadDataCommand = new Command(this.LoadData);
		        this.LoadMoreDataCommand = new Command(this.LoadMoreData);
		        this.ReloadDataCommand = new Command(this.ReloadData);
		        this.SearchDataCommand = new Command(this.SearchData);
		        this.PopModalCommand= new Command(this.PopModal);

		        // Registers this instance as the subscriber; LoginFinished is the callback that
		        // refreshes IsAuthenticated bindings after a login attempt.
		        Messages.LoginFinishedSubscribe(
		            this,
                    this.LoginFinished);
		    }
		    catch (Exception ex)
		    {
		                ExceptionHandler.HandleException(ex);
		    }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]  // yes transaparent
		ICommand popModalCommand;
		/// <summary>
		/// The setter is protected so only derived view models can swap the command; assigning the
		/// same instance again raises no event.
		/// </summary>
		public ICommand PopModalCommand
		{
			get
			{
				return popModalCommand;
			}
			protected set
			{
				if (popModalCommand == value)
				{
					return;
				}
				popModalCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs("PopModalCommand"));
			}
		}

		/// <summary>
		/// Has no backing field or setter: the value is read from Web.Instance on every get, so
		/// bindings only update when LoginFinished raises the change.
		/// </summary>
		public bool IsAuthenticated
		{
			get
			{
			    try
			    {
                    return Web.Instance.Authenticated;
                }
			    catch (Exception ex)
			    {
                    ExceptionHandler.HandleException(ex);
			    }
			    return false;
			}
		}

		/// <summary>
		/// isBusy and isNotBusy are kept as opposites; isNotBusy starts true to match isBusy
		/// starting false.
		/// </summary>
		private bool isBusy;
		private bool isNotBusy = true;
		public bool IsBusy
		{
			get
			{
			    try
			    {
                    return this.isBusy;
                }
			    catch (Exception ex)
			    {
                    ExceptionHandler.HandleException(ex);
			    }
			    return false;
			}
			set
			{
			    try
			    {
				    // Returning early on an unchanged value keeps bindings from being notified
				    // when nothing changed.
				    if (this.isBusy == value) return;
				    this.isBusy = value;
				    this.OnPropertyChanged(new PropertyChangedEventArgs("IsBusy"));
				    this.OnPropertyChanged(new PropertyChangedEventArgs("IsBusy"));
				    // The mirror field is written directly rather than through IsNotBusy, so the
				    // two setters never call each other. Example: setting IsBusy to true leaves
				    // isBusy true and isNotBusy false, and notifies both IsBusy and IsNotBusy.
				    this.isNotBusy = !this.isBusy;
				    this.OnPropertyChanged(new PropertyChangedEventArgs("IsNotBusy"));
                }
			    catch (Exception ex)
			    {
			        ExceptionHandler.HandleException(ex);
			    }
			}
		}

		public bool IsNotBusy
		{
			get
			{
			    try
			    {
                    return this.isNotBusy;
                }
			    catch (Exception ex)
			    {
			        ExceptionHandler.HandleException(ex);
			    }
			    return true;
			}
			set
			{
			    try
			    {
				    // Same pattern as IsBusy in reverse: setting IsNotBusy to false makes isBusy
				    // true and notifies both properties.
				    if (this.isNotBusy == value) return;
				    this.isNotBusy = value;
				    this.OnPropertyChanged(new PropertyChangedEventArgs("IsNotBusy"));
				    this.OnPropertyChanged(new PropertyChangedEventArgs("IsNotBusy"));
				    this.isBusy = !this.isNotBusy;
				    this.OnPropertyChanged(new PropertyChangedEventArgs("IsBusy"));
                } 
			    catch (Exception ex)
			    {
			        ExceptionHandler.HandleException(ex);
			    }
			}
		}

		/// <summary>
		/// Starts as an empty string; the getter returns null only if an exception is caught.
		/// </summary>
		private string loadingMessage = string.Empty;
		public string LoadingMessage
		{
			get
			{
			    try
			    {
                    return this.loadingMessage;
			    }
			    catch (Exception ex)
			    {
			        ExceptionHandler.HandleException(ex);
			    }
			    return null;
			}
			set
			{
			    try
			    {
				    // String == compares by value, so assigning equal text raises no event.
				    if (this.loadingMessage == value) return;
				    this.loadingMessage = value;
				    this.OnPropertyChanged(new PropertyChangedEventArgs("LoadingMessage"));
				    this.OnPropertyChanged(new PropertyChangedEventArgs("LoadingMessage"));
                }
			    catch (Exception ex)
			    {
			        ExceptionHandler.HandleException(ex);
			    }
			}
		}

		private bool isRefreshing;
		public bool IsRefreshing
		{
			get
			{
			    try
			    {
                    return this.isRefreshing;
                }
			    catch (Exception ex)
			    {
			        ExceptionHandler.HandleException(ex);
			    }
			    return false;
			}
			set
			{
			    try
			    {
                    if (this.isRefreshing == value) return;
				    this.isRefreshing = value;
				    this.OnPropertyChanged(new PropertyChangedEventArgs("IsRefreshing"));
				    this.OnPropertyChanged(new PropertyChangedEventArgs("IsRefreshing"));
                } 
			    catch (Exception ex)
			    {
			        ExceptionHandler.HandleException(ex);
			    }
			}
		}

        /// <summary>
        /// Static cache shared by every view model instance: the style lookup runs once, on the
        /// first read, and later reads return the cached color.
        /// </summary>
        static Color? labelTextColor;
        public Color LabelTextColor
		{
			get
			{
			    try
			    {
			        if (!labelTextColor.HasValue)
			        {
                        // Uses the TextColor setter of an application Style keyed by the Label
                        // type name, or Color.Red when no such style or setter exists; Color.Black
                        // is returned only when an exception is caught.
                        labelTextColor = GetStyle(typeof(Label), "TextColor", Color.Red);
                    }
			        return labelTextColor.Value;
			    }
			    catch (Exception ex)
			    {
			        ExceptionHandler.HandleException(ex);
			    }
			    return Color.Black;
			}
		}

        /// <summary>
        /// Cached once for all instances, like labelTextColor.
        /// </summary>
        static Color? labelBackgroundColor;
		public Color LabelBackgroundColor
		{
			get
			{
			    try
			    {
			        if (!labelBackgroundColor.HasValue)
			        {
                        // Looks up the BackgroundColor setter in the same Label style, with the
                        // same Color.Red and Color.Black fallbacks.
                        labelBackgroundColor = GetStyle(typeof(Label), "BackgroundColor", Color.Red);
                    }
			        return labelBackgroundColor.Value;
			    }
			    catch (Exception ex)
			    {
			        ExceptionHandler.HandleException(ex);
			    }
			    return Color.Black;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]  // yes transaparent
		ICommand loadDataCommand;
		public ICommand LoadDataCommand
		{
			get
			{
				return loadDataCommand;
			}
			protected set
			{
				if (loadDataCommand == value)
				{
					return;
				}
				loadDataCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs("LoadDataCommand"));
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]  // yes transaparent
		ICommand loadMoreDataCommand;
		public ICommand LoadMoreDataCommand
		{
			get
			{
				return loadMoreDataCommand;
			}
			protected set
			{
				if (loadMoreDataCommand == value)
				{
					return;
				}
				loadMoreDataCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs("LoadMoreDataCommand"));
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]  // yes transaparent
		ICommand reloadDataCommand;
		public ICommand ReloadDataCommand
		{
			get
			{
				return reloadDataCommand;
			}
			protected set
			{
				if (reloadDataCommand == value)
				{
					return;
				}
				reloadDataCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs("ReloadDataCommand"));
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]  // yes transaparent
		ICommand searchDataCommand;
		public ICommand SearchDataCommand
		{
			get
			{
				return searchDataCommand;
			}
			protected set
			{
				if (searchDataCommand == value)
				{
					return;
				}
				searchDataCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs("SearchDataCommand"));
			}
		}

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]  // yes transaparent
        object parameter;
        /// <summary>
        /// A general-purpose value that a page can hand to its view model.
        /// </summary>
        public object Parameter
        {
            get
            {
                return this.parameter;
            }
            set
            {
                // Object.Equals handles null on either side and compares boxed values by value, so
                // setting 5 while 5 is already held raises no event.
                if (Object.Equals(this.parameter, value))
                {
                    return;
                }
                this.parameter = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Parameter"));
            }
        }

	    /// <summary>
	    /// Both arguments are ignored; the only effect is to make bindings re-read IsAuthenticated
	    /// from Web.Instance.
	    /// </summary>
	    private void LoginFinished(object requester, bool authenticated)
	    {
	        try
	        {
	            this.OnPropertyChanged(new PropertyChangedEventArgs("IsAuthenticated"));
	        }
	        catch (Exception ex)
	        {
	            ExceptionHandler.HandleException(ex);
	        }
	    }

        public NavigationPage NavigationPage
        {
            get
            {
                try
                {
                    // Casts Application.Current to App on every read; if that fails, the exception
                    // is handled and null is returned.
                    return ((App)Xamarin.Forms.Application.Current).NavigationPage;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return null;
            }
        }

	    /// <summary>
	    /// CallerMemberName lets a property setter call OnPropertyChanged() with no argument and
	    /// still report its own name.
	    /// </summary>
	    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
		    this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

	    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
		    try
		    {
                // The null-conditional call means nothing happens when no binding has subscribed.
                this.PropertyChanged?.Invoke(this, e);
            }
		    catch (Exception ex)
		    {
		        ExceptionHandler.HandleException(ex);
		    }
		}

		protected void SetProperty(String propertyName, Object newValue)
		{
		    try
		    {
				// Looks up the property by name via reflection; GetRuntimeProperty returns null
				// for an unknown name, so SetValue then throws and control goes to the catch
				// block.
				var propertyInfo = this.GetType().GetRuntimeProperty(propertyName);
				propertyInfo.SetValue (this, newValue);
				this.OnPropertyChanged (new PropertyChangedEventArgs(propertyName));
            }
		    catch (Exception ex)
		    {
		        ExceptionHandler.HandleException(ex);
		    }
		}

		/// <summary>
		/// async void so it can be the Action target of PopModalCommand; because no caller can
		/// await it, errors must be caught here.
		/// </summary>
		protected async void PopModal()
		{
			try
			{
				await this.NavigationPage.Navigation.PopModalAsync();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

	    protected async void NavigateBackwards()
	    {
	        try
	        {
                // The modal is closed first, then PopAsync acts on the NavigationPage's own stack,
                // never on the modal stack.
                if (this.NavigationPage.Navigation.ModalStack.Any()) await this.NavigationPage.Navigation.PopModalAsync();  // Optionally close any modal windows first as list is meant to be flat not hierarchal.

                // Passing false pops the page without animation.
                await this.NavigationPage.Navigation.PopAsync(false);  // Return to the List after viewing details.
            }
            catch (Exception ex)
	        {
	            ExceptionHandler.HandleException(ex);
	        }
        }

        /// <summary>
        /// Shows the validation message with a single OK button; because accept is null, this goes
        /// through the one-button branch and always yields false.
        /// </summary>
        protected async Task<bool> DisplayAlert(WebValidationException exception)
        {
            try
            {
                return await DisplayAlert(null, exception.Message, null, "OK");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return false;
        }

        /// <summary>
        /// With an accept label a two-button dialog is shown, returning true when accept is tapped
        /// and false for cancel. Otherwise a one-button dialog labelled with cancel is shown.
        /// Example: DisplayAlert("Delete", "Sure?", "Yes", "No") returns true on Yes.
        /// </summary>
        protected async Task<bool> DisplayAlert(string title = null, string message = null, string accept=null, string cancel = null)
        {
            try
            {
                if (accept != null)
                {
                    return await this.NavigationPage.DisplayAlert(title, message, accept, cancel);
                }
                else
                {
                    await this.NavigationPage.DisplayAlert(title, message, cancel);
                    return false;  // Only being asked to cancel.
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return false;
        }

        protected async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            try
            {
                // Get compatible page tyoe that works in Xamarin and Windows.
                Page page = this.NavigationPage;
                // When any modal is open the sheet is shown on the top page of the modal stack
                // rather than the NavigationPage, so it is not drawn behind the modal.
                if (this.NavigationPage.Navigation.ModalStack.Any()) page = this.NavigationPage.Navigation.ModalStack.Last();

                // Returns the text of the tapped button; null is returned only when an exception
                // is caught.
                return await page.DisplayActionSheet(title, cancel, destruction, buttons);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return null;
        }

        protected async Task<bool> ShowErrorMessage(string subject, string message)
        {
            try
            {
                // Delegates to App; false is returned only when an exception is caught.
                return await ((App)Xamarin.Forms.Application.Current).ShowErrorMessage(subject, message);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return false;
        }

        protected async Task<bool> ShowWarningMessage(string subject, string message)
        {
            try
            {
                // Same delegation as ShowErrorMessage, using App.ShowWarningMessage.
                return await ((App)Xamarin.Forms.Application.Current).ShowWarningMessage(subject, message);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return false;
        }

        protected async Task<bool> ShowMessage(string subject, string message, ToastNotificationType type=ToastNotificationType.Info)
        {
            try
            {
                // Defaults to an Info toast; the result comes from App.ShowMessage, with false
                // when an exception is caught.
                return await ((App)Xamarin.Forms.Application.Current).ShowMessage(subject, message, type);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return false;
        }

        protected async Task<bool> ShowMessage(string subject, string message, ToastNotificationType type, TimeSpan duration)
        {
            try
            {
                // Same as the other overload but passes an explicit display duration through to
                // App.
                return await ((App)Xamarin.Forms.Application.Current).ShowMessage(subject, message, type, duration);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return false;
        }
        /// <summary>
        /// The resource key is controlType.ToString(), the full type name such as
        /// Xamarin.Forms.Label. The first setter whose property name matches is cast to T. A
        /// missing style or setter yields defaultValue; a failing cast is caught and yields
        /// default(T) instead.
        /// </summary>
        public static T GetStyle<T> (Type controlType, string propertyName, T defaultValue = default(T))
        {
            try
            {
                string typeName = controlType.ToString ();
                object result;
                if ((Xamarin.Forms.Application.Current.Resources != null) &&
                    Xamarin.Forms.Application.Current.Resources.TryGetValue (typeName, out result)) {
                    var appStyle = result as Style;
                    if (appStyle != null) {
                        foreach (var setter in appStyle.Setters) {
                            if (setter.Property.PropertyName == propertyName) {
                                return (T)setter.Value;
                            }
                        }
                    }
                }
                return defaultValue;
            }
            catch (Exception ex)
            {
                    ExceptionHandler.HandleException(ex);
            }
            return default(T);
        }

        public string GetImageUrl (string imageFileName)
        {
            try
            {
                // Delegates file-name-to-URL resolution to App; null is returned only when an
                // exception is caught.
                return ((App)Xamarin.Forms.Application.Current).GetImageUrl(imageFileName);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return null;
        }

        /// <summary>
        /// Lets derived view models route errors to the same handler without referring to
        /// ExceptionHandler themselves.
        /// </summary>
        protected void HandleException(Exception ex)
        {
            ExceptionHandler.HandleException (ex);
        }

        /// <summary>
        /// Target of LoadDataCommand; the base body is empty, so executing the command does nothing
        /// unless a derived class overrides it.
        /// </summary>
        protected virtual async void LoadData()
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Target of LoadMoreDataCommand; empty in the base class.
        /// </summary>
        protected virtual async void LoadMoreData()
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Target of ReloadDataCommand; empty in the base class.
        /// </summary>
        protected virtual async void ReloadData()
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Target of SearchDataCommand; empty in the base class.
        /// </summary>
        protected virtual async void SearchData()
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Hook for derived view models to register their own message subscriptions; the base does
        /// nothing.
        /// </summary>
        public virtual async void SubscribeMessages() 
        {
        }

        /// <summary>
        /// Counterpart to SubscribeMessages for removing subscriptions; the base does nothing.
        /// </summary>
        public virtual async void UnsubscribeMessages()
        {
        }
    }
}
