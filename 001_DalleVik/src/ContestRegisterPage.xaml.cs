/*
 * A BaseContentPage whose constructor does nothing beyond loading its XAML.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class ContestRegisterPage : BaseContentPage
	{
		public ContestRegisterPage()
		{
			InitializeComponent();
		}
	}
}
