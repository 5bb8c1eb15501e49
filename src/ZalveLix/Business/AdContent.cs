/*
 * Positional record grouping an ad's integer type, URL list, method and content string.
 */
using System.Collections.Generic;

namespace ZalveLix.Business
{
    /// <summary>
    /// Record equality compares urls by list reference, not by its elements.
    /// </summary>
    public record AdContent(int type, List<string> urls, string method, string conetnt);
}
