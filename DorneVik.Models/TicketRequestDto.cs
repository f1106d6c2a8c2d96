/*
 * Support request: its subject, the customer's text and when it was raised.
 */
using System;

namespace DorneVik.Models
{
    public class TicketRequestDto
    {
        public DateTime TicketRaisedDateTime { get; set; }
        public string Subject { get; set; }
        public string CustomerRequest { get; set; }
    }
}
