/*
 * A BaseContentPage whose only code is loading its XAML in the constructor.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class BaseballCardTrophiesPage : BaseContentPage
	{
		public BaseballCardTrophiesPage()
		{
			InitializeComponent();
		}
	}
}
