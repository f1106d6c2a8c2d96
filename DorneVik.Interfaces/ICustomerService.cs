/*
 * Declares customer-facing profile operations. They cover creating and editing a profile, paged
 * match recommendations, shortlists and viewed matches, photo and ID uploads, and support queries
 * and tickets.
 */
using System.Collections.Generic;
using DorneVik.Models;
using System.Threading.Tasks;

namespace DorneVik.Interfaces
{
    public interface ICustomerService
    {
        Task<ProfileResponseDto> AddNewProfileData(ProfileInfoDto profileInfoDto);
        /// <summary>
        /// setNo and setSize together select one page of recommended matches.
        /// </summary>
        Task<MatchesDto> GetRecommendedMatches(string profileId, int setNo, int setSize);
        Task<ProfileDetailsModel> GetProfileDetails(string profileId);
        Task<ProfileDetailsDto> GetEditProfileDetails(string profileId);
        Task<List<MarketingImagesDto>> GetMarketingImages();
        Task<DashboardDto> GetDashboardData();
        Task<bool> SubmitQuery(string subject, string message);
        Task<bool> UploadPictures(List<PhotoDto> photos);
        Task<bool> UploadVerificationId(VerificationIDDto photos);
        Task<bool> CheckIfProfileExists(string phoneNo, int countryId);
        /// <summary>
        /// This is the only synchronous member, so callers get the status enum without awaiting.
        /// </summary>
        ProfileStatusEnum GetProfileStatus(string memberId);

        Task<bool> CreateTicket(TicketRequestDto request);

        Task<bool> SaveProfileDetails(UpdateProfileDetailsDto profileDatailsDto);

        Task<ProfileDetailsModel> GetProfileFullDetails(string memberId);

        /// <summary>
        /// The bool sets the shortlist state for the given profile id.
        /// </summary>
        Task<bool> ShortListmatch(string shortListedProfId, bool shortListStatus);


        Task<List<ShortListedMatchModel>> GetAllShortListedMatches();

        Task<List<ShortListedMatchModel>> GetAllShortListedByMatches();
        Task<List<ViewedMatchesModel>> GetViewedMatches();
        Task<int> GetGender();
        

    }
}
