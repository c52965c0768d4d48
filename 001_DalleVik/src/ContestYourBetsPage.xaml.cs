/*
 * Page code-behind on BaseContentPage; its layout comes entirely from XAML.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class ContestYourBetsPage : BaseContentPage
	{
		public ContestYourBetsPage()
		{
			InitializeComponent();
		}
	}
}
