/*
 * Checks key text against a device IMEI and a reference date and reports the failures as bit flags
 * cast to TrmEValidationKeyResult. The key is split into CRLF-separated lines: ParseIMEI collects
 * the IMEI= lines and ParseDateTimeInKey takes the first DATE= line. ValidateKey uses both parsers
 * to run its checks. GetValidationMethod uses them to pick which checks apply, based on what the
 * key contains.
 */
using System;
using System.Collections;

namespace Pelvotra.Manager
{
    public class TrmCKeyValidator
    {
        /// <summary>
        /// Adds 4 when no key IMEI matches and 2 when the key date lies before the reference date.
        /// 0 means every selected check passed, and failing both gives 6. A method outside the
        /// three known values returns Corrupted.
        /// </summary>
        public static TrmEValidationKeyResult ValidateKey(string sKeyValue, string deviceIMEI, string date, TrmEValidationKeyMethod eValMethod)
        {
            int nValidationfLags = 0;
            bool bValidateIMEI = false;
            bool bValidateDate = false;
            switch (eValMethod)
            {
                case TrmEValidationKeyMethod.Both:
                    bValidateDate = true;
                    bValidateIMEI = true;
                    break;
                case TrmEValidationKeyMethod.DateOnly:
                    bValidateDate = true;
                    bValidateIMEI = false;
                    break;
                case TrmEValidationKeyMethod.IMEIOnly:
                    bValidateIMEI = true;
                    bValidateDate = false;
                    break;
            }
            if (!bValidateDate && !bValidateIMEI) return TrmEValidationKeyResult.Corrupted;
            if (bValidateIMEI)
            {
                bool bLocalFlag = false;
                string[] sIMEIs = ParseIMEI(sKeyValue);
                if (sIMEIs == null)
                {
                    bValidateDate = false;
                }
                foreach (string sIMEI in sIMEIs)
                {
                    // An IMEI beginning with "9" matches any device, and the search stops there.
                    if (sIMEI.StartsWith("9"))
                    {
                        bLocalFlag = true;
                        break;
                    }
                    // Only the key side is upper-cased, so deviceIMEI must already be in upper
                    // case to match entries containing letters.
                    if (sIMEI.ToUpper() == deviceIMEI)
                    {
                        bLocalFlag = true;
                        break;
                    }
                }
                if (!bLocalFlag)
                    nValidationfLags += 4;
            }
            // An empty reference date skips the date check, so the date can never add its flag.
            if (bValidateDate && date.Length>0)
            {
                string sKeyValueData = ParseDateTimeInKey(sKeyValue);
                if (sKeyValueData.Length > 0)
                {
                    // Both dates are read as yyyyMMdd from their first eight characters. Only a
                    // key date strictly earlier adds the flag, so a key ending on the reference
                    // day passes.
                    int kYear = Convert.ToInt32(sKeyValueData.Substring(0, 4));
                    int kMonth = Convert.ToInt32(sKeyValueData.Substring(4, 2));
                    int kDay = Convert.ToInt32(sKeyValueData.Substring(6, 2));
                    DateTime dateKey = new DateTime(kYear, kMonth, kDay);
                    int nYear = Convert.ToInt32(date.Substring(0, 4));
                    int nMonth = Convert.ToInt32(date.Substring(4, 2));
                    int nDay = Convert.ToInt32(date.Substring(6, 2));
                    DateTime dateNow = new DateTime(nYear, nMonth, nDay);
                        
                    if (dateKey < dateNow)
                        nValidationfLags += 2;
                }
            }
            return (TrmEValidationKeyResult)nValidationfLags;
        }
        /// <summary>
        /// Returns the text after "IMEI=" for each matching line, in key order, or null when the
        /// key has none.
        /// </summary>
        public static string[] ParseIMEI(string KeyValue)
        {
            ArrayList alIMEIs = new ArrayList();
            string[] Str1 = KeyValue.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in Str1)
            {
                if (s.ToUpper().StartsWith("IMEI="))
                {
                    alIMEIs.Add(s.Replace("IMEI=", string.Empty).Replace("\r\n",string.Empty));
                }
            }
            if (alIMEIs.Count > 0)
            {
                return (string[])alIMEIs.ToArray(typeof(string));
            }
            return null;
        }
        /// <summary>
        /// Only the first DATE= line counts. Its value is returned upper-cased, and the value
        /// "NONE" yields an empty string, so no date check applies.
        /// </summary>
        public static string ParseDateTimeInKey(string KeyValue)
        {
            string[] Str1 = KeyValue.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in Str1)
            {
                if (s.ToUpper().StartsWith("DATE="))
                {
                    string sDate = s.ToUpper().Replace("DATE=", string.Empty).Replace("\r\n", string.Empty);
                    if (sDate.ToUpper() != "NONE")
                    {
                        return sDate;
                    }
                    return string.Empty;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// A key with both IMEI and DATE lines gives Both, DATE only gives DateOnly, IMEI only
        /// gives IMEIOnly, and a key with neither also falls through to Both.
        /// </summary>
        public static TrmEValidationKeyMethod GetValidationMethod(string sKeyValue)
        {
            bool IMEIFlag = false;
            bool DateFlag = false;
            string[] sIMEIs = ParseIMEI(sKeyValue);
            if (sIMEIs != null && sIMEIs.Length > 0) IMEIFlag = true;
            if (ParseDateTimeInKey(sKeyValue) != string.Empty) DateFlag = true;

            if (IMEIFlag)
            {
                if (DateFlag)
                {
                    return TrmEValidationKeyMethod.Both;
                }
            }
            if (!IMEIFlag)
            {
                if (DateFlag)
                    return TrmEValidationKeyMethod.DateOnly;
            }
            if (IMEIFlag && !DateFlag)
            {
                return TrmEValidationKeyMethod.IMEIOnly;
            }
            return TrmEValidationKeyMethod.Both;
        }

    }
}
