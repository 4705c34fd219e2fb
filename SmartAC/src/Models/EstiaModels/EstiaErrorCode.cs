/*
 * Maps four-character error code strings to the code a remote shows, the unit that raised the
 * alarm and a localized description. Callers read the shared EstiaErrorCodeDictionary by key and
 * get back an EstiaErrorDetails instance. The static field initializer builds the table once, when
 * the class is first used. Because the collection initializer calls Add for each pair, a repeated
 * key throws during that initialization and leaves the type unusable. The field is public and not
 * readonly, so any code can add, replace or reassign entries, and every reader sees the change.
 */
using SmartAC.Resx;
using System.Collections.Generic;

namespace SmartAC.Models.EstiaModels
{
    /// <summary>
    /// ESTIA机组错误代码类
    /// </summary>
    public static class EstiaErrorCode
    {
        /// <summary>
        /// In every entry after "3000", the last two hex digits are a block base plus the number on
        /// the remote. The bases are 0x00 for A, 0x40 for E, 0x60 for F, 0x80 for H, 0xC0 for L and
        /// 0xE0 for P. So "300A" is 0x0A = 10, giving A10, "3052" is 0x52 − 0x40 = 18, giving E18,
        /// and "30FF" is 0xFF − 0xE0 = 31, giving P31. Keys match ordinally and case-sensitively,
        /// so "300a" finds nothing. For unlisted codes such as "3006", the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<string, EstiaErrorDetails> EstiaErrorCodeDictionary = new Dictionary<string, EstiaErrorDetails>()
        {
            { "3000", new EstiaErrorDetails(){ ErrorCodeOnRemote = "N/A", AlarmUnit = "I/F", ErrorDescription = string.Empty} },
            { "3001", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A01", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A01 } },
            { "3002", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A02", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A02 } },
            { "3003", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A03", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A03 } },
            { "3004", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A04", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A04 } },
            { "3005", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A05", AlarmUnit = "Hydro Unit", ErrorDescription = AppResources.ESTIA_ErrorCode_A05 } },
            { "3007", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A07", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A07 } },

            { "3008", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A08", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A08 } },
            { "3009", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A09", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A09 } },
            { "300A", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A10", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A10 } },
            { "300B", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A11", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A11 } },
            { "300C", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A12", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A12 } },
            { "300D", new EstiaErrorDetails(){ ErrorCodeOnRemote = "A13", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_A13 } },



            { "3041", new EstiaErrorDetails(){ ErrorCodeOnRemote = "E01", AlarmUnit = "Remote Controller",  ErrorDescription = AppResources.ESTIA_ErrorCode_E01 } },
            { "3042", new EstiaErrorDetails(){ ErrorCodeOnRemote = "E02", AlarmUnit = "Remote Controller",  ErrorDescription = AppResources.ESTIA_ErrorCode_E02 } },
            { "3043", new EstiaErrorDetails(){ ErrorCodeOnRemote = "E03", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_E03 } },
            { "3044", new EstiaErrorDetails(){ ErrorCodeOnRemote = "E04", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_E04 } },
            { "3048", new EstiaErrorDetails(){ ErrorCodeOnRemote = "E08", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_E08 } },
            { "3049", new EstiaErrorDetails(){ ErrorCodeOnRemote = "E09", AlarmUnit = "Remote Controller",  ErrorDescription = AppResources.ESTIA_ErrorCode_E09 } },
            { "3052", new EstiaErrorDetails(){ ErrorCodeOnRemote = "E18", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_E18 } },



            { "3063", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F03", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F03 } },
            { "3064", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F04", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F04 } },
            { "3066", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F06", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F06 } },
            { "3067", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F07", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F07 } },
            { "3068", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F08", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F08 } },
            { "306A", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F10", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F10 } },
            { "306B", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F11", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F11 } },
            { "306C", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F12", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F12 } },
            { "306D", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F13", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F13 } },
            { "306E", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F14", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F14 } },
            { "306F", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F15", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F15 } },
            { "3071", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F17", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F17 } },
            { "3072", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F18", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F18 } },
            { "3073", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F19", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F19 } },
            { "3074", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F20", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F20 } },
            { "3077", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F23", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F23 } },
            { "307D", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F29", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F29 } },


            { "307E", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F30", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F30 } },
            { "307F", new EstiaErrorDetails(){ ErrorCodeOnRemote = "F31", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_F31 } },
            { "3081", new EstiaErrorDetails(){ ErrorCodeOnRemote = "H01", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_H01 } },
            { "3082", new EstiaErrorDetails(){ ErrorCodeOnRemote = "H02", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_H02 } },
            { "3083", new EstiaErrorDetails(){ ErrorCodeOnRemote = "H03", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_H03 } },


            { "3084", new EstiaErrorDetails(){ ErrorCodeOnRemote = "H04", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_H04 } },
            { "30C2", new EstiaErrorDetails(){ ErrorCodeOnRemote = "L02", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_L02 } },
            { "30C7", new EstiaErrorDetails(){ ErrorCodeOnRemote = "L07", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_L07 } },
            { "30C9", new EstiaErrorDetails(){ ErrorCodeOnRemote = "L09", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_L09 } },
            { "30CA", new EstiaErrorDetails(){ ErrorCodeOnRemote = "L10", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_L10 } },
            { "30CF", new EstiaErrorDetails(){ ErrorCodeOnRemote = "L15", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_L15 } },
            { "30D0", new EstiaErrorDetails(){ ErrorCodeOnRemote = "L16", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_L16 } },
            { "30DD", new EstiaErrorDetails(){ ErrorCodeOnRemote = "L29", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_L29 } },
            { "30E3", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P03", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P03 } },


            { "30E4", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P04", AlarmUnit = "Outdoor Unit", ErrorDescription = AppResources.ESTIA_ErrorCode_P04 } },
            { "30E5", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P05", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P05 } },
            { "30E7", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P07", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P07 } },
            { "30EF", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P15", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P15 } },
            { "30F3", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P19", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P19 } },
            { "30F4", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P20", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P20 } },
            { "30F6", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P22", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P22 } },



            { "30FA", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P26", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P26 } },
            { "30FD", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P29", AlarmUnit = "Outdoor Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P29 } },
            { "30FF", new EstiaErrorDetails(){ ErrorCodeOnRemote = "P31", AlarmUnit = "Hydro Unit",  ErrorDescription = AppResources.ESTIA_ErrorCode_P31 } },
        };

        /// <summary>
        /// Plain mutable holder for one table row, nested in the static class, so outside code
        /// names it EstiaErrorCode.EstiaErrorDetails. Each instance is created once in the
        /// initializer, and the same object is returned to every caller. Setting a property on a
        /// looked-up value therefore changes what all later lookups of that key see.
        /// </summary>
        public class EstiaErrorDetails
        {
            /// <summary>
            /// Code as printed on the remote, such as "A10" or "P31". For key "3000" it is the
            /// literal "N/A" rather than a code. Absent codes have no row at all, and there is no
            /// fallback entry.
            /// </summary>
            public string ErrorCodeOnRemote { get; set; }
            /// <summary>
            /// Untranslated English label of the reporting unit. The table uses only "I/F", "Hydro
            /// Unit", "Remote Controller" and "Outdoor Unit". Unlike the description it is a fixed
            /// literal, so it stays in English whatever the app culture.
            /// </summary>
            public string AlarmUnit { get; set; }
            /// <summary>
            /// Text read from AppResources when the static initializer runs and stored in the
            /// entry. A later change of culture does not replace the stored string. For key "3000"
            /// it is string.Empty, so display code that expects text should allow for an empty
            /// value.
            /// </summary>
            public string ErrorDescription { get; set; }
        }
    }
}
