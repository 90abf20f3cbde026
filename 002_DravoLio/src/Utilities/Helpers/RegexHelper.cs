/*
 * Wraps Regex matching in helpers that build a new Regex from the pattern on every call.
 * Null-argument and timeout errors are logged, and the helper returns false or an empty string
 * instead of throwing for those cases.
 */
using NLog;
using System;
using System.Text.RegularExpressions;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// 正则帮助类
    /// </summary>
    public class RegexHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 判断输入是否匹配模式（不空格，区分大小写）
        /// </summary>
        public static bool IsMatch(string inputStr, string patternStr)
        {
            return IsMatch(inputStr, patternStr, false, false);
        }

        /// <summary>
        /// 判断输入是否匹配模式（不空格）
        /// </summary>
        public static bool IsMatch(string inputStr, string patternStr, bool ifIgnoreCase)
        {
            return IsMatch(inputStr, patternStr, ifIgnoreCase, false);
        }

        /// <summary>
        /// 判断输入是否匹配模式
        /// </summary>
        public static bool IsMatch(string inputStr, string patternStr, bool ifIgnoreCase, bool ifValidateWhiteSpace)
        {
            bool ok = false;
            try
            {
                // With ifValidateWhiteSpace false, null, empty or whitespace-only input is
                // rejected before the pattern is built. With it true, such input reaches the
                // regex, and a null input ends in the ArgumentNullException branch and returns
                // false.
                if (!ifValidateWhiteSpace && string.IsNullOrWhiteSpace(inputStr))
                {
                    return false;
                }
                Regex reg = null;
                if (ifIgnoreCase)
                {
                    reg = new Regex(patternStr, RegexOptions.IgnoreCase);
                }
                else
                {
                    reg = new Regex(patternStr);
                }
                ok = reg.IsMatch(inputStr);
            }
            catch (ArgumentNullException ane)
            {
                _logger.Error(ane.Message);
            }
            catch (RegexMatchTimeoutException rmte)
            {
                _logger.Error(rmte.Message);
            }
            return ok;
        }

        /// <summary>
        /// 获取正则表达式的第一个匹配值
        /// </summary>
        public static string GetMatchValue(string inputStr, string patternStr)
        {
            string matchValue = "";
            try
            {
                // A malformed pattern throws an ArgumentException from the constructor, which
                // neither method catches.
                Regex reg = new Regex(patternStr);
                Match match = reg.Match(inputStr);
                // When nothing matches, Match.Value is the empty string, the same result as a
                // logged null argument.
                matchValue = match.Value;
            }
            catch (ArgumentNullException ane)
            {
                _logger.Error(ane.Message);
            }
            catch (RegexMatchTimeoutException rmte)
            {
                _logger.Error(rmte.Message);
            }
            return matchValue;
        }
    }
}
