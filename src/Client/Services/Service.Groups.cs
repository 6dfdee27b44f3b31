using System;
using Common.Helper;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Groups;

namespace Client.Services
{
    public partial class Service
    {
        #region Groups

        /// <summary>
        /// The groups that match the filter (one page of them when the filter carries one), or
        /// null when the call fails.
        /// </summary>
        public GroupsModel[] GetGroups(GroupsFilter filter)
        {
            return post(new GetGroupsRequest(filter))?.Groups;
        }

        /// <summary>
        /// How many groups match the filter; 0 when the call fails.
        /// </summary>
        public int GetGroupsCount(GroupsFilter filter)
        {
            return post(new GetGroupsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The group with its lines, or null when the call fails.
        /// </summary>
        public GroupsModel GetGroup(long id, bool includeUseCount)
        {
            return post(new GetGroupRequest(id, includeUseCount))?.GroupsModel;
        }

        /// <summary>
        /// The server's answer; when the call fails, an answer with Result false.
        /// </summary>
        public DeleteGroupsResponse DeleteGroups(long[] ids)
        {
            return post(new DeleteGroupsRequest(ids)) ?? new DeleteGroupsResponse();
        }

        /// <summary>
        /// The server's answer with the group as stored, a refusal (Result false, with its
        /// MessageCode) included; when the call fails, an answer with Result false and no message
        /// code.
        /// </summary>
        public AddOrUpdateGroupsResponse AddOrUpdateGroup(GroupsModel groupsModel)
        {
            try
            {
                AddOrUpdateGroupsResponse response = _client.EncryptedClient.Post(new AddOrUpdateGroupsRequest(groupsModel));
                if (response == null || !response.Result)
                {
                    Logger.Error($"{nameof(AddOrUpdateGroupsRequest)}: the server did not carry out the request.");
                }
                return response ?? new AddOrUpdateGroupsResponse();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 0, nameof(AddOrUpdateGroupsRequest));
                return new AddOrUpdateGroupsResponse();
            }
        }

        #endregion Groups
    }
}
