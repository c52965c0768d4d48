/*
 * Derives from BaseContentPage; the only code loads the page's markup.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class FreePlayGamesPage : BaseContentPage
	{
		public FreePlayGamesPage()
		{
			InitializeComponent();
		}
	}
}
