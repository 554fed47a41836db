// Stand-in for DalneLia.CCSystem.Validator.UriValidater, a library of the maker's that this repo
// does not hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalneLia.CCSystem.Validator
{
    public static class UriValidater
    {
        /// <summary>
        /// True when <paramref name="url"/> is an absolute URI whose scheme is one of
        /// <paramref name="schemes"/> (case-insensitive).
        /// </summary>
        public static bool IsSupportedScheme(string url, List<string> schemes)
        {
            return !string.IsNullOrWhiteSpace(url)
                   && Uri.TryCreate(url, UriKind.Absolute, out var uri)
                   && schemes != null
                   && schemes.Any(s => string.Equals(s, uri.Scheme, StringComparison.OrdinalIgnoreCase));
        }
    }
}
