/*
 * Derives from BaseContentPage; its constructor only loads the page's markup.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class BaseballCardPage : BaseContentPage
	{
		public BaseballCardPage()
		{
			InitializeComponent();
		}
	}
}
