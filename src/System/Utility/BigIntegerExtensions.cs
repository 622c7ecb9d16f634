/*
 * Formats decimal number strings with Japanese myriad units, where each step in NumberUnitJpn adds
 * four digits. It also converts between plain digit strings and a digit-string form of E notation.
 * All work is done on characters by position: a leading '-' and everything from the first '.' are
 * split off first, and digits are not validated. Shortened results keep a whole part of one to
 * four digits, two further digits and the unit name.
 */
using UnityEngine;

namespace Game.System.Utility
{
    public static class BigIntegerExtensions
    {
		/// <summary>
		/// Index k stands for 10^(4k), from "" for the ones place up to index 16, so the 17 units
		/// together span 68 digits.
		/// </summary>
		private static string[] NumberUnitJpn = {"","万","億","兆","京","垓","秭","穣","溝","澗","正","載","極","恒河沙","阿僧祇","那由他","不可思議"};
        /// <summary>
        /// Example: "123456789" has length 9, so over_max_unit is 8 / 68 = 0 and unit is 8 / 4 = 2,
        /// giving "1.23億".
        /// </summary>
        public static string ConvertToNumerationJPN(this string number)
        {

            // Only an empty string is rejected here; "-" alone passes and comes back as "-".
            if (number.Length == 0)
            {
                Debug.LogError("ConvertToNumberNames : Error");
                return string.Empty;
            }

            // -は変換せずに後で付け足す
            string prefix = string.Empty;
            if (number[0] == '-')
            {
                prefix = "-";
                number = number.Substring(1);
            }

            // .以下は変換せずに後で付け足す
            string postfix = string.Empty;
            int pointPosition = number.IndexOf(".");
            if (0 <= pointPosition)
            {
                postfix = number.Substring(pointPosition);
                number = number.Substring(0, pointPosition);
            }

            // 数字ならここから下を通る
            int length = number.Length;

            // 単位配列の整数部
            int over_max_unit = (length - 1) / (NumberUnitJpn.Length * 4);

            // 単位配列の少数部
            int unit = ((length - 1) / 4) - (over_max_unit * NumberUnitJpn.Length);

            // 極端に大きい場合は最大
            if (0 < over_max_unit)
            {
                // The whole part takes length % 4 digits, or 4 when that remainder is 0:
                // "12345678" keeps "1234" and gives "1234.56万".
                int lengthA = (length % 4 != 0 ? length % 4 : 4);
                int lengthB = 2;
                // Later digits are cut off rather than rounded, and the fraction held in postfix
                // is dropped.
                number = prefix + number.Substring(0, lengthA) + "." + number.Substring(lengthA, lengthB);
                // Past 68 digits the unit index wraps around and "∞+" plus the wrap count is
                // appended. For example, 69 digits give over_max_unit 1 and unit 0, so "1.23∞+1";
                // 73 digits give "1.23万∞+1".
                number += NumberUnitJpn[unit] + "∞+" + over_max_unit;
            }
            else if (1 <= unit)
            {
                int lengthA = (length % 4 != 0 ? length % 4 : 4);
                int lengthB = 2;
                number = prefix + number.Substring(0, lengthA) + "." + number.Substring(lengthA, lengthB);
                number += NumberUnitJpn[unit];
            }
            else
            {
                // Under five digits the number comes back whole, with its sign and fraction.
                number = prefix + number + postfix;
            }


            return number;
        }

        /// <summary>
        /// Follows the same rules as the single-string overload but returns the number and unit
        /// separately. outUnit stays empty under five digits, and both outputs stay empty for empty
        /// input.
        /// </summary>
        public static void ConvertToNumerationJPN(this string number,out string outNumber, out string outUnit)
        {
            outNumber = string.Empty;
            outUnit = string.Empty;
            
            if (number.Length == 0)
            {
                Debug.LogError("ConvertToNumberNames : Error");
                return;
            }

            // -は変換せずに後で付け足す
            string prefix = string.Empty;
            if (number[0] == '-')
            {
                prefix = "-";
                number = number.Substring(1);
            }

            // .以下は変換せずに後で付け足す
            string postfix = string.Empty;
            int pointPosition = number.IndexOf(".");
            if(0 <= pointPosition)
            {
                postfix = number.Substring(pointPosition);
                number = number.Substring(0,pointPosition);
            }

            // 数字ならここから下を通る
            int length = number.Length;

            // 単位配列の整数部
            int over_max_unit = (length - 1) / (NumberUnitJpn.Length * 4);

            // 単位配列の少数部
            int unit = ((length - 1) / 4) - (over_max_unit * NumberUnitJpn.Length);

            // 極端に大きい場合は最大
            if (0 < over_max_unit)
            {
                int lengthA = (length % 4 != 0 ? length % 4 : 4);
                int lengthB = 2;
                outNumber = prefix + number.Substring(0, lengthA) + "." + number.Substring(lengthA, lengthB);
                outUnit = NumberUnitJpn[unit] + "∞+" + over_max_unit;
            }
            else if (1 <= unit)
            {
                int lengthA = (length % 4 != 0 ? length % 4 : 4);
                int lengthB = 2;
                outNumber = prefix + number.Substring(0, lengthA) + "." + number.Substring(lengthA, lengthB);
                outUnit = NumberUnitJpn[unit];
            }
            else
            {
                outNumber = prefix + number + postfix;
            }
        }
        
        /// <summary>
        /// Shortens the unit to its first character: "12.34恒河沙" becomes "12.34恒", while "1.23億" is
        /// unchanged.
        /// </summary>
        public static string ConvertToShrinkNumerationJPN(this string number)
        {
            string outNumer, outUnit;
            ConvertToNumerationJPN(number, out outNumer, out outUnit);

            string retVal;

            if(outUnit.Contains("∞"))
            {
                int pos = outUnit.IndexOf("∞");
                int pointPos = outNumer.IndexOf(".");
                // In the ∞ case the long form always has a '.' after the sign and one to four
                // digits, so this branch keeps only the whole part.
                if(1 <= pointPos)
                {
                    retVal = outNumer.Substring(0, pointPos);
                }
                else if(4 <= outNumer.Length)
                {
                    retVal = outNumer.Substring(0, 4);
                }
                else
                {
                    retVal = outNumer;
                }

                // A unit of zero or one character before "∞" is kept whole. Longer units keep
                // their first character and the "∞+n" tail, so "12.34恒河沙∞+1" becomes "12恒∞+1".
                if (pos <= 1)
                {
                    retVal += outUnit;
                }
                else
                {
                    retVal += outUnit.Substring(0, 1) + outUnit.Substring(pos);
                }
            }else if(1 <= outUnit.Length)
            {
                retVal = outNumer + outUnit[0];
            }
            else
            {
                retVal = outNumer;
            }
            return retVal;
        }

        /// <summary>
        /// Out-parameter form of the shortening above, giving the same results split into number
        /// and unit. Unlike the string version, it is not an extension method.
        /// </summary>
        public static void ConvertToShrinkNumerationJPN(string number, out string outNumber, out string outUnit)
        {
            ConvertToNumerationJPN(number, out outNumber, out outUnit);

            if (outUnit.Contains("∞"))
            {
                int pos = outUnit.IndexOf("∞");
                int pointPos = outNumber.IndexOf(".");
                if (1 <= pointPos)
                {
                    outNumber = outNumber.Substring(0, pointPos);
                }
                else if (4 <= outNumber.Length)
                {
                    outNumber = outNumber.Substring(0, 4);
                }

                if (2 <= pos)
                {
                    outUnit = outUnit.Substring(0, 1) + outUnit.Substring(pos);
                }
            }else if(1 <= outUnit.Length)
            {
                outUnit = outUnit.Substring(0, 1);
            }
        }

        /// <summary>
        /// Expands a value like "1.2345E+6" by moving fraction digits into the whole part and
        /// padding with zeros, giving "1234500". Input without "E+" is returned unchanged.
        /// </summary>
        public static string ConvertExponentNotationToDecimal(string e)
        {
            if (e.IndexOf("E+") < 0)
            {
                return e;
            }
            var splitStrE = e.Split(new[] { "E+" }, global::System.StringSplitOptions.RemoveEmptyEntries);
            if (splitStrE.Length < 2)
            {
                return e;
            }
            var splitStrPoint = splitStrE[0].Split(new[] { "." }, global::System.StringSplitOptions.RemoveEmptyEntries);
            // int.Parse throws FormatException when the exponent is not an integer. Fraction
            // digits beyond the exponent count are dropped, so "1.2345E+2" gives "123".
            int loopCount = int.Parse(splitStrE[1]);
            string retStr = splitStrPoint[0];

            for (int i = 0; i < loopCount; i++)
            {
                if (2 <= splitStrPoint.Length && i < splitStrPoint[1].Length)
                {
                    retStr += splitStrPoint[1][i];
                }
                else
                {
                    retStr += "0";
                }
            }
            return retStr;
        }

        /// <summary>
        /// Writes a number of five or more digits as a whole part of one to four digits, as in
        /// ConvertToNumerationJPN, followed by two further digits, the literal "99" and an exponent
        /// equal to the remaining digit count. For example, "123456789" gives "1.2399E+8". Shorter
        /// numbers return unchanged, and empty input returns "0".
        /// </summary>
        public static string ConvertDecimalToExponentNotation(string number)
        {
            if (number.Length == 0)
            {
                Debug.LogError("ConvertToNumberNames : Error");
                return "0";
            }
            string prefix = string.Empty;
            if (number[0] == '-')
            {
                prefix = "-";
                number = number.Substring(1);
            }

            // .以下は変換せずに後で付け足す
            string postfix = string.Empty;
            int pointPosition = number.IndexOf(".");
            if (0 <= pointPosition)
            {
                postfix = number.Substring(pointPosition);
                number = number.Substring(0, pointPosition);
            }

            int length = number.Length;

            if (5 <= length)
            {
                int lengthA = (length % 4 != 0 ? length % 4 : 4);
                int lengthB = 2;
                // Passed back through ConvertExponentNotationToDecimal, "1.2399E+8" becomes
                // "123990000".
                number = prefix + number.Substring(0, lengthA) + "." + number.Substring(lengthA, lengthB) + "99";
                number += "E+" + (length - lengthA);
            }
            else
            {
                number = prefix + number + postfix;
            }

            return number;
        }
    }
}
