namespace SchoolApp.Base.Helpers
{
    public enum VersionCompareType
    {
        Less,
        Equal,
        Greater
    }

    public static class VersionHelper
    {
        /// <summary>
        /// Compares two dotted version numbers ("2.1.10" is greater than "2.1.9"). A missing or
        /// unreadable version on either side gives Equal, so no newer version is reported.
        /// </summary>
        public static VersionCompareType CompareVersion(this string version, string otherVersion)
        {
            if (!Version.TryParse(version, out Version first) || !Version.TryParse(otherVersion, out Version second))
            {
                return VersionCompareType.Equal;
            }

            int result = first.CompareTo(second);

            return result > 0 ? VersionCompareType.Greater : result < 0 ? VersionCompareType.Less : VersionCompareType.Equal;
        }
    }
}
