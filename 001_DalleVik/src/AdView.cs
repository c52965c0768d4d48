/*
 * A Xamarin.Forms view with only an empty parameterless constructor.
 */
namespace DalleVik
{
    using Xamarin.Forms;

    public class AdView : View
    {
        public AdView()
        {
        }
    }
}
