using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace DorneVik.Models
{
    /// <summary>
    /// Short minimum details about the members to display on the profile
    /// </summary>
    public partial class ProfileMinDetailsModel : ObservableObject
    {
        /// <summary>
        /// Generated properties such as ShowProfilePic and IsShortListed notify the bound card when
        /// they change, so toggling a shortlist updates it without reloading.
        /// </summary>
        [ObservableProperty]
        bool showProfilePic;
        /// <summary>
        /// The field is public, so writing isShortListed directly skips the generated IsShortListed
        /// setter and raises no change notification.
        /// </summary>
        [ObservableProperty]
        public bool isShortListed;
        /// <summary>
        /// Unique ID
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
        /// Matching percentage of the profile with the current member
        /// </summary>
        public int ProfileMatchPercentage { get; set; }
        /// <summary>
        /// LastSeen is display text kept next to LastSeenDateTime. Nothing here keeps the two in
        /// step.
        /// </summary>
        public string LastSeen { get; set; }
        public DateTime LastSeenDateTime { get; set; }
        /// <summary>
        /// Age of the member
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
        /// Profile photo
        /// </summary>
        public List<PhotoDto> Photos { get; set; }
        /// <summary>
        /// Verified ID 
        /// </summary>
        public bool IsIDVerified { get; set; }
        /// <summary>
        /// Education
        /// </summary>
        public string Education { get; set; }
        /// <summary>
        /// Occupation
        /// </summary>
        public string Occupation { get; set; }
        /// <summary>
        /// Annual income
        /// </summary>
        public string AnnualIncome { get; set; }
        /// <summary>
        /// Options selected for the profile.
        /// 0 means logged in profile opened the current profile without payment
        /// Value greater than zero indicates he is paid profile and profile is made using one of our subscribed services.
        /// </summary>
        public int PaidMemberOptionsId { get; set; }

        /// <summary>
        /// Is a paid profile or not;
        /// </summary>
        public bool IsPaidMember => PaidMemberOptionsId > 0;
        /// <summary>
        /// Member has seen the current profile before
        /// </summary>
        public bool ProfileViewedBefore { get; set; }
    }
}
