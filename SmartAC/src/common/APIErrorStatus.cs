/*
 * Declares the error status strings as shared static fields that are read without creating an
 * instance. The fields are static but not readonly, so any code can reassign them at runtime.
 * Their casing is mixed, so a case-sensitive match against a response must use the exact spelling
 * shown.
 */
namespace SmartAC.common
{
    public static class APIErrorStatus
    {
        public static string APIError_GroupExist = "groupexists";
        public static string APIError_InvalidUserNameorPassword = "invalidusernameorpassword";
        public static string APIError_MaxConsumersMappedToEmail = "maxconsumersmappedtoemail";
        public static string APIError_MandatoryFieldsMissing = "mandatoryfieldsmissing";
        public static string APIError_UsernameEmailExists = "usernameandemailexists";
        public static string APIError_UsernameExists = "usernameexists";
        public static string APIError_InvalidInput = "InvalidInput";
        public static string APIError_ForgotPasswordUpdatedFailure = "ForgetPasswordUpdatedFailure";
        public static string APIError_ConsumerACMapExists = "ConsumerACMapExists";
        public static string APIError_MaxDeviceMap = "MaxDeviceMap";
        public static string APIError_AnotherConsumerMappedToAC = "AnotherConsumerMappedToAC";
    }
}
