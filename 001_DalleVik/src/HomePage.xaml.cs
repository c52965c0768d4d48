/*
 * Derives from BaseContentPage; construction only builds the elements its XAML declares.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class HomePage : BaseContentPage
	{
		public HomePage()
		{
			InitializeComponent();
		}
	}
}
