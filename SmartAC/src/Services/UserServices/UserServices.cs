/*
 * Wraps the backend's consumer account calls (registration, login, password reset and change,
 * account deletion, email lookup and the country list) and adds a logout routine. Initialize must
 * run first, because it fills the static azureClientMobileService that every request method reads.
 * That means an instance call sets up shared state for the static methods. Most requests follow
 * one pattern: start from a response whose IsSuccess is false, build a JSON payload from the
 * request, send it through the client's retry wrapper, deserialize the reply into the response
 * type and log any non-success StatusCode. A login that returns a ResObj stores its bearer token
 * in Constants.ClientHeader, which the delete and change-password calls then send as headers,
 * while Logout shuts down MQTT, clears local data and returns to the login page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using GenericHelper = SmartAC.Helper.Utility;
using SmartAC.Interfaces.LoggingService;
using static SmartAC.Models.Userservices.UserDeletionModel;
using SmartAC.Models.Userservices.UserEmailAlreadyRegisterModel;
using SmartAC.Models.Userservices.UserLoginModel;
using static SmartAC.Models.Userservices.UserRegistrationModel;
using SmartAC.Services.LoggerServices;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.RESTServices;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartAC.Services.UserServices
{
    /// <summary>
    /// This class is used to  
    ///     1. service related to User  - register and login
    /// </summary>
    public class UserServices
    {

        /// <summary>
        /// Shared by all methods for error and exception events, and each event is tagged with the
        /// method name and endpoint path so failures from different calls can be told apart in the
        /// log.
        /// </summary>
        static ILogger logger = AppCenterLogger.Instance;
        /// <summary>
        /// Static, so one client serves every caller, and whichever instance last ran Initialize
        /// decides which client the static methods use. Until Initialize runs it is null, and
        /// reading its client throws a NullReferenceException that surfaces through each method's
        /// exception handling.
        /// </summary>
        static AzureClientMobileServices azureClientMobileService;


        /// <summary>
        /// Initialize the azure client mobile services to connect to appservice Backend Azure
        /// </summary>
        public void Initialize()
        {
            // Builds a fresh client on every call and then initializes it, so a second call
            // replaces the previous client for all callers.
            azureClientMobileService = new AzureClientMobileServices();
            if (azureClientMobileService != null)
            {
                azureClientMobileService.Initialize();
            }
        }


        /// <summary>
        /// Used for User Registration
        /// </summary>
        /// <param name="userRegisterReqObj"></param>
        /// <returns></returns>
        public static async Task<UserRegistrationResponse> MakeUserRegister(UserRegistrationRequest userRegisterReqObj)
        {
            // Starts as a failure so that a null request or a missing client returns IsSuccess
            // false without contacting the backend. Once a reply is parsed, this object is
            // replaced and IsSuccess then comes from the server's JSON.
            UserRegistrationResponse userRegisterRespObj = new UserRegistrationResponse();
            userRegisterRespObj.IsSuccess = false;
            if (userRegisterReqObj == null)
            {
                userRegisterRespObj.Message = "Invalid request object";
                return userRegisterRespObj;
            }
            try
            {
                // With no client, the request is skipped and the failed default, which has no
                // Message, is returned.
                if (azureClientMobileService.client != null)
                {
                    // The payload keys must match the backend's field names. MakeUserResetPassword
                    // builds the same five fields.
                    var userRegistrationObject = new JObject();
                    userRegistrationObject["EmailId"] = userRegisterReqObj.EmailId;
                    userRegistrationObject["Password"] = userRegisterReqObj.Password;
                    userRegistrationObject["UserName"] = userRegisterReqObj.UserName;
                    userRegistrationObject["CountryId"] = userRegisterReqObj.CountryId;
                    userRegistrationObject["BrandId"] = userRegisterReqObj.BrandId;

                    // The request is wrapped in a lambda so the retry wrapper can issue it again.
                    // GetTimeoutToken sits inside the lambda, so it is called each time the
                    // wrapper invokes it.
                    var response = await azureClientMobileService.QueryServiceWithRetryPolicyForJToken(() =>
                                        azureClientMobileService.client.InvokeApiAsync("/api/Consumer/RegisterConsumer", 
                                                                                       userRegistrationObject, HttpMethod.Post, 
                                                                                       null, GenericHelper.GetTimeoutToken()));

                    if (response != null)
                    {
                        // The whole reply is deserialized and replaces the default object. A
                        // non-success StatusCode is only logged, so the caller still receives the
                        // parsed object and must inspect StatusCode and Message itself.
                        userRegisterRespObj = JsonConvert.DeserializeObject<UserRegistrationResponse>(response.ToString());
                        if (userRegisterRespObj != null && userRegisterRespObj.StatusCode != Constants.SUCCESS_STATUS_CODE)
                        {
                            logger.LogEvent(EventLevel.Error, "UserServices:MakeUserRegister: URI=/api/Consumer/RegisterConsumer", "Status Code : " + userRegisterRespObj.StatusCode);
                        }
                    }
                    else
                    {
                        // A null reply is logged, and the failed default built above is what gets
                        // returned.
                        logger.LogEvent(EventLevel.Error, "UserServices:MakeUserRegister: URI=/api/Consumer/RegisterConsumer", Constants.NO_RESPONSE_RECIEVED_FROM_API);
                    }
                }
            }
            catch (HttpRequestException httpReqEx)
            {

                // Each catch logs the endpoint with the exception message and returns a non-null
                // response with IsSuccess forced to false. The null check covers the case where
                // deserialization had already set the variable to null.
                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserRegister: URI=/api/Consumer/RegisterConsumer", httpReqEx.Message);
                if (userRegisterRespObj == null)
                { userRegisterRespObj = new UserRegistrationResponse(); }

                userRegisterRespObj.IsSuccess = false;

            }
            catch (InvalidOperationException invalOpEx)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserRegister: URI=/api/Consumer/RegisterConsumer", invalOpEx.Message);
                if (userRegisterRespObj == null)
                { userRegisterRespObj = new UserRegistrationResponse(); }

                userRegisterRespObj.IsSuccess = false;

            }
            catch (Exception ex)
            {

                // Any other exception, including one caused by a missing client, is logged with
                // its stack trace and handled the same way.
                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserRegister:" + ex.Message, ex.StackTrace);
                if (userRegisterRespObj == null)
                { userRegisterRespObj = new UserRegistrationResponse(); }

                userRegisterRespObj.IsSuccess = false;
            }

            return userRegisterRespObj;
        }

        /// <summary>
        /// Used for User Account Deletion
        /// </summary>
        /// <param name="userDeletionParams"></param>
        /// <returns></returns>
        public static async Task<UserDeletionResponse> DeleteUserAccount(UserDeletionRequest userDeletionParams)
        {
            // Uses the same failure-first default as MakeUserRegister, so a null request comes
            // back with IsSuccess false and the message set.
            UserDeletionResponse userDeletionRespObj = new UserDeletionResponse();
            userDeletionRespObj.IsSuccess = false;
            if (userDeletionParams == null)
            {
                userDeletionRespObj.Message = "Invalid request object";
                return userDeletionRespObj;
            }
            try
            {
                if (azureClientMobileService.client != null)
                {
                    // The dictionary holds only strings, which is why BrandId goes through
                    // ToString. It is serialized as the JSON body and also passed as the call's
                    // parameters argument, so the same values travel in two places.
                    var token = new Dictionary<string, string>
                        {
                            { "Id",userDeletionParams.ConsumerId },
                            { "EmailId", userDeletionParams.EmailId },
                            { "UserName", userDeletionParams.UserName },
                            { "Password", userDeletionParams.Password },
                            { "BrandId",  userDeletionParams.BrandId.ToString() }
                        };

                    var serializedToken = JsonConvert.SerializeObject(token);


                    // Uses the HttpContent overload, which yields the raw HttpResponseMessage
                    // rather than a JToken, so the body is read and parsed below.
                    // Constants.ClientHeader carries the Authorization header that MakeUserLogin
                    // stores, so this call depends on a login that returned a token earlier in the
                    // session.
                    HttpResponseMessage response = await azureClientMobileService.QueryServiceWithRetryPolicy(() =>
                                                                                                                    azureClientMobileService.client.InvokeApiAsync("/api/Consumer/DeleteConsumer",
                                                                                                                                                           new StringContent(serializedToken, Encoding.UTF8, "application/json"), HttpMethod.Post,
                                                                                                                                                           Constants.ClientHeader, token,
                                                                                                                                                           GenericHelper.GetTimeoutToken()),
                                                                                                                    null);
                    if (response != null)
                    {
                        // The body is parsed without looking at the HTTP status, so success is
                        // judged only from the StatusCode field inside the JSON.
                        var result = await response.Content.ReadAsStringAsync();

                        userDeletionRespObj = (UserDeletionResponse)JsonConvert.DeserializeObject(result, typeof(UserDeletionResponse));
                        if (userDeletionRespObj != null && userDeletionRespObj.StatusCode != Constants.SUCCESS_STATUS_CODE)
                        {
                            logger.LogEvent(EventLevel.Error, "UserServices:DeleteUserAccount: URI=/api/Consumer/DeleteConsumer", "Status Code : " + userDeletionRespObj.StatusCode);
                        }
                    }
                    else
                    {
                        logger.LogEvent(EventLevel.Error, "UserServices:DeleteUserAccount: URI=/api/Consumer/DeleteConsumer", Constants.NO_RESPONSE_RECIEVED_FROM_API);
                    }
                }
            }
            catch (HttpRequestException httpReqEx)
            {

                // Error handling mirrors MakeUserRegister: log the endpoint and message, make sure
                // the object is non-null, and force IsSuccess to false.
                logger.LogEvent(EventLevel.Exception, "UserServices:DeleteUserAccount: URI=/api/Consumer/DeleteConsumer", httpReqEx.Message);
                if (userDeletionRespObj == null)
                { userDeletionRespObj = new UserDeletionResponse(); }

                userDeletionRespObj.IsSuccess = false;

            }
            catch (InvalidOperationException invalOpEx)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:DeleteUserAccount: URI=/api/Consumer/DeleteConsumer", invalOpEx.Message);
                if (userDeletionRespObj == null)
                { userDeletionRespObj = new UserDeletionResponse(); }

                userDeletionRespObj.IsSuccess = false;

            }
            catch (Exception ex)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:DeleteUserAccount:" + ex.Message, ex.StackTrace);
                if (userDeletionRespObj == null)
                { userDeletionRespObj = new UserDeletionResponse(); }

                userDeletionRespObj.IsSuccess = false;
            }

            return userDeletionRespObj;
        }

        /// <summary>
        /// Unlike its siblings, this is an instance method, and it is the only request method here
        /// that lets errors escape. Any exception is rethrown as a plain Exception carrying just
        /// the original message, so callers need their own try/catch and lose the original type and
        /// stack trace. A null request or a missing client returns a default response without any
        /// call.
        /// </summary>
        public async Task<UserEmailAlreadyRegisterResponse> CheckUserEmailAlreadyRegistered(UserEmailAlreadyRegisterRequest _userEmailAlreadyRegisterRequest)
        {
            UserEmailAlreadyRegisterResponse UserEmailAlreadyRegisterResponse = new UserEmailAlreadyRegisterResponse();
            if (_userEmailAlreadyRegisterRequest == null)
                return UserEmailAlreadyRegisterResponse;
            try
            {
                if (azureClientMobileService.client != null)
                {
                    JObject _userEmailAlreadyRegisterRequestJT = new JObject();
                    _userEmailAlreadyRegisterRequestJT["emailId"] = _userEmailAlreadyRegisterRequest.emailId;
                    _userEmailAlreadyRegisterRequestJT["BrandId"] = _userEmailAlreadyRegisterRequest.BrandId;

                    var jobj = await azureClientMobileService.QueryServiceWithRetryPolicyForJToken(() =>
                                        azureClientMobileService.client.InvokeApiAsync("Consumer/CheckIfEmailIsAlreadyRegistered?emailId=" + 
                                                                                       Uri.EscapeDataString(_userEmailAlreadyRegisterRequest.emailId ?? string.Empty) + "&BrandId="+ 
                                                                                       _userEmailAlreadyRegisterRequest.BrandId));

                    // Whatever the service returns replaces the default response, with no
                    // StatusCode check or logging.
                    UserEmailAlreadyRegisterResponse = JsonConvert.DeserializeObject<UserEmailAlreadyRegisterResponse>(jobj.ToString());

                }
                return UserEmailAlreadyRegisterResponse;
            }
            catch (Exception e)
            {

                throw new Exception(e.Message);
            }

        }

        /// <summary>
        /// Used for User Login
        /// </summary>
        /// <param name="userLoginReqObj"></param>
        /// <returns></returns>
        public static async Task<UserLoginResponse> MakeUserLogin(UserLoginRequest userLoginReqObj)
        {
            UserLoginResponse userLoginRespObj = new UserLoginResponse();
            userLoginRespObj.IsSuccess = false;
            // A null request returns null rather than a response object, so callers must
            // null-check the result before reading IsSuccess or Message.
            if (userLoginReqObj == null)
            {
                userLoginRespObj.Message = "Invalid request object";
                return null;
            }
            try
            {
                // As in the other calls, a missing client skips the request and the failed default
                // is returned.
                if (azureClientMobileService.client != null)
                {
                    var userloginObject = new JObject();
                    userloginObject["Username"] = userLoginReqObj.Username;
                    userloginObject["Password"] = userLoginReqObj.Password;
                    userloginObject["BrandId"] = userLoginReqObj.BrandId;

                    // Same retry wrapper and timeout token pattern as MakeUserRegister, posting
                    // the three login fields.
                    var response = await azureClientMobileService.QueryServiceWithRetryPolicyForJToken(() =>
                                        azureClientMobileService.client.InvokeApiAsync("/api/Consumer/Login", 
                                                                                       userloginObject, HttpMethod.Post, 
                                                                                       null, GenericHelper.GetTimeoutToken()));
                    if (response != null)
                    {
                        userLoginRespObj = JsonConvert.DeserializeObject<UserLoginResponse>(response.ToString());
                        if (userLoginRespObj != null)
                        {
                            // Session state is stored whenever ResObj is present. This happens
                            // before, and regardless of, the StatusCode check further down.
                            if (userLoginRespObj.ResObj != null)
                            {
                                // App.countryId and Constants.accessToken are process-wide, so
                                // later code reads the signed-in country and token from here.
                                App.countryId = userLoginRespObj.ResObj.countryId;
                                Constants.accessToken = userLoginRespObj.ResObj.access_token;
                                // Clearing first leaves exactly one Authorization entry after each
                                // login and drops any previous session's token. DeleteUserAccount
                                // and MakeUserChangePassword then send this header.
                                Constants.ClientHeader.Clear();
                                // The expiry flag is reset alongside the new header so that code
                                // checking App.IsTokenExpired treats the fresh token as live.
                                App.IsTokenExpired = false;
                                Constants.ClientHeader.Add("Authorization", string.Format("Bearer {0}", userLoginRespObj.ResObj.access_token));
                                // expires_in counts seconds from now. For example, 3600 gives a
                                // time one hour after this line runs, which is then converted to
                                // UTC.
                                userLoginRespObj.ExpirationTime = DateTime.Now.AddSeconds(userLoginRespObj.ResObj.expires_in).ToUniversalTime();
                            }

                            // A non-success status is only logged, and the parsed response is
                            // still returned to the caller.
                            if (userLoginRespObj.StatusCode != Constants.SUCCESS_STATUS_CODE)
                            {
                                logger.LogEvent(EventLevel.Error, "UserServices:MakeUserLogin: URI=/api/Consumer/Login", "Status Code : " + userLoginRespObj.StatusCode);
                            }
                        }
                    }
                    else
                    {
                        logger.LogEvent(EventLevel.Error, "UserServices:MakeUserLogin: URI=/api/Consumer/Login", Constants.NO_RESPONSE_RECIEVED_FROM_API);
                    }
                }
            }
            catch (HttpRequestException httpReqEx)
            {

                // Network, invalid-operation and cancellation failures all set the message "Call
                // to the API failed" along with IsSuccess false.
                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserLogin: URI=/api/Consumer/Login", httpReqEx.Message);
                if (userLoginRespObj == null)
                { userLoginRespObj = new UserLoginResponse(); }

                userLoginRespObj.Message = "Call to the API failed";
                userLoginRespObj.IsSuccess = false;

            }
            catch (InvalidOperationException invalOpEx)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserLogin: URI=/api/Consumer/Login", invalOpEx.Message);
                if (userLoginRespObj == null)
                { userLoginRespObj = new UserLoginResponse(); }

                userLoginRespObj.Message = "Call to the API failed";
                userLoginRespObj.IsSuccess = false;

            }
            catch(TaskCanceledException cancelEx)
            {
                // TaskCanceledException does not derive from InvalidOperationException, so it
                // needs its own catch to get the failure message. In the other methods it falls
                // through to the general catch.
                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserLogin: URI=/api/Consumer/Login", cancelEx.Message);
                if (userLoginRespObj == null)
                { userLoginRespObj = new UserLoginResponse(); }

                userLoginRespObj.Message = "Call to the API failed";
                userLoginRespObj.IsSuccess = false;

            }
            catch (Exception ex)
            {

                // The general catch leaves Message as it was, so a Message set by deserialization
                // earlier can still reach the caller.
                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserLogin:" + ex.Message, ex.StackTrace);
                if (userLoginRespObj == null)
                { userLoginRespObj = new UserLoginResponse(); }

                userLoginRespObj.IsSuccess = false;
            }

            return userLoginRespObj;
        }

        /// <summary>
        /// Used for User Register Reset Password
        /// </summary>
        /// <param name="userRegisterReqObj"></param>
        /// <returns></returns>
        public static async Task<UserRegistrationResponse> MakeUserResetPassword(UserRegistrationRequest userRegisterReqObj)
        {
            // Reuses the registration request and response types and sends all five registration
            // fields, including Password, to the ForgotPassword endpoint. Null handling, parsing
            // and error handling otherwise match MakeUserRegister.
            UserRegistrationResponse userRegisterRespObj = new UserRegistrationResponse();
            userRegisterRespObj.IsSuccess = false;
            if (userRegisterReqObj == null)
            {
                userRegisterRespObj.Message = "Invalid request object";
                return userRegisterRespObj;
            }
            try
            {
                if (azureClientMobileService.client != null)
                {
                    var userRegistrationObject = new JObject();
                    userRegistrationObject["EmailId"] = userRegisterReqObj.EmailId;
                    userRegistrationObject["Password"] = userRegisterReqObj.Password;
                    userRegistrationObject["UserName"] = userRegisterReqObj.UserName;
                    userRegistrationObject["CountryId"] = userRegisterReqObj.CountryId;
                    userRegistrationObject["BrandId"] = userRegisterReqObj.BrandId;

                    // The reply is a JToken, as in MakeUserRegister, so it is converted to a
                    // string and parsed directly.
                    var response = await azureClientMobileService.QueryServiceWithRetryPolicyForJToken(() =>
                                        azureClientMobileService.client.InvokeApiAsync("/api/Consumer/ForgotPassword", 
                                                                                       userRegistrationObject, HttpMethod.Post, 
                                                                                       null, GenericHelper.GetTimeoutToken()));
                    if (response != null)
                    {
                        userRegisterRespObj = JsonConvert.DeserializeObject<UserRegistrationResponse>(response.ToString());
                        if (userRegisterRespObj != null && userRegisterRespObj.StatusCode != Constants.SUCCESS_STATUS_CODE)
                        {
                            logger.LogEvent(EventLevel.Error, "UserServices:MakeUserResetPassword: URI=/api/Consumer/ForgotPassword", "Status Code : " + userRegisterRespObj.StatusCode);
                        }
                    }
                    else
                    {
                        logger.LogEvent(EventLevel.Error, "UserServices:MakeUserResetPassword: URI=/api/Consumer/ForgotPassword", Constants.NO_RESPONSE_RECIEVED_FROM_API);
                    }
                }
            }
            catch (HttpRequestException httpReqEx)
            {

                // Catch handling matches MakeUserRegister: log the endpoint and message and return
                // a response with IsSuccess false.
                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserResetPassword: URI=/api/Consumer/ForgotPassword", httpReqEx.Message);
                if (userRegisterRespObj == null)
                { userRegisterRespObj = new UserRegistrationResponse(); }

                userRegisterRespObj.IsSuccess = false;

            }
            catch (InvalidOperationException invalOpEx)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserResetPassword: URI=/api/Consumer/ForgotPassword", invalOpEx.Message);
                if (userRegisterRespObj == null)
                { userRegisterRespObj = new UserRegistrationResponse(); }

                userRegisterRespObj.IsSuccess = false;

            }
            catch (Exception ex)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserResetPassword:" + ex.Message, ex.StackTrace);
                if (userRegisterRespObj == null)
                { userRegisterRespObj = new UserRegistrationResponse(); }

                userRegisterRespObj.IsSuccess = false;
            }

            return userRegisterRespObj;
        }

        /// <summary>
        /// Used for User Register Change Password
        /// </summary>
        /// <param name="userRegisterReqObj"></param>
        /// <returns></returns>
        public static async Task<UserRegistrationResponse> MakeUserChangePassword(UserRegistrationRequest userRegisterReqObj)
        {
            // Authorized call built like DeleteUserAccount, but it returns the registration
            // response type.
            UserRegistrationResponse userRegisterRespObj = new UserRegistrationResponse();
            userRegisterRespObj.IsSuccess = false;
            if (userRegisterReqObj == null)
            {
                userRegisterRespObj.Message = "Invalid request object";
                return userRegisterRespObj;
            }
            try
            {
                if (azureClientMobileService.client != null)
                {

                    // Only UserName, Password and BrandId are taken from the registration request,
                    // and its other fields are ignored. As in DeleteUserAccount, the dictionary is
                    // both the JSON body and the parameters argument.
                    var token = new Dictionary<string, string>
                   {
                       { "UserName", userRegisterReqObj.UserName },
                       { "Password", userRegisterReqObj.Password },
                       { "BrandId", userRegisterReqObj.BrandId.ToString() }
                   };

                    var serializedToken = JsonConvert.SerializeObject(token);


                    // Sends Constants.ClientHeader, so the Authorization header stored by
                    // MakeUserLogin must already be present.
                    HttpResponseMessage response = await azureClientMobileService.QueryServiceWithRetryPolicy(() =>
                                                                                                                    azureClientMobileService.client.InvokeApiAsync("/api/Consumer/ChangePassword",
                                                                                                                                                         new StringContent(serializedToken, Encoding.UTF8, "application/json"), HttpMethod.Post,
                                                                                                                                                         Constants.ClientHeader, token,
                                                                                                                                                         GenericHelper.GetTimeoutToken()),
                                                                                                                    null);
                    if (response != null)
                    {
                        // The body is read and parsed regardless of the HTTP status, so success
                        // comes from the JSON StatusCode.
                        var result = await response.Content.ReadAsStringAsync();

                        userRegisterRespObj = (UserRegistrationResponse)JsonConvert.DeserializeObject(result, typeof(UserRegistrationResponse));
                        if (userRegisterRespObj != null && userRegisterRespObj.StatusCode != Constants.SUCCESS_STATUS_CODE)
                        {
                            logger.LogEvent(EventLevel.Error, "UserServices:MakeUserChangePassword: URI=/api/Consumer/ChangePassword", "Status Code : " + userRegisterRespObj.StatusCode);
                        }
                    }
                    else
                    {
                        logger.LogEvent(EventLevel.Error, "UserServices:MakeUserChangePassword: URI=/api/Consumer/ChangePassword", Constants.NO_RESPONSE_RECIEVED_FROM_API);
                    }
                }
            }
            catch (HttpRequestException httpReqEx)
            {

                // Catch handling matches the other calls: log the endpoint and message and force
                // IsSuccess to false on a non-null response.
                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserChangePassword: URI=/api/Consumer/ChangePassword", httpReqEx.Message);
                if (userRegisterRespObj == null)
                { userRegisterRespObj = new UserRegistrationResponse(); }

                userRegisterRespObj.IsSuccess = false;

            }
            catch (InvalidOperationException invalOpEx)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserChangePassword: URI=/api/Consumer/ChangePassword", invalOpEx.Message);
                if (userRegisterRespObj == null)
                { userRegisterRespObj = new UserRegistrationResponse(); }

                userRegisterRespObj.IsSuccess = false;

            }
            catch (Exception ex)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:MakeUserChangePassword:" + ex.Message, ex.StackTrace);
                if (userRegisterRespObj == null)
                { userRegisterRespObj = new UserRegistrationResponse(); }

                userRegisterRespObj.IsSuccess = false;
            }

            return userRegisterRespObj;
        }

        /// <summary>
        /// Used for fetching the Country List
        /// </summary>
        /// <returns></returns>
        public static async Task<GetCountryListResponse> GetCountryList()
        {
            // Takes no request, so there is no null-request shortcut, and the result starts as a
            // failure until a reply replaces it.
            GetCountryListResponse solvimexACResponse = new GetCountryListResponse();
            solvimexACResponse.IsSuccess = false;
            try
            {
                // No client null check precedes this call and no timeout token is passed, so it
                // relies on Initialize having run.
                var response = await azureClientMobileService.QueryServiceWithRetryPolicyForJToken(() =>
                                    azureClientMobileService.client.InvokeApiAsync("/api/Common/GetCountryList", 
                                                                                   HttpMethod.Get, 
                                                                                   null));

                if (response != null)
                {
                    // The parsed reply replaces the default, and a non-success StatusCode is
                    // logged but still returned.
                    solvimexACResponse = JsonConvert.DeserializeObject<GetCountryListResponse>(response.ToString());
                    if (solvimexACResponse != null && solvimexACResponse.StatusCode != Constants.SUCCESS_STATUS_CODE)
                    {
                        logger.LogEvent(EventLevel.Error, "UserServices:GetCountryList: URI=/api/Common/GetCountryList", "Status Code : " + solvimexACResponse.StatusCode);
                    }
                }
                else
                {
                    logger.LogEvent(EventLevel.Error, "UserServices:GetCountryList: URI=/api/Common/GetCountryList", Constants.NO_RESPONSE_RECIEVED_FROM_API);
                }

            }
            catch (HttpRequestException httpReqEx)
            {

                // Catch handling matches the other calls, leaving a non-null response with
                // IsSuccess false.
                logger.LogEvent(EventLevel.Exception, "UserServices:GetCountryList: URI=/api/Common/GetCountryList", httpReqEx.Message);
                if (solvimexACResponse == null)
                { solvimexACResponse = new GetCountryListResponse(); }

                solvimexACResponse.IsSuccess = false;

            }
            catch (InvalidOperationException invalOpEx)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:GetCountryList: URI=/api/Common/GetCountryList", invalOpEx.Message);
                if (solvimexACResponse == null)
                { solvimexACResponse = new GetCountryListResponse(); }

                solvimexACResponse.IsSuccess = false;

            }
            catch (Exception ex)
            {

                logger.LogEvent(EventLevel.Exception, "UserServices:GetCountryList:" + ex.Message, ex.StackTrace);
                if (solvimexACResponse == null)
                { solvimexACResponse = new GetCountryListResponse(); }

                solvimexACResponse.IsSuccess = false;
            }

            return solvimexACResponse;
        }


        /// <summary>
        /// Logout
        /// </summary>
        /// <param name="_navigationService"></param>
        /// <returns></returns>
        public static async Task Logout(INavigationService _navigationService)
        {
            // The MQTT session is closed and awaited before the stored application properties are
            // cleared and before any navigation begins.
            await MQTTServicesManager.Instance.CloseMQTTService();
            Preferences.ClearApplicationLocalPropertiesData();
            // The leading slash makes Prism navigate absolutely, which replaces the whole
            // navigation stack with a navigation page hosting the login page, so Back cannot
            // return to signed-in pages.
            await _navigationService.NavigateAsync("/NavigationPage/SolvimexLoginPage");
            // These flags are reset only after NavigateAsync completes, so the login page is
            // already showing when they change.
            Constants.LoginStatus = false;
            Constants.isRegisteredMobileToIoTHub = false;
            // Both MQTT managers' isSentStatusGet flags are cleared, so the next session starts
            // with them false.
            MQTTServicesManager.isSentStatusGet = false;
            EstiaServices.EstiaMQTTManager.isSentStatusGet = false;
        }
    }
}
