using System.Collections.Generic;

namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// A list of stored sessions.
    /// </summary>
    public class UserSessionCollection : List<UserSession>
    {
    }
}
