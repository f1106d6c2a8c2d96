/*
 * Validation rule that passes only string values holding non-whitespace text.
 */
using DorneVik.Interfaces;

namespace DorneVik.Interfaces
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }
        /// <summary>
        /// Any non-string value fails, null included, and so does a whitespace-only string such as
        /// " ".
        /// </summary>
        public bool Check(T value) =>
               value is string s && !string.IsNullOrWhiteSpace(s);
    }
}
