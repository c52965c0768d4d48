/*
 * Page code-behind on BaseContentPage; construction just builds the XAML layout.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class AccountSettingsPage : BaseContentPage
	{
		public AccountSettingsPage()
		{
			InitializeComponent();
		}
	}
}
