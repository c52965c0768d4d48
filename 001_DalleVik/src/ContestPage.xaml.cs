/*
 * Page on BaseContentPage whose construction consists of loading its XAML.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class ContestPage : BaseContentPage
	{
		public ContestPage()
		{
			InitializeComponent();
		}
	}
}
