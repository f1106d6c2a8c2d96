using System.Collections.Generic;

namespace DorneVik.Models
{
    /// <summary>
    /// Search critiera info
    /// </summary>
    public class SearchCriteriaDto
    {
        /// <summary>
        /// Mini Age
        /// </summary>
        public int MinAge { get; set; }
        /// <summary>
        /// Maximum age
        /// </summary>
        public int MaxAge { get; set; }
        /// <summary>
        /// Minimum height
        /// </summary>
        public Height MinHeight { get; set; }
        /// <summary>
        /// Maximum height
        /// </summary>
        public Height MaxHeight { get; set; }
        /// <summary>
        /// Marital statuses
        /// </summary>
        public IEnumerable<MaritalStatus> MaritalStatuses { get; set; }
        /// <summary>
        /// Castes
        /// </summary>
        public IEnumerable<Caste> Castes { get; set; }
        /// <summary>
        /// Education
        /// </summary>
        public IEnumerable<Education> Education { get; set; }
    }
}
