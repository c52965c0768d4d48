/*
 * Page code-behind on BaseContentPage that only initializes its XAML components.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class ContestGamesPage : BaseContentPage
	{
		public ContestGamesPage()
		{
			InitializeComponent();
		}
	}
}
