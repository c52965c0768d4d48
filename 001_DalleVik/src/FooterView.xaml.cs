using Xamarin.Forms;

namespace DalleVik
{
	/// <summary>
	/// The footer of the free-play and contest pages: BaseContentView loads its FooterViewModel and
	/// ties its messages to the hosting page.
	/// </summary>
	public partial class FooterView : BaseContentView
	{
		public FooterView()
		{
			InitializeComponent();
		}
	}
}
