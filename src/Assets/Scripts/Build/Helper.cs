/*
 * Supplies the name transformations and random values that the code generators share. Case
 * conversions all go through the private MakeHump step, which joins underscore-separated words.
 * MakeBigHump and MakeSmallHump then fix the first letter, and SortName and MakeAbbreviation build
 * on MakeBigHump. MakePlural and MakeSingle apply ordered English suffix rules. The random helpers
 * all draw from one static Random, so their results come from a single shared sequence.
 */
using System;

namespace Build
{
    /// <summary>
    /// 构建工具
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// 两个模型之前的关系排序
        /// </summary>
        /// <param name="relationObject"></param>
        /// <returns></returns>
        public static string SortRelationModuleName(Models.RelationObject relationObject)
        {
            // Gives one name for a relation from its two module names; SortName orders them
            // itself, so a relation and its reverse give the same string.
            return SortName(relationObject.moduleObject.name, relationObject.aimModuleObject.name);
        }


        /// <summary>
        /// 两个名字之前的排序
        /// </summary>
        /// <param name="frontName"></param>
        /// <param name="behindName"></param>
        /// <returns></returns>
        public static string SortName(string frontName, string behindName)
        {
            // Both names become upper camel case before comparing, so "user_role" and "UserRole"
            // sort and join the same way; an empty name throws inside MakeBigHump.
            frontName = Helper.MakeBigHump(frontName);
            behindName = Helper.MakeBigHump(behindName);
            // The shorter name goes first so that indexing behindChar with positions from
            // frontChar stays in range in the loop below.
            if (frontName.Length > behindName.Length)
            {
                string tem = frontName;
                frontName = behindName;
                behindName = tem;
            }

            // Non-ASCII characters encode as '?', so names that differ only there stay in length
            // order.
            byte[] frontChar = System.Text.Encoding.ASCII.GetBytes(frontName);
            byte[] behindChar = System.Text.Encoding.ASCII.GetBytes(behindName);
            int i = 0;
            // Swaps at the first differing byte; if one name is a prefix of the other, the shorter
            // stays first. Example: "user" and "admin" become "User" and "Admin"; 'U' (85) > 'A'
            // (65) swaps them, giving "AdminUser" whichever order the two were passed in.
            foreach (byte c in frontChar)
            {
                if (c > behindChar[i])
                {
                    string tem = frontName;
                    frontName = behindName;
                    behindName = tem;
                    break;
                }
                else if (c < behindChar[i])
                {
                    break;
                }

                i++;
            }

            return frontName + behindName;
        }


        /// <summary>
        /// 复数转单数
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string MakeSingle(string name)
        {
            // Rules are tried in order and the first match wins: "categories" also fits regex4, so
            // regex1 must come first to give "category". Other examples: "days" -> "day", "boxes"
            // -> "box", "users" -> "user". Endings "us" and "ss" are excluded by regex4, and a
            // name matching no rule comes back unchanged.
            System.Text.RegularExpressions.Regex regex1 = new System.Text.RegularExpressions.Regex(@"(?<keep>[^aeiou])ies$");
            System.Text.RegularExpressions.Regex regex2 = new System.Text.RegularExpressions.Regex(@"(?<keep>[aeiou]y)s$");
            System.Text.RegularExpressions.Regex regex3 = new System.Text.RegularExpressions.Regex(@"(?<keep>[sxzh])es$");
            System.Text.RegularExpressions.Regex regex4 = new System.Text.RegularExpressions.Regex(@"(?<keep>[^sxzhyu])s$");

            if (regex1.IsMatch(name)) return regex1.Replace(name, "${keep}y");
            if (regex2.IsMatch(name)) return regex2.Replace(name, "${keep}");
            if (regex3.IsMatch(name)) return regex3.Replace(name, "${keep}");
            if (regex4.IsMatch(name)) return regex4.Replace(name, "${keep}");

            return name;
        }


        /// <summary>
        /// 单数转复数
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string MakePlural(string name)
        {
            // Mirrors MakeSingle in the same order: "category" -> "categories", "day" -> "days",
            // "box" -> "boxes", "user" -> "users". An empty name matches nothing and comes back
            // empty.
            System.Text.RegularExpressions.Regex regex1 = new System.Text.RegularExpressions.Regex(@"(?<keep>[^aeiou])y$");
            System.Text.RegularExpressions.Regex regex2 = new System.Text.RegularExpressions.Regex(@"(?<keep>[aeiou]y)$");
            System.Text.RegularExpressions.Regex regex3 = new System.Text.RegularExpressions.Regex(@"(?<keep>[sxzh])$");
            System.Text.RegularExpressions.Regex regex4 = new System.Text.RegularExpressions.Regex(@"(?<keep>[^sxzhy])$");

            if (regex1.IsMatch(name)) return regex1.Replace(name, "${keep}ies");
            if (regex2.IsMatch(name)) return regex2.Replace(name, "${keep}s");
            if (regex3.IsMatch(name)) return regex3.Replace(name, "${keep}es");
            if (regex4.IsMatch(name)) return regex4.Replace(name, "${keep}s");

            return name;
        }


        /// <summary>
        /// 转大驼峰
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string MakeBigHump(string name)
        {
            // Joins the underscore words first, then upper-cases only the first character, e.g.
            // "user_role" -> "UserRole". An empty name throws ArgumentOutOfRangeException from
            // Substring.
            name = Helper.MakeHump(name);
            return name.Substring(0, 1).ToUpper() + name.Substring(1);
        }

        /// <summary>
        /// 转小驼峰
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string MakeSmallHump(string name)
        {
            // Same as MakeBigHump except that it lowers the first character: "User_role" ->
            // "userRole".
            name = Helper.MakeHump(name);
            return name.Substring(0, 1).ToLower() + name.Substring(1);
        }


        /// <summary>
        /// 转驼峰
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string MakeHump(string name)
        {
            // Each match is an underscore plus one letter. String.Replace swaps every occurrence
            // of that pair for the upper-case letter, so repeated pairs are all handled, and an
            // underscore not followed by a letter is kept.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("_([a-zA-Z])");
            foreach (System.Text.RegularExpressions.Match match in regex.Matches(name))
            {
                name = name.Replace(match.Value, match.Value.Substring(1, 1).ToUpper());
            }

            return name;
        }

        /// <summary>
        /// 转蛇形
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string MakeSnakelike(string name)
        {
            // Splits only where a lower-case letter meets an upper-case one, then lowers the first
            // letter: "UserName" -> "User_name" -> "user_name". Empty input throws at the final
            // Substring.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("([a-z])([A-Z])");
            foreach (System.Text.RegularExpressions.Match match in regex.Matches(name))
            {
                string newMatch = match.Value.Substring(0, 1) + "_" + match.Value.Substring(1, 1).ToLower();
                name = name.Replace(match.Value, newMatch);
            }

            return name.Substring(0, 1).ToLower() + name.Substring(1);
        }


        /// <summary>
        /// 名字缩写
        /// </summary>
        public static string MakeAbbreviation(string name)
        {
            // Collects the capitals of the upper-camel form and lowers them: "user_role" ->
            // "UserRole" -> "UR" -> "ur".
            name = Helper.MakeBigHump(name);
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("([A-Z])");
            System.Text.RegularExpressions.MatchCollection match1 = regex.Matches(name);
            string matchString = "";
            foreach (System.Text.RegularExpressions.Match item in match1)
            {
                matchString += item.Value;
            }

            return matchString.ToLower();
        }


        /// <summary>
        /// 随机数
        /// </summary>
        /// <returns></returns>
        public static int RandomNumber()
        {
            // Random.Next excludes max, so this returns 0 to int.MaxValue - 1. The byte and short
            // overloads below likewise never return their max.
            return RandomNumber(0, int.MaxValue);
        }


        public static int RandomNumber(int min, int max)
        {
            return rd.Next(min, max);
        }


        /// <summary>
        /// Builds size characters. isNum gives digits; otherwise isLower -1 mixes cases per
        /// character, 0 gives upper case and a positive value lower case. Convert.ToInt32 rounds,
        /// so 25 * NextDouble() + 65 lands in 65 to 90 ('A' to 'Z') and 9 * NextDouble() + 48 gives
        /// '0' to '9'.
        /// </summary>
        public static string RandomString(int size, bool isNum = false, int isLower = -1)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            char ch = '0';
            for (int i = 0; i < size; i++)
            {
                if (isNum)
                {
                    ch = Convert.ToChar(Convert.ToInt32(9 * rd.NextDouble() + 48));
                }
                else if (isLower == -1)
                {
                    // The case is picked per character from the parity of a rounded random value
                    // in 0 to size. Example: size 10 and NextDouble 0.34 give 3, which is odd, so
                    // the base is 97 and the letter is lower case.
                    int isA = Convert.ToInt32(size * rd.NextDouble()) % 2 == 0 ? 65 : 97;
                    ch = Convert.ToChar(Convert.ToInt32(25 * rd.NextDouble() + isA));
                }
                else if (isLower == 0)
                {
                    ch = Convert.ToChar(Convert.ToInt32(25 * rd.NextDouble() + 65));
                }
                else if (isLower > 0)
                {
                    ch = Convert.ToChar(Convert.ToInt32(25 * rd.NextDouble() + 97));
                }

                builder.Append(ch);
            }

            return builder.ToString();
        }

        private static Random rd = new Random();
        private static DateTime _minDate = new DateTime(1990, 1, 1);
        /// <summary>
        /// Fixed when the class is first initialised, so a long session keeps the date it started
        /// with.
        /// </summary>
        private static DateTime _maxDate = DateTime.Now.Date;

        public static DateTime RandomDate()
        {
            return RandomDate(_minDate, _maxDate);
        }


        public static DateTime RandomDate(DateTime minDate, DateTime maxDate)
        {
            // Counts whole days between the bounds. Next excludes its upper bound, so maxDate
            // itself is never returned, and minDate's time of day is kept. Equal bounds give
            // minDate; a maxDate before minDate makes the count negative and Next throws.
            int dateInt = (int) (maxDate.Subtract(minDate).TotalDays);
            int randomint = rd.Next(0, dateInt);
            return minDate.AddDays(randomint);
        }


        public static bool RandomBoolean()
        {
            return rd.Next(2) > 0;
        }


        public static char RandomChar()
        {
            // Upper-case 'A' to 'Z', by the same rounding as RandomString.
            return Convert.ToChar(Convert.ToInt32(25 * rd.NextDouble() + 65));
        }


        public static byte RandomByte()
        {
            return RandomByte(0, byte.MaxValue);
        }


        public static byte RandomByte(byte min, byte max)
        {
            return (byte) RandomNumber(min, max);
        }


        public static short RandomShort()
        {
            return RandomShort(0, short.MaxValue);
        }


        public static short RandomShort(short min, short max)
        {
            return (short) RandomNumber(min, max);
        }
    }
}
