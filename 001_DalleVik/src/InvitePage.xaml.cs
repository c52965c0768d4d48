/*
 * Page code-behind on BaseContentPage whose constructor only loads its markup.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public partial class InvitePage : BaseContentPage
	{
		public InvitePage()
		{
			InitializeComponent();
		}
	}
}
