/*
 * Declares an empty public class with no members.
 */
namespace DorneVik.Interfaces;

public class PlatformClass1
{
}
