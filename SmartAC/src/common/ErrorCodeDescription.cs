/*
 * Turns a short fault code into a localized description from AppResources. GetErrorDescription
 * rebuilds the code table on every call and upper-cases the input before the lookup. It falls back
 * to the generic AppResources.ErrorCode text when the code is missing from the table, is null, or
 * maps to an empty string.
 */
using SmartAC.Helper;
using SmartAC.Resx;
using System;
using System.Collections.Generic;

namespace SmartAC.common
{
    public static class ErrorCodeDescription
    {
        /// <summary>
        /// Null until the first lookup fills it, and replaced with a new dictionary on every call
        /// after that.
        /// </summary>
        private static Dictionary<string, string> errorCodeList;

        private static void fillErrorCodesKeyList()
        {
            // Keys are upper case because the lookup upper-cases its input, so "0c" and "0C" both
            // find the same entry.
            errorCodeList = new Dictionary<string, string>
            {
                { "00", AppResources.FCU_ErrorCode_00 },
                { "01", AppResources.FCU_ErrorCode_01 },
                { "02", AppResources.FCU_ErrorCode_02 },
                { "03", AppResources.FCU_ErrorCode_03 },
                { "04", AppResources.FCU_ErrorCode_04 },
                { "07", AppResources.FCU_ErrorCode_07 },
                { "0C", AppResources.FCU_ErrorCode_0C },
                { "0D", AppResources.FCU_ErrorCode_0D },
                { "0F", AppResources.FCU_ErrorCode_0F },
                { "11", AppResources.FCU_ErrorCode_11 },
                { "12", AppResources.FCU_ErrorCode_12 },
                { "14", AppResources.FCU_ErrorCode_14 },
                { "16", AppResources.FCU_ErrorCode_16 },
                { "17", AppResources.FCU_ErrorCode_17 },
                { "18", AppResources.FCU_ErrorCode_18 },
                { "19", AppResources.FCU_ErrorCode_19 },
                { "1A", AppResources.FCU_ErrorCode_1A },
                { "1B", AppResources.FCU_ErrorCode_1B },
                { "1C", AppResources.FCU_ErrorCode_1C },
                { "1D", AppResources.FCU_ErrorCode_1D },
                { "1E", AppResources.FCU_ErrorCode_1E },
                { "1F", AppResources.FCU_ErrorCode_1F },
                { "21", AppResources.FCU_ErrorCode_21 },
                { "34", AppResources.FCU_ErrorCode_34 },
                { "35", AppResources.FCU_ErrorCode_35 }
            };
        }

        public static String GetErrorDescription(String errorCode)
        {
            String errorDesc = null;
            try
            {
                fillErrorCodesKeyList();
                if (errorCodeList != null)
                {
                    // The indexer throws KeyNotFoundException for a code absent from the table,
                    // such as "05", and the catch below turns that into the generic text.
                    errorDesc = errorCodeList[errorCode.ToUpper()];
                }
                if (String.IsNullOrEmpty(errorDesc))
                {
                    errorDesc = AppResources.ErrorCode;
                }
            }
            catch (Exception ex)
            {
                // Also reached when errorCode is null, since ToUpper then throws; the exception is
                // logged without an alert and the generic text is returned.
                Utility.HandleExceptionWithoutAlert(ex);
                errorDesc = AppResources.ErrorCode;
            }
            return errorDesc;
        }
    }
}
