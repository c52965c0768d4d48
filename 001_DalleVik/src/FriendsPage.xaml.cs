/*
 * A BaseContentPage; its constructor loads the XAML layout and adds nothing.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class FriendsPage : BaseContentPage
	{
		public FriendsPage()
		{
			InitializeComponent();
		}
	}
}
