using Xamarin.Forms;

namespace DalleVik
{
	public partial class FreePlayLeaderboardPage : BaseContentPage
	{
		/// <summary>
		/// Behaviour comes from BaseContentPage; the XAML declares no content.
		/// </summary>
		public FreePlayLeaderboardPage()
		{
			InitializeComponent();
		}
	}
}
