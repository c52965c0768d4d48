/*
 * Code-behind for a BaseContentPage whose constructor only loads the page's XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalleVik
{
    public partial class AccountMessagePage : BaseContentPage
    {
        public AccountMessagePage()
        {
            InitializeComponent();
        }
    }
}
