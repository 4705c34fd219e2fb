/*
 * Icon, title and subtitle records for energy settings and display-type choices, each tagged with
 * an enum Type that identifies the choice without relying on its text.
 */
using System;

namespace SmartAC.Models.EnergyModels
{
    public class EnergySettingModel
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public EnergySettingEnum Type { get; set; }
        public string SubTitle { get; set; }
    }

    public class EnergyDisplayTypeModel
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public EnergyDisplayTypeEnum Type { get; set; }
        public string SubTitle { get; set; }
    }
}
