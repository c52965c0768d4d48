/*
 * Gives upgrade text by platform: iOS points to the App Store and every other platform to the Play
 * Store, or null if reading the platform throws.
 */
using System;
using Xamarin.Forms;

namespace DalleVik
{
	public class UpgradeViewModel : BaseViewModel
	{
		public UpgradeViewModel ()
		{
		}
		#region Properties
		public string UpgradeInstructions
		{
			get
			{
				try
				{
					if (Device.OS == TargetPlatform.iOS)
						return "Head to the App Store to get the new version.";
					else
						return "Head to the Play Store to get the new version.";
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException (ex);
				}
				return null;
			}
		}
		#endregion
	}
}
