/*
 * Starts the app and routes page navigation. The constructor installs the global theme, makes sure
 * a shared BetTicket exists, subscribes to page-request messages and makes a loaded HomePage the
 * root of a navigation stack. Each request goes to RequestPage. It builds the page by reflection
 * and sends it to the shared login modal when the page can't be built or needs a login that Web
 * lacks. Otherwise it copies the page's theme over its resources, loads the parameter and pushes
 * the page. Helpers build server and image URLs and show toast messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using Toasts.Forms.Plugin.Abstractions;

namespace DalleVik
{
    public class App : Application
    {
        private Workers workers;
        /// <summary>
        /// Each theme dictionary is built once per App and copied key by key into pages in
        /// RequestPage.
        /// </summary>
        private ResourceDictionary freePlayTheme = new FreePlayTheme().Resources;
        private ResourceDictionary contestTheme = new ContestTheme().Resources;
        private ResourceDictionary lightTheme = new LightTheme().Resources;
        
        public App ()
		{
            // This is set before the home page is created, so app-level resources exist when that
            // page is built.
            Resources = new GlobalTheme().Resources;

            workers = Workers.Instance;

            // An existing ticket is kept, and a new one is made only when none is set.
            if (BetTicket.Instance == null)
            {
                BetTicket.Instance = new BetTicket();
            }
            // All page navigation arrives as messages handled by RequestPage below.
            Messages.RequestPageSubscribe(this, RequestPage);

            HomePage homePage = new HomePage();
            homePage.LoadData(null);
            NavigationPage navigationPage = new NavigationPage(homePage);
            MainPage = navigationPage;
        }

        public NavigationPage NavigationPage
        {
            get
            {
                // The cast holds because the constructor sets a NavigationPage as MainPage.
                return (NavigationPage)Application.Current.MainPage;
            }
        }

        public string BaseUrl
        {
            get
            {
                try
                {
                    // The developer settings' API server wins over the built-in address.
                    if (Properties.ContainsKey("apiServer"))
                        return (string)Properties["apiServer"];

                    string baseUrl = "https://dallevik.example/";
                    return baseUrl;
                }
                catch (Exception ex)
                {
                    // On failure the error goes to ExceptionHandler and the property returns null.
                    ExceptionHandler.HandleException(ex);
                }

                return null;
            }
        }

        public string GetImageUrl(string imageFileName)
        {
            try
            {
                // Leading slashes are stripped so only one slash joins the parts, e.g. "/a.png"
                // becomes "a.png" after the base. A null name throws inside the try, and the
                // method yields null.
                return "https://cdn.example/" + imageFileName.TrimStart('/');
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return null;
        }

        public string GetProfilePhotoUrl(string photoFileName)
        {
            try
            {
                // A null file name falls back to the generic photo in the same profile_pics
                // folder.
                return GetImageUrl("profile_pics/" + (photoFileName ?? "generic_profile_photo.png"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return null;
        }

        private void RequestPage(object requester, RequestPageArgs args)
        {
            try
            {
                NavigationPage navigationPage = NavigationPage;

                Type pageType = args.Type;

                BaseContentPage baseContentPage = null;

                bool isModal = false;

                // LoginPage uses one shared instance, so it isn't built here. Leaving the page
                // null sends it into the login branch below, and so does a type that isn't a
                // BaseContentPage.
                if (pageType != typeof(LoginPage))
                {
                    baseContentPage = Activator.CreateInstance(pageType) as BaseContentPage;
                }

                // Requests go to login when no page was built or the page needs a login Web hasn't
                // made. UpgradePage requests skip this redirect.
                if (baseContentPage == null || (baseContentPage.LoginRequired && !Web.Instance.Authenticated))
                {
                    if (pageType != typeof(UpgradePage))
                    {
                        // The stack is cleared back to home first. Login is pushed only if it
                        // isn't already on the modal stack, so repeated requests don't stack it
                        // twice.
                        navigationPage.Navigation.PopToRootAsync(false);
                        if (!navigationPage.Navigation.ModalStack.Contains(LoginPage.Instance))
                        {
                            LoginPage.Instance.LoadData(null);
                            navigationPage.Navigation.PushModalAsync(LoginPage.Instance);
                        }
                        return;
                    }
                }

                // The theme is matched by exact string, and other values leave the page resources
                // as they are. Each key is removed before it is added because Add throws on an
                // existing key, so theme values replace the page's own.
                if (baseContentPage.Theme == "FreePlay")
                {
                    foreach (string key in freePlayTheme.Keys)
                    {
                        baseContentPage.Resources.Remove(key);
                        baseContentPage.Resources.Add(key, freePlayTheme[key]);
                    }
                }
                else if (baseContentPage.Theme == "Contest")
                {
                    foreach (string key in contestTheme.Keys)
                    {
                        baseContentPage.Resources.Remove(key);
                        baseContentPage.Resources.Add(key, contestTheme[key]);
                    }
                }
                else if (baseContentPage.Theme == "Light")
                {
                    foreach (string key in lightTheme.Keys)
                    {
                        baseContentPage.Resources.Remove(key);
                        baseContentPage.Resources.Add(key, lightTheme[key]);
                    }
                }

                isModal = baseContentPage.IsModal;

                // The parameter is loaded before the push, so the page has its data when it
                // appears.
                baseContentPage.LoadData(args.Parameter);

                if (isModal)
                {
                    navigationPage.Navigation.PushModalAsync(baseContentPage);
                }
                else
                {
                    NavigationPage.PushAsync(baseContentPage);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            if (!Web.Instance.RememberPassword)
            {
                // Going to sleep drops the stored password unless the user chose to remember it.
                Web.Instance.Password = null;
            }
        }
        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        public async Task<bool> ShowErrorMessage(string subject, string message)
        {
            return await ShowMessage(subject, message, ToastNotificationType.Error);
        }

        public async Task<bool> ShowWarningMessage(string subject, string message)
        {
            return await ShowMessage(subject, message, ToastNotificationType.Warning);
        }

        public async Task<bool> ShowMessage(string subject, string message, ToastNotificationType type = ToastNotificationType.Info)
        {
            // The default toast lasts two seconds.
            TimeSpan duration = new TimeSpan(0, 0, 2);
            return await ShowMessage(subject, message, type, duration);
        }

        public async Task<bool> ShowMessage(string subject, string message, ToastNotificationType type, TimeSpan duration)
        {
            // The notificator is resolved on each call, and its Notify result is returned as is.
            var notificator = DependencyService.Get<IToastNotificator>();

            return await notificator.Notify(type, subject, message, duration, null);
        }
    }
}
