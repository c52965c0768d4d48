/*
 * A BaseContentPage whose only code loads its XAML layout in the constructor.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class SignUpPage : BaseContentPage
	{
		public SignUpPage()
		{
			InitializeComponent();
		}
	}
}
