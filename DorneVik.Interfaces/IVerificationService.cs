/*
 * Declares awaitable one-time-code calls, with paired send and verify methods for phone and for
 * email, plus a login call. Each send returns an OTPResponseDTO, and each verify takes a
 * VerifyOTPDTO and returns an OTPVerifyStatus.
 */
using System.Threading.Tasks;
using DorneVik.Models;

namespace DorneVik.Interfaces
{
    public interface IVerificationService
    {
        Task<OTPResponseDTO> SendOTPToPhone(string phone);
        Task<OTPVerifyStatus> VerifyOTPSentToPhone(VerifyOTPDTO verifyOTPDTO);

        Task<OTPResponseDTO> SendOTPToEmail(string email);
        Task<OTPVerifyStatus> VerifyOTPSentToEmail(VerifyOTPDTO verifyOTPDTO);

        Task<LoginDto>  Login(LoginRequestDto loginRequestDto);
    }
}
