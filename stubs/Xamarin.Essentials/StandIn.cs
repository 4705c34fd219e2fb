// Stand-in hook (not in the package): where the phone stand-in prints what the phone would do.
using System;

namespace Xamarin.Essentials
{
    public static class StandIn
    {
        public static Action<string> Print { get; set; } = Console.WriteLine;
    }
}
