using System;

namespace TrackIt.Framework.ErrorHandling
{
    /// <summary>
    /// Base of every framework exception: it carries an error code and the arguments that describe
    /// the error, both named in its message.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        private readonly ErrorCode _errorCode;

        /// <summary>
        /// Initializes a new instance with an error code and its arguments.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="arguments">The values that describe the error.</param>
        public BaseException(ErrorCode code, params object[] arguments)
            : this(null, code, arguments)
        {
        }

        /// <summary>
        /// Initializes a new instance with the exception that caused it, an error code and its arguments.
        /// </summary>
        /// <param name="inner">The exception that caused this one.</param>
        /// <param name="code">The error code.</param>
        /// <param name="arguments">The values that describe the error.</param>
        public BaseException(Exception inner, ErrorCode code, params object[] arguments)
            : base(FormatMessage(code, arguments), inner)
        {
            _errorCode = code;
        }

        /// <summary>
        /// Initializes a new instance that wraps an unexpected exception.
        /// </summary>
        /// <param name="inner">The exception that caused this one.</param>
        public BaseException(Exception inner)
            : this(inner, ErrorCode.Unexpected, inner == null ? null : inner.Message)
        {
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public ErrorCode ErrorCode
        {
            get { return _errorCode; }
        }

        /// <summary>
        /// Names the code by the member of the component enumeration that defines its value, followed
        /// by the arguments.
        /// </summary>
        private static string FormatMessage(ErrorCode code, object[] arguments)
        {
            string name = code.ToString();
            foreach (Type type in typeof(BaseException).Assembly.GetTypes())
            {
                if (type.IsEnum && type.Name.EndsWith("ErrorCode", StringComparison.Ordinal) &&
                    Enum.IsDefined(type, (int) code))
                {
                    name = type.Name + "." + Enum.GetName(type, (int) code);
                    break;
                }
            }
            if (arguments == null || arguments.Length == 0)
            {
                return name;
            }
            return name + ": " + string.Join(", ", arguments);
        }
    }
}
