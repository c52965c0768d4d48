namespace DalleVik
{
	/// <summary>
	/// Fixed sizes the view models share.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// How many account messages one page of the inbox loads.
		/// </summary>
		public const int NumberOfAccountMessages = 10;
	}
}
