/*
 * Lowercases the first character with invariant rules, so PageType becomes pageType for the
 * converters' camelCase key lookup; null and empty pass through.
 */
using System;
using System.Linq.Expressions;

namespace SchoolApp.Shared.Extensions
{
    public static class StringExtensions
    {
        public static string ToCamelCaseString(this string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                return char.ToLowerInvariant(str[0]) + str.Substring(1);
            }
            return str;
        }
    }

}
