/*
 * Pins the Badge near YourBetsButton's top-right corner, moving it again whenever either control
 * changes size.
 */
using System;

using Xamarin.Forms;

namespace DalleVik
{
	public partial class FreePlayPage : BaseContentPage
	{
		public FreePlayPage()
		{
			InitializeComponent();

			try
			{
				YourBetsButton.SizeChanged += ControlSizeChanged;
				Badge.SizeChanged += ControlSizeChanged;
			}
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		void ControlSizeChanged (object sender, EventArgs e)
		{
			try
			{
				// With button X 10, button width 100 and badge width 20, X becomes 102, so the
				// badge overhangs the button's right edge by 12; the -1 sizes let it keep its
				// natural size.
				AbsoluteLayout.SetLayoutBounds (Badge, new Rectangle (YourBetsButton.X + YourBetsButton.Width - Badge.Width + 12, YourBetsButton.Y + 4, -1, -1));
			}
			catch (Exception ex) { ExceptionHandler.HandleException(ex); }
		}
	}
}
