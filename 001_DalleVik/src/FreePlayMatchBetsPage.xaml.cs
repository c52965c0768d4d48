/*
 * A BaseContentPage whose construction does no more than load its XAML.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class FreePlayMatchBetsPage : BaseContentPage
	{
		public FreePlayMatchBetsPage()
		{
			InitializeComponent();
		}
	}
}
