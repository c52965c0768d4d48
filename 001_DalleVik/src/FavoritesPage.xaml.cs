/*
 * A BaseContentPage; construction loads the markup-defined layout and nothing else.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class FavoritesPage : BaseContentPage
	{
		public FavoritesPage()
		{
			InitializeComponent();
		}
	}
}
