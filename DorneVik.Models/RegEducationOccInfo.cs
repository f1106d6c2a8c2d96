/*
 * Groups the education, occupation, employment and income option lists for registration, each a
 * plain property that raises no change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace DorneVik.Models
{
    /// <summary>
    /// Education and Occupation info
    /// </summary>
    public class RegEducationOccInfo
    {
        public IEnumerable<Education> Educations { get; set; }
        public IEnumerable<Occupation> Occupations { get; set; }
        public IEnumerable<EmployedIn> EmployedIn { get; set; }
        public IEnumerable<AnnualIncome> AnnualIncomes { get; set; }
    }
}
