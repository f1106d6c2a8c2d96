namespace DorneVik.Models
{
    /// <summary>
    /// One page of matches with the total the search has.
    /// </summary>
    public class MatchesDto
    {
        public int MaxMatches { get; set; }
        public List<ProfileMinDetailsModel> Matches { get; set; }
    }

    /// <summary>
    /// A profile this member opened.
    /// </summary>
    public class ViewedMatchesModel
    {
        public string MemberId { get; set; }
        public int Age { get; set; }
        public string Height { get; set; }
        public string Caste { get; set; }
        public string MaritalStatus { get; set; }
        public string AnnualIncome { get; set; }
        public string Education { get; set; }
        public string Occupation { get; set; }
        public List<PhotoDto> Photos { get; set; }
    }

    public class MarketingImagesDto
    {
    }

    public class DashboardDto
    {
    }

    /// <summary>
    /// Base of the app's local notification.
    /// </summary>
    public class NotificationModel
    {
    }

    public class DeviceIdDto
    {
        public string DeviceId { get; set; }
        public string MemberId { get; set; }
    }
}
