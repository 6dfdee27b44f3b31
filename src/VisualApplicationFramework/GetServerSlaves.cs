using System.Collections.Generic;
using Common.Model;
using Common.Model.Filter;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Reads the slave servers of a master server (Service.GetServerSlaves).
    /// </summary>
    public delegate IEnumerable<ServerSlaveModel> GetServerSlaves(ServerSlaveFilter filter);
}
