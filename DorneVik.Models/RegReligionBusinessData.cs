/*
 * Religion option lists for registration; each Religion nests its castes, and each caste its
 * subcastes.
 */
using System.Collections.Generic;

namespace DorneVik.Models
{
    /// <summary>
    /// Religion info
    /// </summary>
    public class RegReligionBusinessData
    {
        public IEnumerable<Religion> Religions { get; set; }
        public IEnumerable<Dosham> Doshams { get; set; }
        public IEnumerable<DoshamChoices> DoshamChoices { get; set; }
    }
}
