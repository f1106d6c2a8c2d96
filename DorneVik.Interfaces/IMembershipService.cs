/*
 * Declares awaitable membership calls: listing paid plan options, reading membership details, and
 * adding an order, which returns a string.
 */
using System.Collections.Generic;
using DorneVik.Models;
using System.Threading.Tasks;

namespace DorneVik.Interfaces
{
   public  interface IMembershipService
    {
                Task<List<PaidMemberOptionsDto>> GetPaymentOptions();

        Task<MembershipDetailsDto> GetMembershipDetails();


        Task<string> AddOrder(NewOrderDto newOrderDto);
    }
}
