/*
 * Derives from BaseContentPage and only loads its XAML layout when constructed.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class ErrorPage : BaseContentPage
	{
		public ErrorPage()
		{
			InitializeComponent();
		}
	}
}
