/*
 * Code-behind for a BaseContentPage that just loads its XAML on construction.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class ForgotPasswordPage : BaseContentPage
	{
		public ForgotPasswordPage()
		{
			InitializeComponent();
		}
	}
}
