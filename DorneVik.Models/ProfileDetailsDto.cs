/*
 * Carries the member's own profile to and from the edit screen. The reply of GetEditProfileDetails
 * (ProfileDetailsDto) and the request of SaveProfileDetails (UpdateProfileDetailsDto) share every
 * field of ProfileEditFields. They differ only in their photos: byte arrays coming in, base64
 * strings going out, plus the identity document picture on save. Picked values such as height,
 * caste or income travel as integer ids, not as names.
 */
namespace DorneVik.Models
{
    /// <summary>
    /// The member's own profile as ids, for editing.
    /// </summary>
    public class ProfileDetailsDto : ProfileEditFields
    {
        /// <summary>
        /// These photos arrive as PhotoDto byte arrays, so they must be turned into base64 strings
        /// before they can go back in UpdateProfileDetailsDto.Photos.
        /// </summary>
        public List<PhotoDto> Photos { get; set; }
    }

    /// <summary>
    /// The edited profile sent back; photos go as base64 text.
    /// </summary>
    public class UpdateProfileDetailsDto : ProfileEditFields
    {
        /// <summary>
        /// The strings are serialized as they are, so the caller has to base64-encode the bytes
        /// before it sets them here.
        /// </summary>
        public List<PhotoBase64Dto> Photos { get; set; }
        /// <summary>
        /// ProfileDetailsDto has no such property, so the document picture is sent on save but
        /// never read back through these types.
        /// </summary>
        public PhotoBase64Dto VerificationId { get; set; }
    }

    /// <summary>
    /// The fields both directions of the profile edit share.
    /// </summary>
    public abstract class ProfileEditFields
    {
        public string MemberId { get; set; }
        public int PaidMembershipId { get; set; }
        public string PhoneNumber { get; set; }
        public string FacebookURL { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public int HeightId { get; set; }
        public string Gothram { get; set; }
        public string FutureGoals { get; set; }
        public string FamilyFrom { get; set; }
        public string AboutMe { get; set; }
        public DateTime DateOfBirth { get; set; }
        /// <summary>
        /// Dosham ids here, while ProfileDetailsEditModel keeps dosham names, so both directions of
        /// the edit need a mapping between the two.
        /// </summary>
        public List<int> Doshams { get; set; }
        public int NoOfBrothersMarried { get; set; }
        public int NoOfBrothers { get; set; }
        public int NoOfSistersMarried { get; set; }
        public int NoOfSisters { get; set; }
        public int MaritalStatusId { get; set; }
        public int EducationId { get; set; }
        public int OccupationId { get; set; }
        public int JobLocationId { get; set; }
        public string OccupationDetails { get; set; }
        public int AnnualIncomeId { get; set; }
        public int FamilyStatusId { get; set; }
        public int ReligionId { get; set; }
        public int CasteId { get; set; }
        public int SubcasteId { get; set; }
        public bool OpenToMarryAnyCaste { get; set; }
        public int SmokeChoiceId { get; set; }
        public int DrinkChoiceId { get; set; }
        public int CookingChoiceId { get; set; }
        public int EatingChoiceId { get; set; }
        public int MoneyChoiceId { get; set; }
        public string FamilyCurrentLocation { get; set; }
        public string EducationDetails { get; set; }
        public string FatherOccupation { get; set; }
        public string MotherOccupation { get; set; }
        public string Hobbies { get; set; }
        public string LinkedInURL { get; set; }
        /// <summary>
        /// Like the other Id fields, this int is an id of a picked item; the edit model holds a
        /// ProfileFor object in its place.
        /// </summary>
        public int ProfileCreatedForId { get; set; }
    }
}
