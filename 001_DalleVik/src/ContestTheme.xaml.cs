using Xamarin.Forms;

namespace DalleVik
{
	/// <summary>
	/// The resources this theme gives the pages that use it.
	/// </summary>
	public partial class ContestTheme : ContentView
	{
		public ContestTheme()
		{
			InitializeComponent();
		}
	}
}
