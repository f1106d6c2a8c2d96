/*
 * Drives the phone-number login screen: it loads the country list, sends a one-time code to the
 * chosen country code plus number, counts down the code's lifetime once a second, and sends the
 * entered code to the verification service to log in. SendVerificationCodes must run before
 * VerifyOTPSentToPhone, because the send response supplies both the code id used at verification
 * and the expiry the countdown starts from. The timer ticks and the verify result share
 * PhoneVerificationStatus: an approval stops the countdown, and an invalid code holds it on an
 * error message until the entered code changes. A successful login stores the returned token and
 * profile in secure storage, and a Logoff message resets the entries.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MauiPopup.Views;
using Microsoft.Maui.Storage;
using DorneVik.Helpers;
using DorneVik.Models.Helpers;
using System.Collections.ObjectModel;
using DorneVik.Interfaces;
using System.Timers;
using DorneVik.Models;

using DorneVik.Views;

namespace DorneVik.ViewModels
{
    public partial class LoginViewModel : ObservableObject
    {
        private readonly RegistrationViewModel regViewModel;

        [ObservableProperty]
        private Country phoneCode;

        [ObservableProperty]
        private string phoneNumber = string.Empty;
        /// <summary>
        /// Response of the last send: its otp_id goes into the login request, and its expiry, in
        /// seconds, is where the countdown starts and sets the resend threshold.
        /// </summary>
        private OTPResponseDTO phoneOTPResponse;
        private OTPResponseDTO emailOTPResponse;

        [ObservableProperty]
        private bool loadingDataFromServer;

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
        private ObservableCollection<Country> countries;

        [ObservableProperty]
        public bool allowResendOfOTP;

        [ObservableProperty]
        public bool showVerifyOtp;

        [ObservableProperty]
        private string enteredPhonedOTP = string.Empty;

        /// <summary>
        /// Seconds left on the current code, where -1 means no countdown is running. It is lowered
        /// only as GetTimeInMinAndSeconds formats it.
        /// </summary>
        [ObservableProperty]
        private int phoneOTPTimerIncrement = -1;

        [ObservableProperty]
        private string phoneTimerMessage = string.Empty;

        [ObservableProperty]
        public bool allowPhoneVerification = true;      

        /// <summary>
        /// Verification attempts allowed for this login. It is decremented in
        /// VerifyOTPSentToPhone and set back on logoff.
        /// </summary>
        [ObservableProperty]
        private int noOfOtpVerification = 3;

        private bool initialized = false;


        [ObservableProperty]
        private int enableLogin;


        public LoginViewModel(IBusinessDataService businessDataService, IVerificationService verificationService, ICustomerService customerService)
        {
            this.BusinessDataService = businessDataService;
            this.VerificationService = verificationService;
            this.CustomerService = customerService;

            //if Logoff is pressed then clear all entries related to this login
            MessagingCenter.Subscribe<ShellTitleViewCtrl>(this, "Logoff", (ShellTitleViewCtrl sender) =>
            {
                PhoneNumber = string.Empty;
                EnteredPhonedOTP = string.Empty;
                PhoneTimerMessage = string.Empty;
                PhoneVerificationStatus = OTPVerifyStatus.NotStarted;
                AllowPhoneVerification = true;
                // The next member to log in gets the full number of tries.
                NoOfOtpVerification = 3;
                // The default country is the USA entry; FirstOrDefault leaves PhoneCode null if
                // the list has none.
                if (Countries != null && Countries.Any())
                {
                    PhoneCode = Countries.FirstOrDefault(c => c.CountryId == (int)CountryType.USA); //Select Country by default
                }
            });
        }



        private ICustomerService CustomerService { get; set; }
        public IBusinessDataService BusinessDataService { get; }

        private IVerificationService VerificationService { get; set; }
        private System.Timers.Timer phoneOTPTimer { get; set; }


        public async Task<bool> SendVerificationCodes()
        {
            // Refuses a second send while a server call flagged by LoadingDataFromServer is
            // running, so repeated taps during a send do nothing.
            if (LoadingDataFromServer)
            {
                return false;
            }

            try
            {
                LoadingDataFromServer = true;
                // The country code and number are joined with no separator as the destination. A
                // null PhoneCode or any service failure ends in the catch and returns false.
                phoneOTPResponse = await VerificationService.SendOTPToPhone(PhoneCode.PhoneCode + PhoneNumber);
                PhoneVerificationStatus = OTPVerifyStatus.NotStarted;
                // The countdown is set from the server's expiry before the timer starts, so the
                // first tick already shows the full time.
                PhoneOTPTimerIncrement = phoneOTPResponse.expiry;
                StartPhoneTimer();
                ShowVerifyOtp = true;
                return true;
            }
            catch (Exception)
            {
                //let the page call ShowToast
                return false;
            }
            finally { LoadingDataFromServer = false; }

        }

        private void StartPhoneTimer()
        {
            AllowResendOfOTP = false;
            // A resend clears the previously typed code and hides the resend option until the new
            // code is a minute old or has expired.
            EnteredPhonedOTP = string.Empty;
            // Each send builds a new one-second timer and disposes of the previous one, so only one
            // timer moves the countdown, one step a tick.
            phoneOTPTimer?.Dispose();
            phoneOTPTimer = new System.Timers.Timer(1000);
            phoneOTPTimer.Elapsed += new ElapsedEventHandler(PhoneOtplTimer_Elapsed);
            phoneOTPTimer.Start();
        }
        private void PhoneOtplTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a pool thread, so the update is posted to the
            // main thread, where the bound properties are changed.
            if (MainThread.IsMainThread)
            {
                IncrementPhoneTimer();
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() => { IncrementPhoneTimer(); });
            }
        }
        private void IncrementPhoneTimer()
        {
            // Checks run in order: approval wins over everything, then expiry, then an invalid
            // entry. Only the last branch shows the time and lowers the countdown, so while the
            // status is InvalidOTP the seconds left stay where they were.
            if (PhoneVerificationStatus == OTPVerifyStatus.Approved)
            {
                PhoneOTPTimerIncrement = -1;
                phoneOTPTimer.Stop();
                PhoneTimerMessage = "Approved";
                AllowResendOfOTP = false;
            }
            else if (PhoneOTPTimerIncrement <= 0)
            {
                AllowResendOfOTP = true;
                PhoneVerificationStatus = OTPVerifyStatus.OTPExpired;
                PhoneOTPTimerIncrement = -1;
                phoneOTPTimer.Stop();
                PhoneTimerMessage = "Time Out! Resend OTP";
            }
            else if (PhoneVerificationStatus == OTPVerifyStatus.InvalidOTP)
            {
                PhoneTimerMessage = "Invalid OTP!";
            }
            else
            {
                PhoneTimerMessage = GetTimeInMinAndSeconds();
                // Example with an expiry of 300: the tick that shows 04:01 leaves 240, and 240 <=
                // 240 turns on resend, which is 60 ticks after the send.
                if (PhoneOTPTimerIncrement <= (phoneOTPResponse.expiry) - 60) //show resend button after 60 seconds
                {
                    if (!AllowResendOfOTP)
                    {
                        AllowResendOfOTP = true;
                    }
                }
            }
        }
        private string GetTimeInMinAndSeconds()
        {
            // Post-decrement: the value shown is the one from before this tick, so 125 shows 02:05
            // and leaves 124.
            TimeSpan timeSpan = TimeSpan.FromSeconds((double)PhoneOTPTimerIncrement--);
            return timeSpan.ToString(@"mm\:ss");
        }

        public async Task<OTPVerifyStatus> VerifyOTPSentToPhone()
        {
            // Once the tries are used up, no request is sent and OTPExpired is returned at once.
            if (NoOfOtpVerification <= 0)
            {
                return OTPVerifyStatus.OTPExpired;
            }
            try
            {
                LoadingDataFromServer = true;
                LoginDto login = await this.VerificationService.Login(new LoginRequestDto
                {
                    VerifyOTPDTO = new VerifyOTPDTO { otp_id = phoneOTPResponse.otp_id, otp_code = EnteredPhonedOTP },
                    CountryId = PhoneCode.CountryId,
                    PhoneNumber = PhoneNumber,
                });

                // A null login returns InvalidOTP without using up a try or changing
                // PhoneVerificationStatus.
                if (login == null)
                {
                    return OTPVerifyStatus.InvalidOTP;
                }

                // New and existing users are both treated as approved here. Setting Approved makes
                // the next timer tick stop the countdown and show "Approved".
                if (login.OTPStatus == OTPVerifyStatus.Approved || login.OTPStatus == OTPVerifyStatus.OtpVerifiedForNewUser)
                {
                    PhoneVerificationStatus = OTPVerifyStatus.Approved;
                    AllowPhoneVerification = false;
                    var userData = login.ProfileResponseDto;
                    await SecureStorage.Default.SetAsync("oauth_token", userData.Token);
                    // Only the date part of the expiry is stored, as the text DateTime.ToString
                    // gives in the current culture.
                    await SecureStorage.Default.SetAsync("TokenExp", Convert.ToDateTime(userData.TokenExpiryDateTime).Date.ToString());
                    await SecureStorage.Default.SetAsync("status", ((int)userData.ProfileStatus).ToString());
                    await SecureStorage.Default.SetAsync("FN", userData.FirstName);
                    await SecureStorage.Default.SetAsync("LN", userData.LastName);
                    await SecureStorage.Default.SetAsync("ID", userData.ProfileId);//profileId
                    await SecureStorage.Default.SetAsync("ReligionID", userData.ReligionId.ToString());

                    await BootstrapData.UpdateBootstrapValuesAsync();
                }
                else
                {
                    // Any other status leaves PhoneVerificationStatus as it was, and that earlier
                    // value is returned.
                    if (login.OTPStatus == OTPVerifyStatus.InvalidOTP)
                    {
                        PhoneVerificationStatus = OTPVerifyStatus.InvalidOTP;
                    }
                    else if (login.OTPStatus == OTPVerifyStatus.OTPExpired)
                    {
                        PhoneVerificationStatus = OTPVerifyStatus.OTPExpired;
                    }
                }

                // A try is used on every answered request, approved or not. With the start value
                // 3, the first three calls reach the service and the fourth returns OTPExpired.
                NoOfOtpVerification--;
                return PhoneVerificationStatus;
            }
            catch (Exception)
            {
                throw;
            }
            finally { LoadingDataFromServer = false; }

        }


        public async Task Initialize()
        {
            if (initialized)
                return;

            try
            {
                // The flag is set before loading, so a second call does not load again while the
                // first runs; a failed load clears it, so a later call retries.
                initialized = true;

                // Countries come from the shared cache, with no server call, when it holds
                // business data; otherwise they come from the service.
                if (StaticDataCache.RegBasicBusinessData != null)
                {
                    Countries = new ObservableCollection<Country>(StaticDataCache.RegBasicBusinessData.Countries);
                    if (Countries.Any())
                    {
                        PhoneCode = Countries.FirstOrDefault(c => c.CountryId == (int)CountryType.USA); //Select Country by default
                    }
                }
                else
                {

                    await LoadCountries();
                }





            }
            catch (Exception)
            {
                initialized = false;
                return;
            }

            finally
            {
                // LoadingDataFromServer is cleared here only off the main thread, the same case in
                // which LoadCountries sets it.
                if (!MainThread.IsMainThread)
                {
                    LoadingDataFromServer = false;
                }
            }
        }
        private async Task LoadCountries()
        {
            if (!MainThread.IsMainThread)
            {
                MainThread.InvokeOnMainThreadAsync(() => { return LoadingDataFromServer = true; });
            }

            // Fetched on the calling thread; a failure here propagates to Initialize, which clears
            // the initialized flag.
            List<Country> records = await BusinessDataService.GetCountries();
            List<Country> newrecords = records;
            // On the main thread the countries are set at once; elsewhere they are handed to it.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Failures while building the list are swallowed, so Initialize still counts the
                // load as done.
                try
                {
                    Countries = new ObservableCollection<Country>(newrecords);
                    if (Countries.Any())
                    {
                        PhoneCode = Countries.FirstOrDefault(c => c.CountryId == (int)CountryType.USA); //Select Country by default
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Runs when the entry with CountryId -1 is picked. It replaces the list with the full one
        /// from the service and selects the USA entry again.
        /// </summary>
        private async Task LoadAllCountries()
        {

            try
            {
                LoadingDataFromServer = true;
                List<Country> countries = await BusinessDataService.GetAllCountries();//Getting all the countries
                try
                {
                    if (countries != null && countries.Any())
                    {

                        Countries = new ObservableCollection<Country>(countries);
                    }

                    // Even if the full list comes back null or empty, the selection is still
                    // reset, using the list already shown.
                    if (Countries != null && Countries.Any())
                    {
                        PhoneCode = Countries.FirstOrDefault(c => c.CountryId == (int)CountryType.USA); //Select Country by default
                    }
                    return;
                }
                catch (Exception)
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // The flag is cleared on the main thread whether or not the load failed. Failures
                // are swallowed, so the picker keeps its current list.
                MainThread.InvokeOnMainThreadAsync(() => { return LoadingDataFromServer = false; });
            }
        }
        public async Task<bool> CheckIfProfileExists()
        {
            try
            {
                LoadingDataFromServer = true;
                // A phone number and a country are both needed; otherwise an ArgumentNullException
                // reaches the caller.
                if (string.IsNullOrEmpty(PhoneNumber) || PhoneCode == null)
                {
                    throw new ArgumentNullException();
                }
                //chk if provided number already exists
                return await CustomerService.CheckIfProfileExists(PhoneNumber, PhoneCode.CountryId);
            }

            catch (Exception)
            {
                // Callers get the original exception, for missing input or a service failure.
                throw;
            }
            finally
            {
                LoadingDataFromServer = false;
            }

        }



        async partial void OnPhoneCodeChanged(Country value)
        {
            // The entry with CountryId -1 acts as a request for the full country list; a null
            // selection is ignored.
            if (value?.CountryId == -1)
            {
                await LoadAllCountries();
            }
        }

        partial void OnEnteredPhonedOTPChanged(string value)
        {
            // Editing the code after an invalid attempt, while time remains, clears the InvalidOTP
            // state, so the timer's next tick resumes the countdown.
            if (this.PhoneVerificationStatus == OTPVerifyStatus.InvalidOTP && phoneOTPTimerIncrement >= 1)
            {
                PhoneVerificationStatus = OTPVerifyStatus.NotStarted;
            }
        }
    }
}
