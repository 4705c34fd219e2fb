/*
 * Request and response shapes for group energy consumption. The parameters name a group, its ACs,
 * a type and a UTC time window. The reply nests, for each AC, a series of time and energy points
 * with a total. GroupACEnergyConsumptionResponse maps the JSON ResObj field onto a list of per-AC
 * results, while GroupACEnergyConsumption wraps a single group object with its total. Export and
 * clear replies carry only the status envelope.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SmartAC.Models.ACServices;
using Xamarin.Forms;

namespace SmartAC.Models.EnergyModels
{
    public class GroupACEnergyConsumption
    {
        public GroupEnergyConsumptionType GroupEnergyConsumption { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }

    public class GroupACEnergyConsumptionResponse
    {
        /// <summary>
        /// Reads the JSON key ResObj into this list. Without the attribute, Newtonsoft would look
        /// for GroupEnergyConsumption and leave the list null.
        /// </summary>
        [JsonProperty("ResObj")]
        public List<ACEnergyConsumptionType> GroupEnergyConsumption { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }

    // energy consumption

    public class GroupEnergyConsumptionType
    {
        public string GroupName { get; set; }
        public double TotalGroupEnergyConsumption { get; set; }
        public List<ACEnergyConsumptionType> ACEnergyLists { get; set; }

    }

    public class ACEnergyConsumptionType
    {
        public string ACName { get; set; }
        public string ACDeviceUniqueId { get; set; }
        /// <summary>
        /// A Xamarin.Forms Color stored next to the energy data, so one object can feed both the
        /// numbers and the chart legend.
        /// </summary>
        public Color LegendColor { get; set; }
        public double TotalACEnergyConsumption { get; set; }
        public List<EnergyConsumptionType> EnergyConsumption { get; set; }

    }

    public class EnergyConsumptionType
    {
        /// <summary>
        /// Time points are kept as strings and energy as double. Ordering or bucketing points by
        /// time means parsing Time first.
        /// </summary>
        public string Time { get; set; }
        public double Energy { get; set; }
    }

    public class GroupACEnergyConsumptionParams
    {
        public string GroupName { get; set; }
        public List<HomeAcBindableGroup> AcList { get; set; }
        public string Type { get; set; }
        public ACEnergyTimeParams TimeParams { get; set; }
        /// <summary>
        /// Flag sent with the request to mark that the listed units are Estia units.
        /// </summary>
        public bool IsEstia { get; set; }
    }

    public class ACEnergyTimeParams
    {
        /// <summary>
        /// Window bounds are UTC strings sent together with a separate time zone name, rather than
        /// as DateTime values.
        /// </summary>
        public string FromUtcTime { get; set; }
        public string ToUtcTime { get; set; }
        public string Timezone { get; set; }
    }

    public class EnergyExportParams
    {
        public string Username { get; set; }
        public string BrandId { get; set; }
        public string Type { get; set; }
        public GroupACEnergyConsumptionParams GroupACEnergyParams { get; set; }
    }

    public class EnergyExportResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }

    public class EnergyClearResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }
}
