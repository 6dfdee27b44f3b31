using Common.Model;

namespace Common.Service.ServiceModel.Users
{
    public class AddOrUpdateUserResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public UserModel User { get; set; }
    }
}
