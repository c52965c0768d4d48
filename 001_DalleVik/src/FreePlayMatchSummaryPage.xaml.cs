/*
 * Page on BaseContentPage; the constructor just builds its markup-declared layout.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class FreePlayMatchSummaryPage : BaseContentPage
	{
		public FreePlayMatchSummaryPage()
		{
			InitializeComponent();
		}
	}
}
