namespace DorneVik.Models
{
    /// <summary>
    /// A membership plan on sale.
    /// </summary>
    public class PaidMemberOptionsDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public int NoOfMatches { get; set; }
        public int ValidityInMonths { get; set; }
    }

    /// <summary>
    /// The member's current plan: when it ends and how many contact details are left.
    /// </summary>
    public class MembershipDetailsDto
    {
        public int PaidMemberOptionsId { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int AvailableMatches { get; set; }
    }

    public class NewOrderDto
    {
        public string MemberId { get; set; }
        public int PaymentOptionid { get; set; }
        public decimal Amount { get; set; }
    }
}
