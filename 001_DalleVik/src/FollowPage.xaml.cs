/*
 * Page on BaseContentPage whose constructor only initializes the XAML components.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class FollowPage : BaseContentPage
	{
		public FollowPage()
		{
			InitializeComponent();
		}
	}
}
