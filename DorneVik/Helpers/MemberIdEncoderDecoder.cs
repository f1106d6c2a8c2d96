/*
 * Converts member ids between a digit form and a letter form, both starting with "TA". Each digit
 * 0–9 maps to the letter at that index in a shared ten-letter table.
 */
using System;
using System.Text;

namespace DorneVik.Helpers
{
    public static class MemberIdEncoderDecoder
    {
        static char[] alphabets = new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J'};
        #region PublicMethods

        /// <summary>
        /// To convert character string to Number string
        /// </summary>
        /// <param name="stringInput"></param>
        /// <returns></returns>
        public static string StringToMemberid(string stringInput)
        {
            // The first two characters are treated as the prefix and skipped, whatever they are.
            string tarStr = stringInput.Substring(2);
            var memberIdBuilder = new StringBuilder("TA");
            foreach (var c in tarStr)
            {
                // A letter outside A–J gives -1, which is appended as "-1".
                var digit = Array.IndexOf(alphabets, c);
                memberIdBuilder.Append(digit.ToString());
            }
            return memberIdBuilder.ToString();
        }

        /// <summary>
        /// To convert Number string to character string
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public static string MemberIdToString(string memberId)
        {
            // Upper-casing lets a lowercase prefix match. Only the text between the first "TA" and
            // the next one is kept.
            string tarStr = memberId.ToUpper().Split("TA")[1];
            var memberIdBuilder = new StringBuilder("TA");
            foreach (var c in tarStr)
            {
                var pos = (byte)c;
                // For '0'–'9', code modulo 48 gives the digit, so "TA305" becomes "TADAF".
                memberIdBuilder.Append(alphabets[pos % 48]);
            }
            return memberIdBuilder.ToString();
        }
        #endregion

    }
}
