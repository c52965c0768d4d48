/*
 * A BaseContentPage whose constructor loads its XAML layout and nothing more.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class BetTicketPage : BaseContentPage
	{
		public BetTicketPage()
		{
			InitializeComponent();
		}
	}
}
