using System.Collections.Generic;

namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// The consumer's groups, each with its units.
    /// </summary>
    public class SolvimexACResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
        public List<ResObj> ResObj { get; set; }
    }

    /// <summary>
    /// How many units the consumer has, in total and by kind.
    /// </summary>
    public class ACCountResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
        public ACCount ResObj { get; set; }
    }

    /// <summary>
    /// Reply to renaming a unit or a group.
    /// </summary>
    public class ChangeAcNameResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }

    /// <summary>
    /// Reply to adding a group; ResObj is set when the group was made.
    /// </summary>
    public class AddGroupnameResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
        public object ResObj { get; set; }
    }

    /// <summary>
    /// Reply to moving units into or out of a group.
    /// </summary>
    public class AddRemoveAcMappingResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }

    /// <summary>
    /// Reply to deleting groups.
    /// </summary>
    public class DeleteGroupResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }
}
