/*
 * Code-behind for the developer settings page, loading its XAML at runtime instead of precompiling
 * it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalleVik
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DeveloperSettingsPage : BaseContentPage
    {
        public DeveloperSettingsPage()
        {
            this.InitializeComponent();
        }
    }
}
