/*
 * Holds the option lists for the basic registration form, and only Countries raises change
 * notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace DorneVik.Models
{
    /// <summary>
    /// Basic info for the form
    /// </summary>
    public partial class RegBasicBusinessData : ObservableObject
    {
        /// <summary>
        /// The generated Countries property notifies bound views when the whole list is replaced.
        /// </summary>
        [ObservableProperty]
        IEnumerable<Country> countries;
        public IEnumerable<Gender> Genders { get; set; }
        public IEnumerable<ProfileFor> ProfileFor { get; set; }
        public IEnumerable<Height> Height { get; set; }
        public IEnumerable<MaritalStatus> MaritalStatuses { get; set; }

        public IEnumerable<FamilyStatus> FamilyStatuses { get; set; }
        public IEnumerable<YesNoChoices> YesNoChoices { get; set; }
    }
}
