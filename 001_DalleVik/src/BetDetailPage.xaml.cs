/*
 * Page on BaseContentPage; the constructor builds the layout its XAML declares.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class BetDetailPage : BaseContentPage
	{
		public BetDetailPage()
		{
			InitializeComponent();
		}
	}
}
