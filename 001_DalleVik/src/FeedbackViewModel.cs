/*
 * Backs a modal feedback page: the view binds CancelCommand and SubmitCommand and edits
 * FeedbackMessage, and either command can close the modal. Submit sends the message through
 * FeedbackProvider and closes only when the returned result carries no exception, so a failed send
 * leaves the page and the typed text in place.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
  public class FeedbackViewModel : BaseViewModel
  {
    public FeedbackViewModel()
    {
      // If creating a command fails, the error goes to ExceptionHandler and that command property
      // stays null.
      try
      {
        CancelCommand = new Command(Cancel);

        SubmitCommand = new Command(Submit);
      }
      catch (Exception exception)
      {
        ExceptionHandler.HandleException(exception);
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
        // Reference comparison skips the reassignment and the notification when the same command
        // is set again.
        if (m_cancelCommand == value)
          return;

        m_cancelCommand = value;

        OnPropertyChanged(new PropertyChangedEventArgs("CancelCommand"));
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ICommand m_submitCommand;

    public ICommand SubmitCommand
    {
      get
      {
        return m_submitCommand;
      }
      protected set
      {
        if (m_submitCommand == value)
          return;

        m_submitCommand = value;

        OnPropertyChanged(new PropertyChangedEventArgs("SubmitCommand"));
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string m_feedbackMessage;

    public string FeedbackMessage
    {
      get
      {
        return m_feedbackMessage;
      }
      set
      {
        if (string.Equals(m_feedbackMessage, value, StringComparison.Ordinal))
          return;

        m_feedbackMessage = value;

        OnPropertyChanged(new PropertyChangedEventArgs("FeedbackMessage"));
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

    private async void Submit()
    {
      try
      {
        var result = await FeedbackProvider.Submit(FeedbackMessage);

        // A non-null Exception marks a failed submission, and the modal then stays open with the
        // message intact.
        if (result.Exception == null)
          PopModal();
      }
      catch (Exception exception)
      {
        ExceptionHandler.HandleException(exception);
        return;
      }
    }
  }
}
