/*
 * Static string checks run before values are accepted: blank text, email form, numeric and integer
 * parsing, digit-only and letter tests, dotted IPv4 form, a list of forbidden punctuation,
 * day-month-year dates and decimal places, plus one date reformatter. Each method stands alone and
 * shares no state, so they can be called in any order. Most turn a parse or index failure into
 * false through a catch. Several call ToCharArray or Split before their try block, so a null
 * argument throws to the caller there. Letter tests look only at ASCII A-Z and a-z.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using FT.GenericBL;
using GenericDBManipulation;

namespace WEBBL.DP
{
    public class Validation
    {
        public Validation()
        {//Default Constructor
        }
        #region System functions
        #region Empty/Blank Validation

        /// <summary>
        /// Whitespace-only strings count as blank because of the Trim. A null argument makes Trim
        /// throw, and the catch turns that into false, so null is reported as not blank.
        /// </summary>
        public static bool IsBlank(string strSource)
        {//To check a blank string, returns true if the string is blank
            try
            {
                if (strSource.Trim() == "")
                    return (true);
                return (false);
            }
            catch
            {
                return (false);
            }
        }
        #endregion
        #region Enails Validation
        //Function to Validate Email
        //    Description  : Function to check for a vaild Email
        //  Parameters   : Field
        //  Returns      : A field with Validation text
        public static bool IsValidEmail(string strSource)
        {
            Regex regxValid = new Regex("^([a-zA-Z0-9_\\-\\.]+)@((\\[[0-9]{1,3}"
                                        + "\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([a-zA-Z0-9\\-]+\\"
                                        + ".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$");
            if (regxValid.IsMatch(strSource))
                return true;
            return false;
        }
        #endregion
        #region Numeric Validation

        /// <summary>
        /// Returns on the first ASCII letter found, so "12a" is true, while "123" and an empty
        /// string are false. ToCharArray runs before the try, so null throws to the caller rather
        /// than returning false.
        /// </summary>
        public static bool IsAtleatOneAlphabet(string strSource)
    {// To check whether a string contains atleast one alphabet
        //Returns true if the string contains atleast one alphabet
        char[] charArray = strSource.ToCharArray();
        bool blnIsAlpha = false;
        try
        {
            for (int intIndex = 0; intIndex < strSource.Length; intIndex++)
            {
                if ((charArray[intIndex] >= 'A' & charArray[intIndex] <= 'Z'))
                    blnIsAlpha = true;
                if ((charArray[intIndex] >= 'a' & charArray[intIndex] <= 'z'))
                    blnIsAlpha = true;
                if (blnIsAlpha)
                    return (true);
            }
            return (false);
        }
        catch
        {
            return (false);
        }
    
        }
       
        #endregion
        #region Numeric Validation

        /// <summary>
        /// Any text Convert.ToSingle accepts under the current culture counts, including a sign, an
        /// exponent or group separators. A null argument converts to 0 and so returns true.
        /// </summary>
        public static bool IsNumeric(string sData)
    {
        //to check whether the supplied string is a valid numeric
        //returns - true if the supplied string is a valid numeric
        try
        {
            Convert.ToSingle(sData);
            return (true);
        }
        catch
        {
            return (false);
        }
    }
        #endregion
        #region Numbers Validation

        /// <summary>
        /// The flag is reset for each character, so the first non-digit returns false: "123" is
        /// true and "12a" is false. An empty string skips the loop and returns true. Null throws
        /// from ToCharArray outside the try.
        /// </summary>
        public static bool IsAllNumbers(string strSource)
        {
            //To check whether a string contains all numbers
            //Returns a true if the string contains all numbers
            char[] charArray = strSource.ToCharArray();
            bool blnIsAlpha = false;
            try
            {
                for (int intIndex = 0; intIndex < strSource.Length; intIndex++)
                {
                    blnIsAlpha = false;
                    if ((charArray[intIndex] >= '0' & charArray[intIndex] <= '9'))
                        blnIsAlpha = true;
                    if ((blnIsAlpha == false))
                        return (false);
                }
                return (true);
            }
            catch
            {
                return (false);
            }
        }
        #endregion
        #region Integer Validation

        /// <summary>
        /// Convert.ToInt64 takes an optional sign and surrounding whitespace but no decimal point,
        /// so "12.0" is false. Values beyond the long range overflow into the catch, and null
        /// converts to 0 and returns true.
        /// </summary>
        public static bool IsInteger(string sData)
        {
            //to check whether the supplied string is a valid numeric
            //returns - true if the supplied string is a valid numeric
            try
            {
                Convert.ToInt64(sData);
                return (true);
            }
            catch
            {
                return (false);
            }
        }
        #endregion
        #region Alphanumeric Validation
      
        /// <summary>
        /// Both flags persist across the loop, and the method returns as soon as a letter and a
        /// digit have each been seen, in any order. "a1" and "1a" are true; "abc", "123" and an
        /// empty string are false.
        /// </summary>
        public static bool IsAlphaAndNumeric(string strSource)
    {//To check whether a string contains Alphabets and Numbers, returns if true
        char[] charArray = strSource.ToCharArray();
        bool blnIsNumber = false;
        bool blnIsAlpha = false;
        try
        {
            for (int intIndex = 0; intIndex < strSource.Length; intIndex++)
            {
                if ((charArray[intIndex] >= '0' & charArray[intIndex] <= '9'))
                    blnIsNumber = true;
                if ((charArray[intIndex] >= 'A' & charArray[intIndex] <= 'Z'))
                    blnIsAlpha = true;
                if ((charArray[intIndex] >= 'a' & charArray[intIndex] <= 'z'))
                    blnIsAlpha = true;
                if ((blnIsAlpha & blnIsNumber))
                    return (true);
            }
            return (false);
        }
        catch
        {
            return (false);
        }

    }
        #endregion
        #region IPAddress Validation

        public static bool IsValidIPAddress(string IPAddress)
        {//To Check Whether an IP Address is valid or not
            //returns true if IP Address is valid
            string[] strArrayIP = IPAddress.Split('.');
            if (strArrayIP.Length == 4)
            {
                try
                {
                    if (((Convert.ToInt16(strArrayIP[0]) < 1) || (Convert.ToInt16(strArrayIP[0]) > 255)))
                        return (false);
                    for (int intIndex = 1; intIndex < strArrayIP.Length; intIndex++)
                    {
                        if (((Convert.ToInt16(strArrayIP[intIndex]) > 255) || (Convert.ToInt16(strArrayIP[intIndex]) < 0)))
                            return (false);
                    }
                    return (true);
                }
                catch
                {
                    return (false);
                }
            }
            else
            {
                return (false);
            }
        }
        #endregion
        #region Special Characters Validation

        /// <summary>
        /// The array length decides whether a space is forbidden. With strSpace "Y" the array has
        /// 31 slots and no space entry, so spaces pass; any other value adds a space in slot 31.
        /// For example, "ab c" returns true with "Y" and false with "N". Each character is compared
        /// against every listed symbol, and the first hit returns false.
        /// </summary>
        public static bool ContainSpecialCharacters(string strFieldValue, string strSpace)
        {
            //to check whether the supplied string has any special characters
            //returns - true if the supplied string doesnot have any invalid special characters

            try
            {
                int intLen = 0;
                if (strSpace == "Y")
                {
                    intLen = 31;
                }
                else
                {
                    intLen = 32;
                }

                string[] strarrSpecChrs = new string[intLen];

                //! # $ % ^ + | = 
                strarrSpecChrs[0] = "!";
                strarrSpecChrs[1] = "#";
                strarrSpecChrs[2] = "$";
                strarrSpecChrs[3] = "%";
                strarrSpecChrs[4] = "^";
                strarrSpecChrs[5] = "+";
                strarrSpecChrs[6] = "|";
                strarrSpecChrs[7] = "=";

                //- ~ ` * _ \ / ?
                strarrSpecChrs[8] = "-";
                strarrSpecChrs[9] = "~";
                strarrSpecChrs[10] = "`";
                strarrSpecChrs[11] = "*";
                strarrSpecChrs[12] = "_";
                strarrSpecChrs[13] = @"\";
                strarrSpecChrs[14] = "/";
                strarrSpecChrs[15] = "?";

                //'" : ; , @ & ( ) 
                strarrSpecChrs[16] = "\"";
                strarrSpecChrs[17] = ":";
                strarrSpecChrs[18] = ";";
                strarrSpecChrs[19] = ",";
                strarrSpecChrs[20] = "@";
                strarrSpecChrs[21] = "&";
                strarrSpecChrs[22] = "(";
                strarrSpecChrs[23] = ")";

                //{ } [ ] < >
                strarrSpecChrs[24] = "{";
                strarrSpecChrs[25] = "}";
                strarrSpecChrs[26] = "[";
                strarrSpecChrs[27] = "]";
                strarrSpecChrs[28] = "<";
                strarrSpecChrs[29] = ">";
                strarrSpecChrs[30] = ".";
                if (strSpace != "Y")
                {
                   strarrSpecChrs[31] = " ";
                }
              


                for (int i = 0; i < strFieldValue.Length; i++)
                {
                    string strCharObtained = strFieldValue.Substring(i, 1);
                    for (int j = 0; j < strarrSpecChrs.Length; j++)
                    {
                        if (strarrSpecChrs[j] == strCharObtained)
                            return (false);
                    }
                }

                return (true);
            }
            catch
            {
                return (false);
            }
        }
        #endregion
        #region Date Validation

        /// <summary>
        /// Slashes become dashes so both separators work, and the parts are read as day, month,
        /// year. Only the first four characters of the trimmed year part are used, so text after
        /// the year, such as a time, is ignored. The DateTime constructor checks the ranges, so day
        /// 31 with month 02 gives false. Fewer than three parts, or a year part shorter than four
        /// characters, also gives false.
        /// </summary>
        public static bool IsDate(string strSource)
        {
            bool xRetVal = true;
            try
            {
                strSource = strSource.Replace('/', '-');
                string[] xArr = strSource.Split('-');
                DateTime xVarDateTime = new DateTime(Convert.ToInt16(xArr[2].Trim().Substring(0, 4)), Convert.ToInt16(xArr[1].PadLeft(2, '0')), Convert.ToInt16(xArr[0].PadLeft(2, '0')));
            }
            catch
            {
                xRetVal = false;
            }
            return xRetVal;
        }
        #endregion
        #region Comparing with Present Date
        /// <summary>
        /// Reads day-month-year with dashes or slashes and compares it with DateTime.Now, time of
        /// day included. Today's date is built as midnight, so it counts as earlier once the day
        /// has begun. Any parse or construction failure lands in the empty catch, and the method
        /// then returns true.
        /// </summary>
        public static bool IsLessThanCurrentDate(string strSource)
        {//To check a date is less than the current date
            //Returns a true if date is less than current date, else returns as false
            bool blnRetVal = true;
            // to Check if the Source is a valid date
            try
            {
                strSource = strSource.Replace("/", "-");
                string[] arrSource = strSource.Split('-');
                DateTime VarDateTime = new DateTime(Convert.ToInt16(arrSource[2]), Convert.ToInt16(arrSource[1]), Convert.ToInt16(arrSource[0]));
                if (VarDateTime >= DateTime.Now)
                    return (false);
            }
            catch
            {
            }
            return blnRetVal;
        }
        #endregion
        #region Special Chars Validation

        /// <summary>
        /// Returns true as soon as one ASCII letter appears, whatever else the string holds:
        /// "J0hn!" is true, while "123" and an empty string are false.
        /// </summary>
        public static bool IsAlphaForName(string strSource)
    {// To check whether a string contains Special Chars apart from alphabets
        char[] charArray = strSource.ToCharArray();
        bool blnIsAlpha = false;
        try
        {
            for (int intIndex = 0; intIndex < strSource.Length; intIndex++)
            {
                if ((charArray[intIndex] >= 'A' & charArray[intIndex] <= 'Z'))
                    blnIsAlpha = true;
                if ((charArray[intIndex] >= 'a' & charArray[intIndex] <= 'z'))
                    blnIsAlpha = true;
                if ((blnIsAlpha))
                    return (true);
            }
            return (false);
        }
        catch
        {
            return (false);
        }
    }

    /// <summary>
    /// Every character must be an ASCII letter, a digit, a comma, slash, ampersand, hyphen or
    /// space. The first other character clears the flag and stops the loop. "Cat &amp; Dog" passes
    /// and "A.B" fails. An empty string passes because the flag starts true.
    /// </summary>
    public static bool IsAlphaForCategoryName(string strSource)
    {// To check whether a string contains Special Chars apart from alphabets
        char[] charArray = strSource.ToCharArray();
        bool blnIsAlpha = true;
        try
        {
            for (int intIndex = 0; intIndex < strSource.Length; intIndex++)
            {
                if ((charArray[intIndex] < 'A' || charArray[intIndex] > 'Z'))
                {
                    if ((charArray[intIndex] < 'a' || charArray[intIndex] > 'z'))
                    {
                        if ((charArray[intIndex] < '0' || charArray[intIndex] > '9'))
                        {
                            if ((charArray[intIndex] != ','
                                && charArray[intIndex] != '/'
                                && charArray[intIndex] != '&'
                                && charArray[intIndex] != '-'
                                && charArray[intIndex] != ' '))
                            {
                                blnIsAlpha = false;
                                break;
                            }
                        }
                    }
                }
            }

            return (blnIsAlpha);
        }
        catch
        {
            return (false);
        }
    }
        #endregion

        # region Date Month Format Changes

        /// <summary>
        /// Swaps the first two fields around the separator. With "/", the input "11/22/3333" splits
        /// into "11", "22" and "3333" and returns "22/11/3333". The second field is always read as
        /// two characters, so it must be zero-padded. A separator that does not occur makes
        /// Substring throw, and the method returns an empty string.
        /// </summary>
        public static string ConvertToNormalDate(string strInputDate, string strChar)
    {//to change dd/mm/yyyy to mm/dd/yyyy
        string strOutputDate = "";
        try
        {
            string strMonth = strInputDate.Substring(0, strInputDate.IndexOf(strChar));
            string strDay = strInputDate.Substring(strInputDate.IndexOf(strChar) + 1, 2);
            string strYear = strInputDate.Substring(strInputDate.LastIndexOf(strChar) + 1);
            strOutputDate = strDay.PadLeft(2, '0').Trim() + strChar + strMonth.PadLeft(2, '0').Trim() + strChar + strYear.Trim();
        }
        catch
        {
            return "";
        }
        return strOutputDate;
    }
        #endregion

        # region Float Decimal Validations

        /// <summary>
        /// Counts the characters after the first dot once the value is trimmed. In "12.345" the dot
        /// is at index 2 in a length of 6, so 6 - 2 - 1 = 3 decimals, which gives false when
        /// intNoOfDecimals is 2. A value without a dot is always true, even if it is not numeric.
        /// Null is caught and gives false.
        /// </summary>
        public static bool DecDigits(string strValue, int intNoOfDecimals)
    {//To validate Number of decimals in the given value, Returns a true if the value is valid

        try
        {
            strValue = strValue.Trim();
            int intDecChar = strValue.IndexOf(".");
            if (intDecChar != -1)
            {
                intDecChar = strValue.Length - intDecChar - 1;          
                if (intDecChar > intNoOfDecimals)
                    return (false);
            }
            return (true);
        }
        catch
        {
            return (false);
        }
    }
    #endregion

        #endregion
    }
}
