/*
 * Sends group-management requests (create, rename, change AC membership, delete) to a
 * mobile-service backend as JSON POSTs and turns each reply into a typed response object. The
 * constructor builds and initializes a client wrapper and stores it in a static field, so every
 * instance shares whichever wrapper was created last. Each public method follows the same path:
 * reject a null request, build a key/value map, serialize it, invoke an endpoint through the
 * wrapper's retry call, then deserialize the reply body. Failures return a response with IsSuccess
 * false. The exception is an HTTP 401 from the service, which is rethrown as a plain Exception
 * carrying the token-expired resource text.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using SmartAC.Models.ACServices;
using SmartAC.Services.LoggerServices;
using SmartAC.Services.RESTServices;
using SmartAC.Interfaces.GroupServices;
using SmartAC.common;
using SmartAC.Resx;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SmartAC.Services.GroupServices
{
    public class GroupServices : IGroupServices
    {
        /// <summary>
        /// A single logger is shared by all instances and records both initialization failures and
        /// request failures.
        /// </summary>
        static SmartAC.Interfaces.LoggingService.ILogger logger = AppCenterLogger.Instance;
        /// <summary>
        /// The field is static and public, so constructing another GroupServices replaces the
        /// wrapper that every existing instance uses.
        /// </summary>
        public static AzureClientMobileServices azureClientMobileService;

        public GroupServices()
        {
            try
            {
                // Errors from creating or initializing the wrapper are logged and swallowed, so
                // construction still succeeds. A later call then either finds no client or throws
                // inside its try, and in both cases it returns IsSuccess false.
                Initialize();
            }
            catch (Exception ex)
            {
                logger.LogEvent(SmartAC.Interfaces.LoggingService.EventLevel.Exception, "GroupServices:Initialize:" + ex.Message, ex.StackTrace);
            }
        }

        private void Initialize()
        {
            // The wrapper is assigned to the static field before its Initialize runs, so if
            // Initialize throws, the field still holds an uninitialized wrapper.
            azureClientMobileService = new AzureClientMobileServices();
            if (azureClientMobileService != null)
            {
                azureClientMobileService.Initialize();
            }
        }

        public async Task<AddGroupnameResponse> AddGroup(AddGroupnameRequest groupRequestObj)
        {
            // The result starts as a failure, so every early exit reports IsSuccess false. Only a
            // deserialized server reply replaces it.
            AddGroupnameResponse addGroupnameResponse = new AddGroupnameResponse();
            addGroupnameResponse.IsSuccess = false;

            // A null request is the only path that sets Message. The missing-client path and both
            // catch paths leave Message unset.
            if (groupRequestObj == null)
            {
                addGroupnameResponse.Message = "Invalid request object";
                return addGroupnameResponse;
            }

            try
            {                
                // With no client, the preset failure object is returned without contacting the
                // service.
                if (azureClientMobileService.client != null)
                {
                    // ConsumerId and Name are sent in the JSON body, and this same map is also
                    // passed as the parameters argument of InvokeApiAsync.
                    Dictionary<string, string> acGroupObject = new Dictionary<string, string>
                     {                         
                         {"ConsumerId",groupRequestObj.ConsumerId },
                         {"Name",groupRequestObj.Name }
                     };

                    var data = JsonConvert.SerializeObject(acGroupObject);


                    // Each retry attempt builds its own StringContent from the same serialized
                    // data, so a content object consumed by an earlier attempt is never resent.
                    var response = await azureClientMobileService.
                    QueryServiceWithRetryPolicy(() => azureClientMobileService.client.InvokeApiAsync("/api/AC/AddGroup", new StringContent(data, Encoding.UTF8, "application/json"), HttpMethod.Post,
                         Constants.ClientHeader, acGroupObject));

                    // The response is exactly what the server body maps to. Members absent from
                    // the JSON keep the values the type's constructor gives them, and a body of
                    // the JSON literal null yields a null result.
                    addGroupnameResponse = (AddGroupnameResponse)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(AddGroupnameResponse));

                }
                return addGroupnameResponse;
            }
            catch (MobileServiceInvalidOperationException e)
            {
                logger.LogEvent(SmartAC.Interfaces.LoggingService.EventLevel.Info, "GroupServices:AddGroup : " + e.Message, e.StackTrace);
                addGroupnameResponse = new AddGroupnameResponse();
                // A 401 escapes as a plain Exception whose message is the token-expired resource
                // text. Because it is thrown inside a catch clause, the general catch below does
                // not intercept it. Any other service status returns IsSuccess false.
                if (e.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                addGroupnameResponse.IsSuccess = false;
                return addGroupnameResponse;
            }
            catch (Exception e)
            {
                // Any other failure, including an error while reading or deserializing the reply,
                // is logged at Info level and reported only as IsSuccess false.
                logger.LogEvent(SmartAC.Interfaces.LoggingService.EventLevel.Info, "GroupServices:AddGroup : " + e.Message, e.StackTrace);
                addGroupnameResponse = new AddGroupnameResponse();
                addGroupnameResponse.IsSuccess = false;
                return addGroupnameResponse;
            }
        }

        /// <summary>
        /// Renames the group identified by Id and ConsumerId, using the same validation, retry and
        /// error handling as AddGroup. The reply is read as a ChangeAcNameResponse.
        /// </summary>
        public async Task<ChangeAcNameResponse> EditGroupName(EditGroupNameRequest editGroupNameRequestObj)
        {
            ChangeAcNameResponse changeAcNameResponse = new ChangeAcNameResponse();
            changeAcNameResponse.IsSuccess = false;

            if (editGroupNameRequestObj == null)
            {
                // As with the other null checks, this returns at once with IsSuccess false and
                // this message set.
                changeAcNameResponse.Message = "Invalid response object";
                return changeAcNameResponse;
            }

            try
            {

                if (azureClientMobileService.client != null)
                {
                    // All three pairs travel in the body and are passed again as the parameters
                    // argument, as in AddGroup.
                    Dictionary<string, string> groupObject = new Dictionary<string, string>
                     {
                         {"Id",editGroupNameRequestObj.Id },
                         {"ConsumerId",editGroupNameRequestObj.ConsumerId},
                         {"Name",editGroupNameRequestObj.Name }
                     };

                    var data = JsonConvert.SerializeObject(groupObject);

                    var response = await azureClientMobileService.
                    QueryServiceWithRetryPolicy(() => azureClientMobileService.client.InvokeApiAsync("/api/AC/RenameGroup", new StringContent(data, Encoding.UTF8, "application/json"), HttpMethod.Post,
                         Constants.ClientHeader, groupObject));

                    changeAcNameResponse = (ChangeAcNameResponse)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(ChangeAcNameResponse));

                }
                return changeAcNameResponse;
            }
            catch (MobileServiceInvalidOperationException e)
            {
                logger.LogEvent(SmartAC.Interfaces.LoggingService.EventLevel.Info, "GroupServices:EditGroupName : " + e.Message, e.StackTrace);
                changeAcNameResponse = new ChangeAcNameResponse();
                // Same rule as AddGroup: a 401 propagates to the caller as an exception, and every
                // other service error becomes a failure result.
                if (e.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                changeAcNameResponse.IsSuccess = false;
                return changeAcNameResponse;
            }
            catch (Exception e)
            {
                logger.LogEvent(SmartAC.Interfaces.LoggingService.EventLevel.Info, "GroupServices:EditGroupName : " + e.Message, e.StackTrace);
                changeAcNameResponse = new ChangeAcNameResponse();
                changeAcNameResponse.IsSuccess = false;
                return changeAcNameResponse;
            }
        }

        /// <summary>
        /// Changes which ACs belong to a group, posting the group id, the AC id list and the
        /// GroupIdforAll value together in one request.
        /// </summary>
        public async Task<AddRemoveAcMappingResponse> AddRemoveAcgroup(AddRemoveAcMappingRequest addRemoveAcMappingRequest)
        {
            AddRemoveAcMappingResponse addRemoveAcResponse = new AddRemoveAcMappingResponse();
            addRemoveAcResponse.IsSuccess = false;

            if (addRemoveAcMappingRequest == null)
            {
                addRemoveAcResponse.Message = "Invalid request object";
                return addRemoveAcResponse;
            }

            try
            {
                if (azureClientMobileService.client != null)
                {
                    // Object values let non-string members such as the id list go into the body.
                    // This map type cannot be passed as string parameters, so null is passed for
                    // parameters below.
                    Dictionary<string, object> acGroupObject = new Dictionary<string, object>
                     {
                         
                         {"GroupId",addRemoveAcMappingRequest.GroupId },
                         {"ACIdList",addRemoveAcMappingRequest.ACIdList},
                         {"GroupIdforAll",addRemoveAcMappingRequest.GroupIdforAll}
                     };

                    var data = JsonConvert.SerializeObject(acGroupObject);

                    // Because parameters is null, the request values reach the server only through
                    // the JSON body.
                    var response = await azureClientMobileService.
                    QueryServiceWithRetryPolicy(() => azureClientMobileService.client.InvokeApiAsync("/api/AC/AddandRemoveGroupACMapping", new StringContent(data, Encoding.UTF8, "application/json"), HttpMethod.Post,
                         Constants.ClientHeader, null));


                    addRemoveAcResponse = (AddRemoveAcMappingResponse)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(AddRemoveAcMappingResponse));

                }
                return addRemoveAcResponse;
            }
            catch (MobileServiceInvalidOperationException e)
            {
                logger.LogEvent(SmartAC.Interfaces.LoggingService.EventLevel.Info, "GroupServices:AddRemoveAcgroup : " + e.Message, e.StackTrace);
                // Here the 401 check runs before the response object is recreated. The outcome
                // matches the other methods: either an exception or IsSuccess false.
                if (e.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                addRemoveAcResponse = new AddRemoveAcMappingResponse();
                addRemoveAcResponse.IsSuccess = false;
                return addRemoveAcResponse;
            }
            catch (Exception e)
            {
                // Errors outside the service's own error path, such as a failed read of the reply
                // body, are logged and end as a failure result.
                logger.LogEvent(SmartAC.Interfaces.LoggingService.EventLevel.Info, "GroupServices:AddRemoveAcgroup : " + e.Message, e.StackTrace);
                addRemoveAcResponse = new AddRemoveAcMappingResponse();
                addRemoveAcResponse.IsSuccess = false;
                return addRemoveAcResponse;
            }
        }

        /// <summary>
        /// Deletes the groups named in GroupIdList along with the GroupIdforAll value, following
        /// the same request and error path as AddRemoveAcgroup.
        /// </summary>
        public async Task<DeleteGroupResponse> DeleteGroup(DeleteGroupRequest deleteGroupRequest)
        {
            DeleteGroupResponse deleteGroupResponse = new DeleteGroupResponse();
            deleteGroupResponse.IsSuccess = false;

            if (deleteGroupRequest == null)
            {
                deleteGroupResponse.Message = "Invalid request object";
                return deleteGroupResponse;
            }

            try
            {
                if (azureClientMobileService.client != null)
                {
                    // Object values are used for the same reason as in AddRemoveAcgroup: the list
                    // is not a string.
                    Dictionary<string, object> groupIdList = new Dictionary<string, object>
                     {                         
                         {"GroupIdList",deleteGroupRequest.GroupIdList},
                         {"GroupIdforAll",deleteGroupRequest.GroupIdforAll}
                     };

                    var data = JsonConvert.SerializeObject(groupIdList);

                    // As in AddRemoveAcgroup, null parameters mean the group list reaches the
                    // server only through the JSON body.
                    var response = await azureClientMobileService.
                    QueryServiceWithRetryPolicy(() => azureClientMobileService.client.InvokeApiAsync("/api/AC/DeleteGroup", new StringContent(data, Encoding.UTF8, "application/json"), HttpMethod.Post,
                         Constants.ClientHeader, null));


                    // A successful call yields whatever IsSuccess and Message the server sent, not
                    // a value computed here.
                    deleteGroupResponse = (DeleteGroupResponse)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(DeleteGroupResponse));

                }
                return deleteGroupResponse;
            }
            catch (MobileServiceInvalidOperationException e)
            {
                logger.LogEvent(SmartAC.Interfaces.LoggingService.EventLevel.Info, "GroupServices:DeleteGroup : " + e.Message, e.StackTrace);
                if (e.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // A 401 leaves this method as an exception, so callers must handle it
                    // separately from IsSuccess false.
                    throw new Exception(AppResources.TokenExpired);
                }
                deleteGroupResponse = new DeleteGroupResponse();
                deleteGroupResponse.IsSuccess = false;
                return deleteGroupResponse;
            }
            catch (Exception e)
            {
                // Every remaining error is logged at Info level and reported only through
                // IsSuccess false, with no Message.
                logger.LogEvent(SmartAC.Interfaces.LoggingService.EventLevel.Info, "GroupServices:DeleteGroup : " + e.Message, e.StackTrace);
                deleteGroupResponse = new DeleteGroupResponse();
                deleteGroupResponse.IsSuccess = false;
                return deleteGroupResponse;
            }
        }

    }
}
