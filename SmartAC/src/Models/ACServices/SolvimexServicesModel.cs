/*
 * Request bodies for changing which ACs belong to a group, given a list of AC ids. They also cover
 * fetching a consumer's ACs by type and deleting a list of groups in one call.
 */
using System.Collections.Generic;
namespace SmartAC.Models.ACServices
{
    #region Add Remove AC Request
    /// <summary>
    /// Add Remove AC Request Model
    /// </summary>
    public class AddRemoveAcMappingRequest
    {
        public string GroupId { get; set; }
        public string GroupIdforAll { get; set; }
        public List<string> ACIdList { get; set; }
    }

    public class SolvimexACRequest
    {
        public string consumerId { get; set; }
        public string acType { get; set; }
    }
    #endregion

    #region Delete Group Requent
    /// <summary>
    /// Delete Group Request
    /// </summary>
    public class DeleteGroupRequest
    {
        public string GroupIdforAll { get; set; }
        public List<string> GroupIdList { get; set; }
    }
    #endregion
}
