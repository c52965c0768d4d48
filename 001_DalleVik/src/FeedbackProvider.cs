using System.Threading.Tasks;

namespace DalleVik
{
  /// <summary>
  /// Sends the user's feedback to the server.
  /// </summary>
  public static class FeedbackProvider
  {
    /// <summary>
    /// Not strict: a failure comes back in the result's Exception instead of being thrown.
    /// </summary>
    public static async Task<RequestResult> Submit(string message)
    {
      return await Web.Instance.RequestDataAsync("submit-feedback", new { message }, false, true);
    }
  }
}
