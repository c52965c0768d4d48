using Xamarin.Forms;

namespace DalleVik
{
	public partial class FreePlayLeaderboardPage : BaseContentPage
	{
		/// <summary>
		/// Behaviour comes from BaseContentPage; the XAML declares the content and its view model.
		/// </summary>
		public FreePlayLeaderboardPage()
		{
			InitializeComponent();
		}
	}
}
