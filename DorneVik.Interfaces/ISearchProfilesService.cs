/*
 * Declares search calls: one fetches a profile summary by member id, and the other pages matches
 * filtered by religion and caste ids.
 */
using DorneVik.Models;
using System.Threading.Tasks;

namespace DorneVik.Interfaces
{
    public interface ISearchProfilesService
    {
        Task<ProfileMinDetailsModel> GetProfileBasedOnId(string memberId);
        Task<MatchesDto> GetSearchedMatches(int religionId, int casteId, int setNo, int setSize);
    }
}
