/*
 * Code-behind for another BaseContentPage; its constructor only builds the XAML-declared controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalleVik
{
    public partial class AccountMessagesPage : BaseContentPage
    {
        public AccountMessagesPage()
        {
            InitializeComponent();
        }
    }
}
