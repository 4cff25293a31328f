namespace SocketEngine.Extensions
{
    /// <summary>
    /// String checks shared by the managers, the protocol helpers and the bots.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True for a whole number, a leading sign allowed, such as "12" or "-1".
        /// </summary>
        public static bool isNumeric(this string value)
        {
            return int.TryParse(value, out _);
        }

        /// <summary>
        /// True when the string is null or empty.
        /// </summary>
        public static bool isNull(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// True for an IRC channel name: a leading #, &amp;, + or ! and no space, comma or bell.
        /// </summary>
        public static bool isValidChannel(this string value)
        {
            return !value.isNull() && "#&+!".Contains(value[0]) && value.IndexOfAny(new[] { ' ', ',', '\a' }) < 0;
        }
    }
}
