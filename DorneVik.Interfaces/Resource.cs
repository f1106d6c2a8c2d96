/*
 * Empty subclass of the Android resource designer class that adds no members of its own.
 */
namespace DorneVik.Interfaces;

public class Resource : _Microsoft.Android.Resource.Designer.Resource
{
}
