/*
 * Code-behind deriving from BaseContentPage; the constructor only loads its layout.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class ContestPrizesPage : BaseContentPage
	{
		public ContestPrizesPage()
		{
			InitializeComponent();
		}
	}
}
