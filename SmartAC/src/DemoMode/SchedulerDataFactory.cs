/*
 * Builds fixed sample scheduler data in memory and hands it back as model objects.
 * CreateConsumerProgramData nests the three floor groups from CreateAcGroupProgramSettingsData.
 * Each of those groups pulls its unit list from CreateAcProgramSettingData by group id.
 * GetConsumerEstiaProgramSettingsAsync builds its single heat pump group and three units inline.
 * Every group and unit gets its own schedule from CreateProgramSettingData, and no state is kept
 * between calls. The methods can therefore be called in any order, and each result can be edited
 * without affecting later calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartAC.common;
using SmartAC.Models.SchedulerModels;
using SmartAC.Resx;

namespace SmartAC.DemoMode
{
       public static class SchedulerDataFactory
    {
        /// <summary>
        /// Top-level indoor-unit sample; its three groups come from
        /// CreateAcGroupProgramSettingsData, whose group ids decide which units each group
        /// receives.
        /// </summary>
        public static ConsumerProgramSetting CreateConsumerProgramData()
        {
            // The response message here is the literal "Success" rather than the
            // Constants.SUCCESS_STATUS_CODE value used by the heat pump sample.
            return new ConsumerProgramSetting
            {
                ConsumerId = "123",
                AcGroupProgramSettings = CreateAcGroupProgramSettingsData(),
                ResponseMessage = "Success"
            };
        }

        /// <summary>
        /// Wraps the result with Task.FromResult, so the returned task is already completed and
        /// awaiting it finishes synchronously with no I/O or thread switch. The result holds one
        /// group, named by Constants.ALL_ESTIA, containing three heat pump units.
        /// </summary>
        public static Task<ConsumerProgramSetting> GetConsumerEstiaProgramSettingsAsync(string consumerId)
        {
           return Task.FromResult(new ConsumerProgramSetting
            {
                ConsumerId = "",
                TimeZoneName = "SE Asia Standard Time",
                ResponseMessage = Constants.SUCCESS_STATUS_CODE,
                AcGroupProgramSettings = new List<AcGroupProgramSettings>
                    {
                        new AcGroupProgramSettings
                        {
                            // The group and each unit below get separate CreateProgramSettingData
                            // instances, so a schedule edited on one unit stays independent of the
                            // group's schedule and the other units'.
                            GroupId = "1",
                            GroupName = Constants.ALL_ESTIA,
                            
                            ProgramSetting = CreateProgramSettingData(),

                            AcProgramSettingList = new System.Collections.Generic.List<AcProgramSetting>()
                            {
                                new AcProgramSetting()
                                {
                                  // All three units share AcModel "4" and a blank AcId and differ
                                  // only in Id, name, unique id and state string; the state
                                  // strings are passed through unchanged by this factory.
                                  Id = "Id_1",
                                  AcId = "",
                                  AcName = "ESTIA Home",
                                  AcUniqueId = "Estia-1",
                                  AcModel = "4",
                                  SchedulerStatus = "01",
                                  ACStateDataForProgram = "0c8e000103025252010000030252480000000007627680801970ff000000786e6e345252",
                                  ProgramSetting = CreateProgramSettingData()
                                },
                            new AcProgramSetting()
                                {
                                  Id = "Id_2",
                                  AcId = "",
                                  AcName = "ESTIA Villa AIO",
                                  AcUniqueId = "Estia-2",
                                  AcModel = "4",
                                  SchedulerStatus ="01",
                                  ACStateDataForProgram = "0c8e0100020152520001000201525200000000046276808019ffff000000786e6e345648",
                                  ProgramSetting = CreateProgramSettingData()
                                },
                            new AcProgramSetting()
                                {
                                  Id = "Id_3",
                                  AcId = "",
                                  AcName = "ESTIA Villa WM",
                                  AcUniqueId = "Estia-3",
                                  AcModel = "4",
                                  SchedulerStatus ="01",
                                  ACStateDataForProgram = "0c8e000003068e8e00000103068e8e0000010000627676763affff000D30786e6e345648",
                                  ProgramSetting = CreateProgramSettingData()
                                }
                            }
                         }
               }
           });
        }

        /// <summary>
        /// The GroupId values "1", "2" and "3" are exactly the keys CreateAcProgramSettingData
        /// recognises; any other id would leave that group's AcProgramSettingList null.
        /// </summary>
        public static List<AcGroupProgramSettings> CreateAcGroupProgramSettingsData()
        {
            return new List<AcGroupProgramSettings>
                    {
                        new AcGroupProgramSettings
                        {
                            // Each group's ConsumerId (101, 103, 105) equals the Id of the first
                            // unit in that group's list.
                            GroupId = "1",
                            GroupName = "1st Floor",
                            ConsumerId = "101",
                            AcProgramSettingList = CreateAcProgramSettingData("1"),
                            ProgramSetting = CreateProgramSettingData()
                        },
                        new AcGroupProgramSettings
                        {
                            GroupId = "2",
                            GroupName = "2nd Floor",
                            ConsumerId = "103",
                            AcProgramSettingList = CreateAcProgramSettingData("2"),
                            ProgramSetting = CreateProgramSettingData()
                        },
                        new AcGroupProgramSettings
                        {
                            GroupId = "3",
                            GroupName = AppResources.allACs,
                            ConsumerId = "105",
                            AcProgramSettingList = CreateAcProgramSettingData("3"),
                            ProgramSetting = CreateProgramSettingData()
                        }
            };
        }

        /// <summary>
        /// Maps a group id to a freshly built two-unit list by exact, case-sensitive string
        /// comparison: "1" gives Living Room and Bed Room (101, 102), "2" gives Dining Room and
        /// Bath Room (103, 104), and "3" gives Library and Study Room (105, 106).
        /// </summary>
        public static List<AcProgramSetting> CreateAcProgramSettingData(string groupId)
        {
            if(groupId == "2")
            { 
                return new List<AcProgramSetting>
                    {
                        new AcProgramSetting
                        {
                            // Id and AcId carry the same value for every indoor unit, and the
                            // AcUniqueId suffix follows the id, e.g. 103 pairs with
                            // DeviceUniqueId3.
                            Id = "103",
                            AcId = "103",
                            AcName = "Dining Room",
                            AcUniqueId="DeviceUniqueId3",
                            AcModel = "2",
                            SchedulerStatus = "01",
                            ACStateDataForProgram = "30421c413164ff101920ff02001e10ff000e39",
                            ProgramSetting = CreateProgramSettingData()
                        },
                        new AcProgramSetting
                        {
                            Id = "104",
                            AcId = "104",
                            AcName = "Bath Room",
                            AcUniqueId="DeviceUniqueId4",
                            AcModel = "2",
                            SchedulerStatus = "01",
                            ACStateDataForProgram = "31451c413164ff101920ff02001e10ff000e39",
                            ProgramSetting = CreateProgramSettingData()
                        }
                    };
                
            }
            else if(groupId == "3")
            {
                return new List<AcProgramSetting>
                    {
                        new AcProgramSetting
                        {
                            // Library reuses Bed Room's state string and Study Room reuses Living
                            // Room's, so each of these pairs differs only in its identity fields.
                            Id = "105",
                            AcId = "105",
                            AcName = "Library",
                            AcUniqueId = "DeviceUniqueId5",
                            AcModel = "2",
                            SchedulerStatus = "01",
                            ACStateDataForProgram = "30431c413164ff101920ff02001e10ff000e39",
                            ProgramSetting = CreateProgramSettingData()
                        },
                        new AcProgramSetting
                        {
                            Id = "106",
                            AcId = "106",
                            AcName = "Study Room",
                            AcUniqueId = "DeviceUniqueId6",
                            AcModel = "2",
                            SchedulerStatus = "01",
                            ACStateDataForProgram = "30411c413164ff101920ff02001e10ff000e39",
                            ProgramSetting = CreateProgramSettingData()
                        }
                    };
            }
            else if (groupId == "1") {
                return new List<AcProgramSetting>
                    {
                        new AcProgramSetting
                        {
                            // Living Room is the only indoor unit with AcModel "1"; the other five
                            // use "2".
                            Id = "101",
                            AcId = "101",
                            AcName = "Living Room",
                            AcUniqueId = "DeviceUniqueId1",
                            AcModel = "1",
                            SchedulerStatus = "01",
                            ACStateDataForProgram = "30411c413164ff101920ff02001e10ff000e39",
                            ProgramSetting = CreateProgramSettingData()
                        },
                        new AcProgramSetting
                        {
                            Id = "102",
                            AcId = "102",
                            AcName = "Bed Room",
                            AcUniqueId = "DeviceUniqueId2",
                            AcModel = "2",
                            SchedulerStatus = "01",
                            ACStateDataForProgram = "30431c413164ff101920ff02001e10ff000e39",
                            ProgramSetting = CreateProgramSettingData()
                        }
                    };
                
            }

            // Reached for any id other than "1", "2" or "3", including null or a string with extra
            // spaces, so callers must handle a null list rather than an empty one.
            return null;
        }

        /// <summary>
        /// Returns a new ProgramSetting covering all seven weekdays, each with its own DayProgram
        /// whose four slots P1 to P4 are set to empty strings. No DayProgram is shared between
        /// days, so changing Monday.P1 leaves the other days untouched.
        /// </summary>
        public static ProgramSetting CreateProgramSettingData()
        {
            return new ProgramSetting
            {
                Sunday = new DayProgram
                {
                    P1 = "",
                    P2 = "",
                    P3 = "",
                    P4 = ""
                },
                Monday = new DayProgram
                {
                    P1 = "",
                    P2 = "",
                    P3 = "",
                    P4 = ""
                },
                Tuesday = new DayProgram
                {
                    P1 = "",
                    P2 = "",
                    P3 = "",
                    P4 = ""
                },
                Wednesday = new DayProgram
                {
                    P1 = "",
                    P2 = "",
                    P3 = "",
                    P4 = ""
                },
                Thursday = new DayProgram
                {
                    P1 = "",
                    P2 = "",
                    P3 = "",
                    P4 = ""
                },
                Friday = new DayProgram
                {
                    P1 = "",
                    P2 = "",
                    P3 = "",
                    P4 = ""
                },
                Saturday = new DayProgram
                {
                    P1 = "",
                    P2 = "",
                    P3 = "",
                    P4 = ""
                }
            };
        }
    }
}
