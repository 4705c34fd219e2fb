/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using SmartAC.Models;

namespace SmartAC.Helper
{
    public class MeritModeChanger
    {

        public MeritModeChanger()
        {
        }
    }
}
