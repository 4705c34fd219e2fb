/*
 * Declares group calls for creating, renaming, and adding or removing units; renaming returns
 * ChangeAcNameResponse rather than a group-specific type.
 */
using SmartAC.Models.ACServices;
using System.Threading.Tasks;

namespace SmartAC.Interfaces.GroupServices
{
    public interface IGroupServices
    {
        Task<AddGroupnameResponse> AddGroup(AddGroupnameRequest groupRequestObj);
        Task<ChangeAcNameResponse> EditGroupName(EditGroupNameRequest editGroupNameRequestObj);
        Task<AddRemoveAcMappingResponse> AddRemoveAcgroup(AddRemoveAcMappingRequest addRemoveAcMappingRequest);

    }
}
