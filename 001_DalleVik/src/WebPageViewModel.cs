/*
 * Backs a modal page that shows either a URL or raw HTML in a web view. LoadData reads a
 * WebPageViewModelArguments from Parameter and turns it into Title and WebSource, which the view
 * binds along with CancelCommand to close the modal.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
  public class WebPageViewModel : BaseViewModel
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private WebViewSource m_webSource;

    public WebPageViewModel()
    {
      try
      {
        CancelCommand = new Command(Cancel);
      }
      catch (Exception exception)
      {
        ExceptionHandler.HandleException(exception);
      }
    }

    public WebViewSource WebSource
    {
      get
      {
        return m_webSource;
      }
      set
      {
        // Compared by reference, so a new source object with the same content still raises a
        // notification.
        if (m_webSource == value)
          return;

        m_webSource = value;

        OnPropertyChanged(new PropertyChangedEventArgs("WebSource"));
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ICommand m_cancelCommand;

    public ICommand CancelCommand
    {
      get
      {
        return m_cancelCommand;
      }
      protected set
      {
        if (m_cancelCommand == value)
          return;

        m_cancelCommand = value;

        OnPropertyChanged(new PropertyChangedEventArgs("CancelCommand"));
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string m_title;

    public string Title
    {
      get
      {
        return m_title;
      }
      set
      {
        if (string.Equals(m_title, value, StringComparison.Ordinal))
          return;

        m_title = value;

        OnPropertyChanged(new PropertyChangedEventArgs("Title"));
      }
    }

    private async void Cancel()
    {
      try
      {
        PopModal();
      }
      catch (Exception exception)
      {
        ExceptionHandler.HandleException(exception);
        return;
      }
    }

    protected override async void LoadData()
    {
      try
      {
        // A Parameter that is null or not a WebPageViewModelArguments leaves Title and WebSource
        // unchanged.
        var arguments = Parameter as WebPageViewModelArguments;

        if (arguments != null)
        {
          Title = arguments.Title;

          if (!string.IsNullOrWhiteSpace(arguments.Html))
            WebSource = new HtmlWebViewSource
            {
              Html = arguments.Html
            };

          // Checked after Html, so when both values are non-blank the URL source replaces the HTML
          // one. Blank or whitespace-only values are ignored, and if both are blank WebSource
          // keeps its earlier value.
          if (!string.IsNullOrWhiteSpace(arguments.Url))
            WebSource = new UrlWebViewSource
            {
              Url = arguments.Url
            };
        }
      }
      catch (Exception exception)
      {
        ExceptionHandler.HandleException(exception);
      }
    }
  }
}
