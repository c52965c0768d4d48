/*
 * Page on BaseContentPage; the constructor does nothing but initialize XAML components.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class StorePage : BaseContentPage
	{
		public StorePage()
		{
			InitializeComponent();
		}
	}
}
