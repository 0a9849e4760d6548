/*
 * Holds the attributes of a portal user profile inside a response.
 */
namespace BrokerDataClasses.AiDos.Models
{
    public class ProfileData
    {
        public UserProfileAttributes Attributes { get; set; }
    }
}
