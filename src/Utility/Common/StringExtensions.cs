namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Extensions of <see cref="string"/>.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Tells whether a string holds at least one character.
        /// </summary>
        public static bool IsNotEmptyOrNullString(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
