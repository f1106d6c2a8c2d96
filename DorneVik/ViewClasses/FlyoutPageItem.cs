/*
 * Holds one flyout menu entry's title, icon source and target type.
 */
namespace DorneVik.ViewClasses
{
	public class FlyoutPageItem
	{
		public string Title { get; set; }

		public string IconSource { get; set; }

		public Type TargetType { get; set; }
	}

	
}
