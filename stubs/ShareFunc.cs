// Stand-in for the maker's ShareFunc helper library, which can't be had: only the members basePage calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ShareFunc
{
    /// <summary>
    /// 字典輔助程式
    /// </summary>
    public static class DictionaryExt
    {
        /// <summary>
        /// 取得 key 的值，無此 key 時為 null
        /// </summary>
        public static string GetValue(this Dictionary<string, string> dict, string key, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return dict.FirstOrDefault(p => string.Equals(p.Key, key, comparison)).Value;
        }
    }
}
