/*
 * Request bodies for creating a group under a consumer and for renaming an existing group
 * identified by Id.
 */
namespace SmartAC.Models.ACServices
{
    public class AddGroupnameRequest
    {
        public string ConsumerId { get; set; }
        public string Name { get; set; }
    }

    public class EditGroupNameRequest
    {
        public string Id { get; set; }
        public string ConsumerId { get; set; }
        public string Name { get; set; }
    }
}
