namespace DorneVik.Models
{
    /// <summary>
    /// A flat, non-notifying card for the shortlist. ProfileId links it to a full profile, and
    /// MemberId is the member's string identifier.
    /// </summary>
    public class ShortListedMatchModel
    {
        /// <summary>
        /// Unique ID to identify members
        /// </summary>
        public string MemberId { get; set; }
        /// <summary>
        /// Caste
        /// </summary>
        public string Caste { get; set; }
        /// <summary>
        /// Sub caste
        /// </summary>
        public string SubCaste { get; set; }
        /// <summary>
        /// Age
        /// </summary>
        public int Age { get; set; }
        /// <summary>
        /// Height
        /// </summary>
        public string Height { get; set; }
        /// <summary>
        /// Marital status
        /// </summary>
        public string MaritalStatus { get; set; }
        /// <summary>
        /// Education
        /// </summary>
        public string Education { get; set; }
        /// <summary>
        /// occupation
        /// </summary>
        public string Occupation { get; set; }
        /// <summary>
        /// Annual income
        /// </summary>
        public string AnnualIncome { get; set; }

        /// <summary>
        /// Profile ID
        /// </summary>
        public int ProfileId { get; set; }
    }
}
