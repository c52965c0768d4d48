/*
 * A BaseContentPage whose constructor only loads its XAML-defined layout.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class AboutPage : BaseContentPage
	{
		public AboutPage()
		{
			InitializeComponent();
		}
	}
}
