/*
 * Derives from BaseContentPage; the constructor just loads the markup-defined layout.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class ContestInProgressPage : BaseContentPage
	{
		public ContestInProgressPage()
		{
			InitializeComponent();
		}
	}
}
