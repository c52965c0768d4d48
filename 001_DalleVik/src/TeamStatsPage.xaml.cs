/*
 * Code-behind for a BaseContentPage; construction only loads the markup-defined layout.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class TeamStatsPage : BaseContentPage
	{
		public TeamStatsPage()
		{
			InitializeComponent();
		}
	}
}
