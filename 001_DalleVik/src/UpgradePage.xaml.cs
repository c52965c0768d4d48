/*
 * A BaseContentPage whose constructor just builds the layout its XAML declares.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class UpgradePage : BaseContentPage
	{
		public UpgradePage()
		{
			InitializeComponent();
		}
	}
}
