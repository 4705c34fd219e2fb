/*
 * Decodes a hexadecimal capability string from an AC unit into feature flags, supported and
 * unsupported feature lists, and a list of operating modes. The constructor stores the string and
 * the model code. UpdateMeritFeatures then picks a per-model decoder that reads bits from the
 * first one or two hex bytes, rebuilds the feature lists from the flags, and maps bits 1 and 0 of
 * the first byte to modes. Each byte becomes a binary digit string through ConvertToBinary and is
 * read with GetBit. SetAdditionalMeritFeatureListForGroup can later narrow the flags to what a
 * group shares.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using SmartAC.Helper;
using SmartAC.Models.ACServices;

namespace SmartAC.Services.ACServices
{
    public class LorsaviaVersion
    {
        string meritFeature = string.Empty;
        string acModel = string.Empty;

        List<AcMode> supportedModes = new List<AcMode>();
        /// <summary>
        /// Each key is bit 1 followed by bit 0 of the first merit byte. All four combinations are
        /// present, so the lookup in SetSupportedModes cannot miss.
        /// </summary>
        Dictionary<string, List<AcMode>> modelToModes = new Dictionary<string, List<AcMode>>
        {
            {"00", new List<AcMode>{AcMode.Auto, AcMode.Cool, AcMode.Dry, AcMode.Fan, AcMode.Heat } },
            {"01", new List<AcMode>{AcMode.Heat} },
            {"10", new List<AcMode>{AcMode.Auto, AcMode.Cool, AcMode.Dry, AcMode.Fan } },
            {"11", new List<AcMode>{AcMode.Auto, AcMode.Cool, AcMode.Dry, AcMode.Fan, AcMode.Heat} }
        };
        List<MeritFeature> supportedMeritFeatures = new List<MeritFeature>();
        List<MeritFeature> unSupportedMeritFeatures = new List<MeritFeature>();

        public LorsaviaVersion(string meritFeature, string model)
        {
            this.meritFeature = meritFeature;
            this.acModel = model;
            UpdateMeritFeatures();
        }

        /// <summary>
        /// PowerSel, Eco and HiPower are set true, and every other flag is ANDed with the matching
        /// bit of each extra string. A flag therefore stays true only if this unit and every listed
        /// one report it, and flags the model decoder never set stay false. A null or empty list
        /// changes nothing. Nothing here catches exceptions, so a string shorter than four
        /// characters or with non-hex text throws to the caller. SupportedModes is not recomputed.
        /// </summary>
        public void SetAdditionalMeritFeatureListForGroup(List<string> additionalMeritFeatures)
        {
            if (additionalMeritFeatures != null && additionalMeritFeatures.Count > 0)
            {
                IsPowerSelSupported = true;
                IsEcoSupported = true;
                IsHiPowerSupported = true;
                additionalMeritFeatures.ForEach(feature =>
                {
                    int number = int.Parse(feature.Substring(0, 2), NumberStyles.HexNumber);
                    string binaryString = ConvertToBinary(number);
                    Is8CSupported &= GetBit(binaryString, 2);
                    IsFirePlaceSupported &= GetBit(binaryString, 3);
                    IsPureSupported &= GetBit(binaryString, 4);
                    IsSilentSupported &= GetBit(binaryString, 5);
                    IsLRLouverSupported &= GetBit(binaryString, 6);
                    IsFloorSupported &= GetBit(binaryString, 7);

                    number = int.Parse(feature.Substring(2, 2), NumberStyles.HexNumber);
                    binaryString = ConvertToBinary(number);
                    IsEnergySupported &= GetBit(binaryString, 0);
                    IsLouverFixedPosSupported &= GetBit(binaryString, 1);
                });
                SetSupportedMeritFeatures();
            }
        }

        /// <summary>
        /// When the merit string is empty, every flag stays false and all three lists stay empty.
        /// Parse failures, such as a string shorter than the decoder needs, are caught and
        /// reported. A failure can leave flags set by a decoder while the lists are not rebuilt.
        /// </summary>
        void UpdateMeritFeatures()
        {
            if (!string.IsNullOrEmpty(meritFeature))
            {
                try
                {
                    if (acModel == "2")
                    {
                        SetMeritFeaturesForDSK9();
                    }
                    else if (acModel == "1")
                    {
                        SetMeritFeaturesForMirai();
                    }
                    else if (acModel == "3")
                    {
                        SetMeritFeaturesForDesignTier();
                    }
                    else
                    {
                        // An unknown model code is reported but not fatal. No flags are decoded,
                        // yet the lists and modes are still built below, so every feature lands in
                        // the unsupported list.
                        Utility.HandleExceptionWithoutAlert(new Exception("Unsupported AC Model"));
                    }

                    SetSupportedMeritFeatures();
                    SetSupportedModes();
                }
                catch (Exception e)
                {
                    Utility.HandleExceptionWithoutAlert(e);
                }
            }
        }

        /// <summary>
        /// No bits are read for this model. Only PowerSel is supported, and every other flag keeps
        /// its false default.
        /// </summary>
        void SetMeritFeaturesForMirai()
        {
            IsPowerSelSupported = true;
        }

        /// <summary>
        /// Only bits 2 to 7 of the first byte are read, so Energy and LouverFixedPos stay false for
        /// this model. Example: a string starting "A5" gives 165, binary 10100101, which sets bit 2
        /// (8C), bit 5 (Silent) and bit 7 (Floor).
        /// </summary>
        void SetMeritFeaturesForDSK9()
        {
            IsPowerSelSupported = true;
            IsEcoSupported = true;
            IsHiPowerSupported = true;

            int number = int.Parse(meritFeature.Substring(0, 2), NumberStyles.HexNumber);
            string binaryString = ConvertToBinary(number);
            Is8CSupported = GetBit(binaryString, 2);
            IsFirePlaceSupported = GetBit(binaryString, 3);
            IsPureSupported = GetBit(binaryString, 4);
            IsSilentSupported = GetBit(binaryString, 5);
            IsLRLouverSupported = GetBit(binaryString, 6);
            IsFloorSupported = GetBit(binaryString, 7);
        }

        /// <summary>
        /// The first byte is decoded as for DSK9. Bits 0 and 1 of the second byte (characters 2 and
        /// 3) add Energy and LouverFixedPos, so the string needs at least four characters.
        /// </summary>
        void SetMeritFeaturesForDesignTier()
        {
            IsPowerSelSupported = true;
            IsEcoSupported = true;
            IsHiPowerSupported = true;

            int number = int.Parse(meritFeature.Substring(0, 2), NumberStyles.HexNumber);
            string binaryString = ConvertToBinary(number);
            Is8CSupported = GetBit(binaryString, 2);
            IsFirePlaceSupported = GetBit(binaryString, 3);
            IsPureSupported = GetBit(binaryString, 4);
            IsSilentSupported = GetBit(binaryString, 5);
            IsLRLouverSupported = GetBit(binaryString, 6);
            IsFloorSupported = GetBit(binaryString, 7);

            number = int.Parse(meritFeature.Substring(2, 2), NumberStyles.HexNumber);
            binaryString = ConvertToBinary(number);
            IsEnergySupported = GetBit(binaryString, 0);
            IsLouverFixedPosSupported = GetBit(binaryString, 1);
        }

        /// <summary>
        /// Divides by 2 repeatedly, collecting remainders least significant first, then reverses
        /// them. Example: 5 gives remainders 1, 0, 1, reversed to "101". Zero produces an empty
        /// string, which GetBit treats as all bits clear.
        /// </summary>
        string ConvertToBinary(decimal number)
        {
            string binaryString = string.Empty;
            try
            {
                string multipliedValue = string.Empty;
                int baseNumber = 2;
                while (number > 0)
                {
                    var value = number % baseNumber;
                    multipliedValue += value.ToString();
                    number = (int)(number / baseNumber);
                }
                char[] a = multipliedValue.ToCharArray();
                Array.Reverse(a);
                binaryString = new string(a);
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
            }
            return binaryString;
        }

        /// <summary>
        /// Bit 0 is the least significant bit. An empty string, a bit number outside 0 to 7, or a
        /// conversion error all give false.
        /// </summary>
        bool GetBit(string binaryString, int bitNumber)
        {
            bool bitValue = false;

            try
            {
                if (!string.IsNullOrEmpty(binaryString))
                {
                    // The digit string is read as a decimal integer and padded to eight
                    // characters, so "101" becomes "00000101". Eight binary digits read as decimal
                    // stay below int.MaxValue, so any single byte converts.
                    binaryString = Convert.ToInt32(binaryString).ToString("D8");
                }
                else
                {
                    return bitValue;
                }
                // Maps bit numbers 0 to 7 onto string positions 7 to 0 of the padded string.
                var bitMapping = new Dictionary<int, int>
                {
                    {0,7 },
                    {1,6 },
                    {2,5 },
                    {3,4 },
                    {4,3 },
                    {5,2 },
                    {6,1 },
                    {7,0 }
                };

                if (bitMapping.ContainsKey(bitNumber))
                {
                    var index = bitMapping[bitNumber];
                    // Only the character at index is checked, so the bit is true just when that
                    // character is 1.
                    if (binaryString.Substring(index).StartsWith("1", StringComparison.InvariantCulture))
                    {
                        bitValue = true;
                    }
                }
            }
            catch (Exception e)
            {
                Utility.HandleExceptionWithoutAlert(e);
            }

            return bitValue;
        }

        /// <summary>
        /// With first byte "A5", bit 1 is clear and bit 0 is set, giving the key "01", which
        /// selects Heat only. A merit string shorter than two characters throws here, and
        /// UpdateMeritFeatures catches it.
        /// </summary>
        void SetSupportedModes()
        {
            string bitString = string.Empty;
            int number = int.Parse(meritFeature.Substring(0, 2), NumberStyles.HexNumber);
            string binaryString = ConvertToBinary(number);

            bitString += GetBit(binaryString, 1) ? "1" : "0";
            bitString += GetBit(binaryString, 0) ? "1" : "0";

            // The list held in modelToModes is assigned directly, so SupportedModes returns that
            // shared list rather than a copy.
            supportedModes = modelToModes[bitString];
        }

        /// <summary>
        /// Clears and refills the same two list objects, so each of the eleven features ends up in
        /// exactly one of them, in a fixed order. References already taken from the list properties
        /// see the new contents.
        /// </summary>
        void SetSupportedMeritFeatures()
        {
            supportedMeritFeatures.Clear();
            unSupportedMeritFeatures.Clear();

            if (IsPowerSelSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.PowerSel);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.PowerSel);
            }

            if (IsEcoSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.Eco);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.Eco);
            }

            if (IsHiPowerSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.HighPower);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.HighPower);
            }

            if (Is8CSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.EightC);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.EightC);
            }

            if (IsFirePlaceSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.FirePlace);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.FirePlace);
            }

            if (IsPureSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.Pure);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.Pure);
            }

            if (IsSilentSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.Silent);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.Silent);
            }

            if (IsFloorSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.Floor);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.Floor);
            }

            if (IsLRLouverSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.LRLouver);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.LRLouver);
            }

            if (IsEnergySupported)
            {
                supportedMeritFeatures.Add(MeritFeature.Energy);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.Energy);
            }

            if (IsLouverFixedPosSupported)
            {
                supportedMeritFeatures.Add(MeritFeature.LouverFixedPos);
            }
            else
            {
                unSupportedMeritFeatures.Add(MeritFeature.LouverFixedPos);
            }
        }

        public string ACMeritFeature
        {
            get
            {
                return meritFeature;
            }
        }

        public List<AcMode> SupportedModes
        {
            get
            {
                return supportedModes;
            }
        }

        public List<MeritFeature> UnSupportedMeritFeatures
        {
            get
            {
                return unSupportedMeritFeatures;
            }
        }
        public List<MeritFeature> SupportedMeritFeatures
        {
            get
            {
                return supportedMeritFeatures;
            }
        }

        /// <summary>
        /// These flags default to false and change only through the model decoders and
        /// SetAdditionalMeritFeatureListForGroup.
        /// </summary>
        public bool IsSilentSupported { get; private set; }
        public bool IsPureSupported { get; private set; }
        public bool IsFirePlaceSupported { get; private set; }
        public bool Is8CSupported { get; private set; }
        public bool IsFloorSupported { get; private set; }
        public bool IsPowerSelSupported { get; private set; }
        public bool IsEcoSupported { get; private set; }
        public bool IsHiPowerSupported { get; private set; }
        public bool IsLRLouverSupported { get; private set; }
        public bool IsEnergySupported { get; private set; }
        public bool IsLouverFixedPosSupported { get; private set; }
    }
}
