/*
 * Code-behind for a BaseContentPage; construction does nothing but load XAML.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class BetPage : BaseContentPage
	{
		public BetPage()
		{
			InitializeComponent();
		}
	}
}
