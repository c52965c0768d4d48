/*
 * Exposes the API server address stored under the "apiServer" key of the application's Properties
 * dictionary, raising a change notification after each successful write.
 */
using System;
using System.ComponentModel;

namespace DalleVik
{
  public class DeveloperSettingsViewModel : BaseViewModel
  {
    public DeveloperSettingsViewModel()
    {
    }

    public string ApiServer
    {
      get
      {
        // Yields null when the key is absent or when reading fails.
        try
        {
          if (App.Current.Properties.ContainsKey("apiServer"))
            return (string)App.Current.Properties["apiServer"];
          else
            return null;
        }
        catch (Exception exception)
        {
          ExceptionHandler.HandleException(exception);
        }

        return null;
      }
      set
      {
        if (string.Equals(ApiServer, value, StringComparison.Ordinal))
          return;

        try
        {
          // A null or blank value removes the key when it is present; a failed write skips the
          // notification below.
          if (string.IsNullOrWhiteSpace(value) && App.Current.Properties.ContainsKey("apiServer"))
            App.Current.Properties.Remove("apiServer");
          else
            App.Current.Properties["apiServer"] = value;
        }
        catch (Exception exception)
        {
          ExceptionHandler.HandleException(exception);
          return;
        }

        OnPropertyChanged(new PropertyChangedEventArgs("ApiServer"));
      }
    }
  }
}
