/*
 * Produces sample group energy consumption for demo mode without any network call.
 * GetGroupACEnergyConsumption first checks the request, then walks the requested units twice:
 * first the units that are not in the cleared list, then the ones that are. A single counter
 * shared by both passes picks each unit's legend colour. For uncleared units it also sets the
 * offset of the series built by CreateEnergyConsumption. The result is wrapped in an already
 * completed task, so callers await it the same way as a real service call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SmartAC.Helper;
using SmartAC.Models.EnergyModels;
using Xamarin.Forms;

namespace SmartAC.DemoMode
{
    /// <summary>
    /// Builds sample energy data for demo mode in memory, in the shape the energy service manager
    /// returns: one entry per unit in kWh, cleared units last with zero totals.
    /// </summary>
    public class EnergyDataFactory
    {
        /// <summary>
        /// Created on the first read of Instance and reused for every later read.
        /// </summary>
        static EnergyDataFactory instance;

        public static EnergyDataFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EnergyDataFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Fails like the real call when there are no units or no time zone; the same units and
        /// type always give the same values.
        /// </summary>
        public Task<GroupACEnergyConsumption> GetGroupACEnergyConsumption(GroupACEnergyConsumptionParams reqParams, List<string> cacheClearACDeviceUniqueIdList)
        {
            GroupACEnergyConsumption response = new GroupACEnergyConsumption();
            // A null request, an empty unit list or a missing time zone gives IsSuccess false and
            // no GroupEnergyConsumption.
            if (reqParams?.AcList == null || reqParams.AcList.Count == 0 || string.IsNullOrEmpty(reqParams.TimeParams?.Timezone))
            {
                response.IsSuccess = false;
                return Task.FromResult(response);
            }

            response.GroupEnergyConsumption = new GroupEnergyConsumptionType
            {
                GroupName = reqParams.GroupName,
                ACEnergyLists = new List<ACEnergyConsumptionType>()
            };
            // A null cleared list counts as empty, so every unit gets generated data.
            List<string> clearedIds = cacheClearACDeviceUniqueIdList ?? new List<string>();
            // The counter keeps running through the second loop, so cleared units still get their
            // own colour index after the uncleared ones.
            var acNum = 0;
            foreach (var ac in reqParams.AcList.Where(ac => !clearedIds.Contains(ac.DeviceUniqueId)))
            {
                // The counter shifts the pattern, so units next to each other get different
                // curves.
                List<EnergyConsumptionType> energyConsumption = CreateEnergyConsumption(reqParams.Type, acNum);
                response.GroupEnergyConsumption.ACEnergyLists.Add(new ACEnergyConsumptionType
                {
                    ACName = ac.GroupOrAcName,
                    ACDeviceUniqueId = ac.DeviceUniqueId,
                    EnergyConsumption = energyConsumption,
                    LegendColor = Color.FromHex(Utility.GetHexColorByIndex(acNum)),
                    TotalACEnergyConsumption = Math.Round(energyConsumption.Sum(e => e.Energy), 2)
                });
                acNum++;
            }
            // Cleared units are added last with a zero total and no EnergyConsumption list.
            foreach (var ac in reqParams.AcList.Where(ac => clearedIds.Contains(ac.DeviceUniqueId)))
            {
                response.GroupEnergyConsumption.ACEnergyLists.Add(new ACEnergyConsumptionType
                {
                    ACName = ac.GroupOrAcName,
                    ACDeviceUniqueId = ac.DeviceUniqueId,
                    LegendColor = Color.FromHex(Utility.GetHexColorByIndex(acNum)),
                    TotalACEnergyConsumption = 0
                });
                acNum++;
            }
            // The group total is the sum of the per-unit totals, so cleared units add nothing.
            response.GroupEnergyConsumption.TotalGroupEnergyConsumption = response.GroupEnergyConsumption.ACEnergyLists.Sum(ac => ac.TotalACEnergyConsumption);
            response.IsSuccess = true;
            return Task.FromResult(response);
        }

        /// <summary>
        /// Time labels per type: hours for a day, Mon..Sun for a week, days for a month, Jan..Dec
        /// for a year; values in kWh with two decimals.
        /// </summary>
        private List<EnergyConsumptionType> CreateEnergyConsumption(string type, int acIndex)
        {
            List<string> labels;
            double scale;
            // The type picks the time labels and a kWh scale; the scale is the lowest value a
            // point can have.
            switch (type)
            {
                case "EnergyWeek":
                    labels = new List<string> { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
                    scale = 6;
                    break;
                case "EnergyMonth":
                    labels = Enumerable.Range(1, 30).Select(d => d.ToString()).ToList();
                    scale = 6;
                    break;
                case "EnergyYear":
                    labels = new List<string> { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
                    scale = 180;
                    break;
                // Any other type, null included, is treated as a day of 24 hourly labels
                // "00".."23".
                default:
                    labels = Enumerable.Range(0, 24).Select(h => h.ToString("00")).ToList();
                    scale = 0.4;
                    break;
            }
            // The factor runs from 1.0 to 1.9, because the modulo gives 0..9. For example, in a
            // week with i=2 and acIndex=1: (14+3)%10=7, so 6*1.7 gives 10.2.
            return labels.Select((label, i) => new EnergyConsumptionType
            {
                Time = label,
                Energy = Math.Round(scale * (1 + ((i * 7 + acIndex * 3) % 10) / 10.0), 2)
            }).ToList();
        }
    }
}
