/*
 * Page code-behind on BaseContentPage; its constructor only loads XAML-defined elements.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class FreePlayHallofFamePage : BaseContentPage
	{
		public FreePlayHallofFamePage()
		{
			InitializeComponent();
		}
	}
}
