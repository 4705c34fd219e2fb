/*
 * Declares no fields or properties, and its constructor only allows plain instantiation.
 */
namespace SmartAC.Models.SchedulerModels.ResponseModel
{
   public class SchedulerResponseModel
    {

        public SchedulerResponseModel()
        {

        }
    }
}
