/*
 * Contract for objects that expose a settable IsValid flag.
 */
namespace DorneVik.Interfaces
{
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
