/*
 * A BaseContentPage whose constructor builds the layout declared in its XAML.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class FreePlayActivityPage : BaseContentPage
	{
		public FreePlayActivityPage()
		{
			InitializeComponent();
		}
	}
}
