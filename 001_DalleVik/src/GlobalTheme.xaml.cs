using Xamarin.Forms;

namespace DalleVik
{
	/// <summary>
	/// The resources this theme gives the pages that use it.
	/// </summary>
	public partial class GlobalTheme : ContentView
	{
		public GlobalTheme()
		{
			InitializeComponent();
		}
	}
}
