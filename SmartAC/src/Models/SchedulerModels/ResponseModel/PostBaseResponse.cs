/*
 * Reply envelope that carries only the success flag, with no payload.
 */
namespace SmartAC.Models.SchedulerModels.ResponseModel
{
    public class PostBaseResponse
    {
        public bool IsSuccess { get; set; }
    }
}
