namespace DorneVik.Models
{
    /// <summary>
    /// The session values the server gives a registered or logged-in member. ErrorId -1 means
    /// success.
    /// </summary>
    public class ProfileResponseDto
    {
        public int ErrorId { get; set; }
        public string Token { get; set; }
        public DateTime TokenExpiryDateTime { get; set; }
        public ProfileStatusEnum ProfileStatus { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ProfileId { get; set; }
        public int ReligionId { get; set; }
        public int GenderId { get; set; }
    }

    /// <summary>
    /// Stored as its number under "status": 1 photos due, 2 verification document due, 3 and 4
    /// may use the app; other values cannot log in.
    /// </summary>
    public enum ProfileStatusEnum
    {
        NotAuthorized = 0,
        Registered = 1,
        PhotosUploaded = 2,
        IdUploaded = 3,
        Approved = 4,
        Unregistered = 5,
        Suspended = 6
    }

    /// <summary>
    /// Countries picked by id.
    /// </summary>
    public enum CountryType
    {
        USA = 115
    }

    public static class Generators
    {
        public enum enGender
        {
            Male = 1,
            Female = 2
        }

        /// <summary>
        /// SecureStorage keys named in code.
        /// </summary>
        public enum DataStoreKeys
        {
            GenderID
        }
    }
}
