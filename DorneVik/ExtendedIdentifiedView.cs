/*
 * Declares a Border subclass that adds no members or behavior.
 */
namespace DorneVik
{
	public class ExtendedIdentifiedView : Border
	{
        public ExtendedIdentifiedView()
        {
        }
    }
}
