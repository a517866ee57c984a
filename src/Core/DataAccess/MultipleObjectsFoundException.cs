using System;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.DataAccess
{
    /// <summary>
    /// Thrown when more than one stored object matches a look-up that expects one.
    /// </summary>
    [Serializable]
    public class MultipleObjectsFoundException : BaseException
    {
        /// <summary>Initializes a new instance naming what was looked for.</summary>
        public MultipleObjectsFoundException(params object[] arguments)
            : base((ErrorCode) DataAccessErrorCode.MultipleObjectsFound, arguments)
        {
        }
    }
}
