/*
 * Declares user account calls: an Initialize step, registration, an email-already-registered check
 * and login. The email check returns UserRegistrationResponse, the same type as registration, so
 * both results are read the same way.
 */
using System.Threading.Tasks;
using static SmartAC.Models.Userservices.UserRegistrationModel;
using SmartAC.Models.Userservices.UserLoginModel;
using SmartAC.Models.Userservices.UserEmailAlreadyRegisterModel;

namespace SmartAC.Interfaces.UserServices
{
    public interface IUserServices
    {
        void Initialize();

        Task<UserRegistrationResponse> MakeUserRegister(UserRegistrationRequest userRegisterReqObj);

        Task<UserRegistrationResponse> CheckUserEmailAlreadyRegistered(UserEmailAlreadyRegisterRequest userEmailAlreadyReqObj);

        Task<UserLoginResponse> MakeUserLogin(UserLoginRequest userLoginReqObj);
    }
}
