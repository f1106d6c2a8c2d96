/*
 * Check reports whether a value of type T passes, and ValidationMessage holds settable text kept
 * with the rule.
 */
namespace DorneVik.Interfaces
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value);
    }
}
