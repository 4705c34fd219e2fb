/*
 * A plain holder for a progress report: a whole-number percentage, text to display and a close
 * flag.
 */
using System;

namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Provisioning Progress Bar
    /// </summary>
    public class ProvisioningProgressBar
    {
        public int Percentage { get; set; }
        public string DisplayText { get; set; }
        public bool IsClose { get; set; }
    }
}
