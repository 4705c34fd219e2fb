/*
 * Plain icon, title and subtitle record for one app service entry.
 */
namespace SmartAC.Models.AppServiceModels
{
    public class AppServiceModel
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
    }
}
