/*
 * An empty public class with only a parameterless constructor and no state or behavior.
 */
namespace DorneVik.Service
{
    public class PlatformClass1
    {
        public PlatformClass1() { }
    }
}
