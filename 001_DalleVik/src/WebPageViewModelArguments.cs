/*
 * Carries the title and the URL or HTML that WebPageViewModel displays.
 */
namespace DalleVik
{
  public class WebPageViewModelArguments
  {
    public WebPageViewModelArguments()
    {
    }

    public string Title
    {
      get;
      set;
    }

    public string Url
    {
      get;
      set;
    }

    public string Html
    {
      get;
      set;
    }
  }
}
