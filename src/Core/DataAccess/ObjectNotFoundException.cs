using System;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.DataAccess
{
    /// <summary>
    /// Thrown when no stored object matches a look-up.
    /// </summary>
    [Serializable]
    public class ObjectNotFoundException : BaseException
    {
        /// <summary>Initializes a new instance naming what was looked for.</summary>
        public ObjectNotFoundException(params object[] arguments)
            : base((ErrorCode) DataAccessErrorCode.ObjectNotFound, arguments)
        {
        }
    }
}
