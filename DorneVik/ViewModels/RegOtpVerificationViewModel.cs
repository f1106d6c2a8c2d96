/*
 * Drives the one-time-password step of registration: it asks the verification service to send a
 * code to the chosen country's dialing code plus the phone number, runs a one-second countdown
 * from the expiry the service returns, and submits the typed code for checking.
 * PhoneVerificationStatus is the shared state: verification writes it, each timer tick reads it to
 * pick the message and to stop itself, and editing the code clears a declined status. Initialize
 * must run first, because it creates the commands and picks the default country. Completing
 * registration is enabled once the phone code is approved.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using DorneVik.Interfaces;
using DorneVik.Models;

namespace DorneVik.ViewModels
{
    public partial class RegOtpVerificationViewModel : ObservableObject
    {
        // Sub ViewModels
        [ObservableProperty]
        RegBasicDetailsViewModel regBasicDetailsVM;
        [ObservableProperty]
        RegistrationBusinessData regBusinessData;

        // Inputs
        [ObservableProperty]
        string phoneNumber = string.Empty;
        [ObservableProperty]
        string email = string.Empty;
        [ObservableProperty]
        Country phoneCode;
        [ObservableProperty]
        string enteredPhonedOTP = string.Empty;
        [ObservableProperty]
        string enteredEmailOTP = string.Empty;

        // Data types
        OTPResponseDTO phoneOTPResponse;
        OTPResponseDTO emailOTPResponse;

        // OTP timer
        [ObservableProperty]
        int phoneOTPTimerIncrement = -1;
        [ObservableProperty]
        string phoneTimerMessage = string.Empty;
        int emailOTPTimerIncrement = -1;

        // UI
        [ObservableProperty]
        bool loadingDataFromServer;

        /// <summary>
        /// These are observable so that views bound before Initialize pick up the commands once
        /// Initialize assigns them.
        /// </summary>
        [ObservableProperty]
        public RelayCommand verifyPhoneCommand;
        [ObservableProperty]
        public RelayCommand verifyEmailCommand;
        [ObservableProperty]
        public RelayCommand resendOtpToPhoneCommand;
        [ObservableProperty]
        public RelayCommand resendOtpToEmailCommand;

        [ObservableProperty]
        public OTPVerifyStatus phoneVerificationStatus;
        [ObservableProperty]
        public OTPVerifyStatus emailVerificationStatus;
        [ObservableProperty]
        public bool allowPhoneVerification = true;
        [ObservableProperty]
        public bool allowResendOfOTP;
        [ObservableProperty]
        public bool enableCompleteReg;

        readonly RegistrationViewModel regViewModel;
        /// <summary>
        /// Makes Initialize take effect once, so later calls keep the existing commands and country
        /// choice.
        /// </summary>
        bool initialized = false;

        private ICustomerService CustomerService {  get; set; }
        private IVerificationService VerificationService { get; set; }
        System.Timers.Timer phoneOTPTimer { get; set; }
        System.Timers.Timer emailOTPTimer { get; set; }

        public RegOtpVerificationViewModel(RegistrationViewModel regViewModel, IVerificationService verificationService, ICustomerService customerService)
        {
            this.regViewModel = regViewModel;
            // Backing fields are set directly, so no change notifications are raised during
            // construction.
            regBasicDetailsVM = regViewModel.RegBasicDetailsVM;
            regBusinessData = regViewModel.RegBusinessData;
            VerificationService = verificationService;
            CustomerService = customerService;
        }

        /// <summary>
        /// Returns false instead of throwing when any step fails. If the send call itself throws,
        /// the previous response and timer are left as they were.
        /// </summary>
        public async Task<bool> SendVerificationCodes()
        {
            try
            {
                LoadingDataFromServer = true;
                phoneOTPResponse = await VerificationService.SendOTPToPhone(PhoneCode.PhoneCode + PhoneNumber);
                PhoneVerificationStatus = OTPVerifyStatus.PENDING;
                // The server's expiry, in seconds, seeds the countdown. The tick compares against
                // this same value to decide when resend opens.
                PhoneOTPTimerIncrement = phoneOTPResponse.expiry;
                StartPhoneTimer();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                // This runs on both success and failure, so the busy flag is cleared either way.
                LoadingDataFromServer = false;
            }
        }

        public async Task ResendOTPToEmail()
        {
            try
            {
                LoadingDataFromServer = true;
                EnteredEmailOTP = string.Empty;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            { 
                LoadingDataFromServer = false;
            }
        }

        /// <summary>
        /// This is async void because it is bound to a RelayCommand. No caller awaits it, so a failure
        /// is shown to the member here.
        /// </summary>
        public async void ResendOTPToPhone()
        {
            try
            {
                LoadingDataFromServer = true;
                // This is the same sequence as SendVerificationCodes. Restarting the timer also
                // clears the typed code and hides resend again.
                phoneOTPResponse = await VerificationService.SendOTPToPhone(PhoneCode.PhoneCode + PhoneNumber);
                PhoneVerificationStatus = OTPVerifyStatus.PENDING;
                PhoneOTPTimerIncrement = phoneOTPResponse.expiry;
                StartPhoneTimer();
            }
            catch (Exception ex)
            {
                await Toast.Make("There was an error while sending OTP. Please try again.").Show();
            }
            finally
            {
                LoadingDataFromServer = false;
            }
        }

        private void StartPhoneTimer()
        {
            // Clearing EnteredPhonedOTP triggers OnEnteredPhonedOTPChanged. That hook has no
            // effect here, because both callers set the status to PENDING first.
            AllowResendOfOTP = false;
            EnteredPhonedOTP = string.Empty;
            
            // The previous timer is stopped and disposed of before it is replaced so two timers never
            // tick the same countdown.
            phoneOTPTimer?.Stop();
            phoneOTPTimer?.Dispose();
            // An interval of 1000 ms gives one tick, and one second off the count, per second.
            phoneOTPTimer = new System.Timers.Timer(1000);
            phoneOTPTimer.Elapsed += PhoneOtplTimer_Elapsed;
            phoneOTPTimer.Start();
        }

        private void PhoneOtplTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread. The update is moved to
            // the main thread because it changes bound properties.
            if(MainThread.IsMainThread)
            {
                IncrementPhoneTimer();
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(IncrementPhoneTimer);
            }
        }

        void IncrementPhoneTimer()
        {
            // The order of checks matters. Approval wins over expiry, and expiry wins over a
            // declined code, so a declined code at zero seconds still times out.
            if (PhoneVerificationStatus == OTPVerifyStatus.APPROVED)
            {
                PhoneOTPTimerIncrement = -1;
                phoneOTPTimer.Stop();
                PhoneTimerMessage = "Approved";
                AllowResendOfOTP = false;
            }
            else if (phoneOTPTimerIncrement <= 0)
            {
                AllowResendOfOTP = true;
                PhoneVerificationStatus = OTPVerifyStatus.TIMED_OUT;
                PhoneOTPTimerIncrement = -1;
                phoneOTPTimer.Stop();
                PhoneTimerMessage = "Time Out! Resend OTP";
            }
            else if (PhoneVerificationStatus == OTPVerifyStatus.DECLINED)
            {
                // In the declined state the count is not decremented, so the remaining time holds
                // until the code is edited and the status returns to PENDING.
                PhoneTimerMessage = "Invalid OTP!";
            }
            else
            {
                PhoneTimerMessage = GetTimeInMinAndSeconds();
                // Resend opens after 60 seconds of the countdown. With an expiry of 300, it turns
                // on when the count drops to 240.
                if (PhoneOTPTimerIncrement <= (phoneOTPResponse.expiry - 60) && AllowResendOfOTP == false)
                {
                    AllowResendOfOTP = true;
                }
            }
        }

        string GetTimeInMinAndSeconds()
        {
            // The post-decrement formats the current count and then lowers it. A count of 125
            // shows "02:05" and leaves 124, so each call uses up one second.
            TimeSpan timeSpan = TimeSpan.FromSeconds(PhoneOTPTimerIncrement--);
            return timeSpan.ToString(@"mm\:ss");
        }

        void StartEmailTimer()
        {


        }

        public async void VerifyOTPSentToPhone()
        {
            try
            {
                LoadingDataFromServer = true;
                // The otp_id from the last send response ties the typed code to that send.
                OTPVerifyStatus verifyStatus = await VerificationService.VerifyOTPSentToPhone(new VerifyOTPDTO { otp_id = phoneOTPResponse.otp_id, otp_code = EnteredPhonedOTP });
                // The server's status is copied onto PhoneVerificationStatus, and the next timer
                // tick reacts to it; approval, for example, stops the timer. Any other result
                // leaves the status unchanged.
                if (verifyStatus == OTPVerifyStatus.APPROVED)
                {
                    PhoneVerificationStatus = OTPVerifyStatus.APPROVED;
                    // Once the code is approved, phone verification is switched off in the UI.
                    AllowPhoneVerification = false;
                    EnableOrDisableCompleteRegistration();
                }
                else if (verifyStatus == OTPVerifyStatus.DECLINED)
                {
                    PhoneVerificationStatus = OTPVerifyStatus.DECLINED;
                }
                else if (verifyStatus == OTPVerifyStatus.TIMED_OUT)
                    PhoneVerificationStatus = OTPVerifyStatus.TIMED_OUT;
            }
            catch (Exception ex)
            {
                await Toast.Make("There was an error while verifying OTP. Please try again.").Show();
            }
            finally
            {
                LoadingDataFromServer = false;
            }
        }

        void EnableOrDisableCompleteRegistration()
        {
            // Only phone approval gates completion.
            EnableCompleteReg = (PhoneVerificationStatus == OTPVerifyStatus.APPROVED);
        }

        public async void VerifyOTPSentToEmail()
        {
            try
            {
                LoadingDataFromServer = true;
                // This mirrors phone verification but has no declined branch, so a declined result
                // leaves EmailVerificationStatus as it was.
                OTPVerifyStatus verifyStatus = await VerificationService.VerifyOTPSentToEmail(new VerifyOTPDTO { otp_id = emailOTPResponse.otp_id, otp_code = EnteredEmailOTP });
                if (verifyStatus == OTPVerifyStatus.APPROVED)
                {
                    EmailVerificationStatus = OTPVerifyStatus.APPROVED;
                }
                else if (verifyStatus == OTPVerifyStatus.TIMED_OUT)
                    EmailVerificationStatus = OTPVerifyStatus.TIMED_OUT;
            }
            catch (Exception ex)
            {
                await Toast.Make("There was an error while verifying OTP. Please try again.").Show();
            }
            finally
            {
                LoadingDataFromServer = false;
            }
        }

        public async Task Initialize()
        {
            if (initialized)
                return;

            initialized = true;
            // The default is the country whose id matches the USA enum value. FirstOrDefault
            // yields null when no entry matches, and CheckIfProfileExists rejects that case.
            PhoneCode = RegBusinessData.BasicBusinessData.Countries.FirstOrDefault(c => c.CountryId == (int)CountryType.USA);
            // Verify can run only while the phone status is not approved.
            VerifyPhoneCommand = new RelayCommand(VerifyOTPSentToPhone, () => PhoneVerificationStatus != OTPVerifyStatus.APPROVED);
            ResendOtpToPhoneCommand = new RelayCommand(ResendOTPToPhone);
            VerifyEmailCommand = new RelayCommand(VerifyOTPSentToEmail);
        }

        public async Task<bool> CheckIfProfileExists()
        {
            // Both a phone number and a country are required. The service is given the country id,
            // not the dialing code.
            if (string.IsNullOrEmpty(phoneNumber) || phoneCode == null)
            {
                throw new ArgumentNullException();
            }

            return await CustomerService.CheckIfProfileExists(PhoneNumber, PhoneCode.CountryId);
        }

        partial void OnEnteredPhonedOTPChanged(string value)
        {
            // This generated hook runs on every change to the typed code. After a decline, typing
            // again sets PENDING so the tick resumes the countdown, but only while at least one
            // second remains; at zero the timeout path applies.
            if (PhoneVerificationStatus == OTPVerifyStatus.DECLINED && phoneOTPTimerIncrement >= 1)
            {
                PhoneVerificationStatus = OTPVerifyStatus.PENDING;
            }
        }
    }
}
