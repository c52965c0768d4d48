/*
 * Code-behind deriving from BaseContentPage that only initializes its XAML layout.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class FreePlayYourBetsPage : BaseContentPage
	{
		public FreePlayYourBetsPage()
		{
			InitializeComponent();
		}
	}
}
