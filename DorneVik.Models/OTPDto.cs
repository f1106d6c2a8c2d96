namespace DorneVik.Models
{
    /// <summary>
    /// Answer to a code sent by SMS or email: the id to verify against and its life in seconds.
    /// </summary>
    public class OTPResponseDTO
    {
        public string otp_id { get; set; }
        public int expiry { get; set; }
    }

    public class VerifyOTPDTO
    {
        public string otp_id { get; set; }
        public string otp_code { get; set; }
    }

    /// <summary>
    /// One state under the names each flow uses: login (Approved, InvalidOTP, OTPExpired), the
    /// login page (Verified, EmailVerified, Failed, Expired), registration (PENDING, APPROVED,
    /// DECLINED, TIMED_OUT) and the verification service (SUCCESS, INCORRECT_OTP).
    /// </summary>
    public enum OTPVerifyStatus
    {
        NotStarted = 0,
        PENDING = NotStarted,
        Approved = 1,
        APPROVED = Approved,
        Verified = Approved,
        EmailVerified = Approved,
        SUCCESS = Approved,
        InvalidOTP = 2,
        DECLINED = InvalidOTP,
        INCORRECT_OTP = InvalidOTP,
        Failed = InvalidOTP,
        OTPExpired = 3,
        TIMED_OUT = OTPExpired,
        Expired = OTPExpired,
        OtpVerifiedForNewUser = 4
    }

    public class LoginRequestDto
    {
        public VerifyOTPDTO VerifyOTPDTO { get; set; }
        public int CountryId { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class LoginDto
    {
        public OTPVerifyStatus OTPStatus { get; set; }
        public ProfileResponseDto ProfileResponseDto { get; set; }
    }
}
