/*
 * Keeps a support form's subject and message as observable properties, tracks the message's
 * character count, and sends both through the injected customer service, reporting success as a
 * bool.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using DorneVik.Interfaces;
using DorneVik.Models;

namespace DorneVik.ViewModels
{
    public partial class CustomerSupportViewModel : ObservableObject
    {
        [ObservableProperty]
        string subject;

        private ICustomerService CustomerService { get; set; }

        public CustomerSupportViewModel(ICustomerService customerService)
        {   
            CustomerService = customerService;
        }

        [ObservableProperty]
        string message;

        [ObservableProperty]
        private int length;

        /// <summary>
        /// Runs after Message changes; whitespace-only text counts as zero, otherwise the untrimmed
        /// length, so " hi " gives 4.
        /// </summary>
        partial void OnMessageChanged(string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(newValue) || string.IsNullOrWhiteSpace(newValue))
            {
                Length = 0;
            }
            else
            {
                Length = newValue.Length;
            }
        }

        /// <summary>
        /// Returns false when the service is null, either field is blank, or the call throws;
        /// otherwise returns the service's own result.
        /// </summary>
        public async Task<bool> CreateTicket()
        {
            bool IsTicketCreated = false;
            try
            {
                if (CustomerService != null)
                {
                    if(!string.IsNullOrWhiteSpace(Subject) && !string.IsNullOrWhiteSpace(Message))
                    {
                        TicketRequestDto ticketRequestDto = new TicketRequestDto();
                        ticketRequestDto.Subject = Subject;
                        // Only the message is trimmed; the subject is sent as entered.
                        ticketRequestDto.CustomerRequest = Message.Trim();

                        return await CustomerService.CreateTicket(ticketRequestDto);
                    }
                }
            }
            catch(Exception)
            {
            }

            return IsTicketCreated;

        }
    }
}
