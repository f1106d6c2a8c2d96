/*
 * Loads paid membership options and the member's current membership details through the membership
 * service, decides whether buying is allowed, and creates orders for the selected option.
 * Initialize and GetMembershipDetails can finish in either order, because each calls
 * EnableOrDisableBuyButton after a successful load. Initialize skips that call when no options
 * come back. So the current option is resolved once both loads have completed.
 * LoadingDataFromServer is shared by all three async methods and is reset in every finally block.
 * Exceptions never leave these methods: two of them swallow errors, and CreateNewOrder returns an
 * empty string instead.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;
using DorneVik.Service;

namespace DorneVik.ViewModels
{
    public partial class PaymentsViewModel : ObservableObject
    {
        public IMembershipService MembershipService { get; }

        [ObservableProperty]
        ObservableCollection<PaidMemberOptionsDto> paymentOptions;

        [ObservableProperty]
        PaidMemberOptionsDto currentPaymentOption;

        [ObservableProperty]
        bool loadingDataFromServer;

        [ObservableProperty]
        MembershipDetailsDto membershipDetailsDto;

        [ObservableProperty]
        bool isBuyButtonEnabled = true;

        [ObservableProperty]
        bool isActivePaidMember;

        /// <summary>
        /// Captured once at construction from BootstrapData, so later changes to
        /// BootstrapData.MemberId are not seen here; CreateNewOrder reads BootstrapData directly.
        /// </summary>
        public string MemberId { get;  }

        int setSize = 10;
        int setNo;
        bool loadingRecMatches;
        int maxMatches = -1;

        private string OrderId { get; set; }

        public PaymentsViewModel(IMembershipService membershipService)
        {
            MembershipService = membershipService;
            MemberId = BootstrapData.MemberId;
        }

        [RelayCommand]
        void ShowPayment()
        {
            System.Console.WriteLine("Button clicked.");
        }

        public async Task GetMembershipDetails()
        {
            try
            {
                LoadingDataFromServer = true;

                // If this call throws, the previous details and the button state stay as they
                // were.
                MembershipDetailsDto = await MembershipService.GetMembershipDetails();

                EnableOrDisableBuyButton();

            }
            catch (Exception)
            {
            }
            finally
            {
                LoadingDataFromServer = false;
            }
        }

        public async Task Initialize()
        {
            try
            {
                LoadingDataFromServer = true;

                //Get paid member options
                var result = await MembershipService.GetPaymentOptions();

                // A null or empty result leaves PaymentOptions as it was, which is null before the
                // first successful load.
                if (result != null && result.Count > 0)
                {
                    PaymentOptions = new ObservableCollection<PaidMemberOptionsDto>(result);
                    EnableOrDisableBuyButton();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                LoadingDataFromServer = false;
            }
        }

        /// <summary>
        /// Buying is enabled when there are no details, when the membership has expired, or when no
        /// matches remain, and IsActivePaidMember is always the opposite. Example: an expiry in the
        /// future with 3 available matches gives IsBuyButtonEnabled false, IsActivePaidMember true,
        /// and the current option is looked up by PaidMemberOptionsId.
        /// </summary>
        void EnableOrDisableBuyButton()
        {
            if (MembershipDetailsDto != null)
            {
                // ExpiryDate is treated as UTC whatever its stored Kind, then converted to local
                // time so it can be compared with DateTime.Now. An expiry exactly equal to now
                // counts as expired.
                var dtExpiry = DateTime.SpecifyKind(MembershipDetailsDto.ExpiryDate, DateTimeKind.Utc);
                var locExpiry = dtExpiry.ToLocalTime();

                IsBuyButtonEnabled = locExpiry <= DateTime.Now
                                    || MembershipDetailsDto.AvailableMatches <= 0;
                IsActivePaidMember = !IsBuyButtonEnabled;

                if (IsBuyButtonEnabled == false)
                {
                    // Reads the options loaded by Initialize; while they are not loaded yet,
                    // Initialize sets the current plan once they are.
                    CurrentPaymentOption = paymentOptions?.FirstOrDefault(p => p.Id == MembershipDetailsDto.PaidMemberOptionsId);
                }
            }
            else
            {
                IsBuyButtonEnabled = true;
                IsActivePaidMember = false;
            }
        }


        /// <summary>
        /// Builds an order from CurrentPaymentOption and returns the id the service gives back. It
        /// returns an empty string on any failure, including when no option is selected, because
        /// the null access throws inside the try.
        /// </summary>
        internal async Task<string> CreateNewOrder()
        {
            try
            {
                LoadingDataFromServer = true;

                var newOrder = new NewOrderDto 
                                 { 
                                   MemberId = BootstrapData.MemberId, 
                                   PaymentOptionid = CurrentPaymentOption.Id,
                                   Amount = CurrentPaymentOption.Amount 
                                 };

                var result = await MembershipService.AddOrder(newOrder);

                OrderId = result;

                return OrderId;
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                LoadingDataFromServer = false;
            }
        }
    }
}
