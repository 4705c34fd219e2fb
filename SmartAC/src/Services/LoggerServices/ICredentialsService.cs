/*
 * Contract for saving, reading, deleting and checking a set of credentials made up of user name,
 * status, consumer ID and consumer master ID.
 */
namespace SmartAC.Services.LoggerServices
{
    public interface ICredentialsService
    {
        string UserName { get; }
        string Status { get; }
        string ConsumerID { get; }
        string ConsumerMasterId { get; }

        /// <summary>
        /// The parameters follow the same order as the properties above.
        /// </summary>
        void SaveCredentials(string userName, string savedstatus, string consumerid, string consumerMasterId);
        void DeleteCredentials();
        bool DoCredentialsExist();

    }
}
