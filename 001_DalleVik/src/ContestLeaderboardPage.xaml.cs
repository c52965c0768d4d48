/*
 * A BaseContentPage; its constructor only builds the elements its XAML declares.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class ContestLeaderboardPage : BaseContentPage
	{
		public ContestLeaderboardPage()
		{
			InitializeComponent();
		}
	}
}
