/*
 * An Entry subclass with only an empty constructor.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public class DoneEntry : Entry
	{
		public DoneEntry()
		{
		}
	}
}
