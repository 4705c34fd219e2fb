/*
 * Provides a fixed lookup from time zone names, mostly Windows IDs such as "Pacific Standard
 * Time", to their standard UTC offset written as text. Every value has an explicit sign and
 * two-digit hours and minutes, from "-12:00" to "+14:00", which also covers partial-hour zones
 * such as "+05:45". The offsets carry no daylight saving, so a zone gives the same value all year.
 * Many names share one value, for example several map to "-05:00", so an offset cannot be turned
 * back into a single name. The table is built once, when the type is first used, and is shared by
 * every caller.
 */
using System.Collections.Generic;

namespace SmartAC.common
{
    /// <summary>
    /// The values stay as text. To turn one into a number, read the sign, then the hours and
    /// minutes: "+05:30" for "India Standard Time" gives 5 × 60 + 30 = 330 minutes ahead of UTC.
    /// "-03:30" for "Newfoundland Standard Time" gives 210 minutes behind. "+12:45" for "Chatham
    /// Islands Standard Time" gives 765 minutes ahead.
    /// </summary>
    public class TimezoneOffset
    {
        /// <summary>
        /// The empty constructor does no setup; the table belongs to the type rather than to an
        /// instance, so reading it never needs an object.
        /// </summary>
        public TimezoneOffset() { }

        /// <summary>
        /// Lookups use the default string comparer, which is case-sensitive, so "Turks and Caicos
        /// Standard Time" and "Turks And Caicos Standard Time" are separate keys and a name must
        /// match one spelling exactly. The indexer throws KeyNotFoundException for an absent name,
        /// while TryGetValue returns false. Adding a key that already exists makes the initializer
        /// throw, and the first use of the type then throws TypeInitializationException. The field
        /// is public and not readonly, and the dictionary is mutable, so any code can add, change
        /// or replace entries for the whole app. Entry order carries no meaning, since Dictionary
        /// guarantees no enumeration order.
        /// </summary>
        public static Dictionary<string, string> MSOffsetTime = new Dictionary<string, string>
        {
        { "Dateline Standard Time", "-12:00" },
        { "UTC-11", "-11:00" },
        { "Aleutian Standard Time", "-10:00" },
        { "Hawaiian Standard Time", "-10:00" },
        { "Marquesas Standard Time", "-09:30" },
        { "Alaskan Standard Time", "-09:00" },
        { "UTC-09", "-09:00" },
        { "Pacific Standard Time (Mexico)", "-08:00" },
        { "UTC-08", "-08:00" },
        { "Pacific Standard Time", "-08:00" },
        { "US Mountain Standard Time", "-07:00" },
        { "Mountain Standard Time (Mexico)", "-07:00" },
        { "Mountain Standard Time", "-07:00" },
        { "Central America Standard Time", "-06:00" },
        { "Central Standard Time", "-06:00" },
        { "Easter Island Standard Time", "-06:00" },
        { "Central Standard Time (Mexico)", "-06:00" },
        { "Canada Central Standard Time", "-06:00" },
        { "SA Pacific Standard Time", "-05:00" },
        { "Turks and Caicos Standard Time", "-05:00" },
        { "Eastern Standard Time (Mexico)", "-05:00" },
        { "Eastern Standard Time", "-05:00" },
        { "Haiti Standard Time", "-05:00" },
        { "Cuba Standard Time", "-05:00" },
        { "US Eastern Standard Time", "-05:00" },
        { "Turks And Caicos Standard Time", "-05:00" },
        { "Paraguay Standard Time", "-04:00" },
        { "Atlantic Standard Time", "-04:00" },
        { "Venezuela Standard Time", "-04:00" },
        { "Central Brazilian Standard Time", "-04:00" },
        { "SA Western Standard Time", "-04:00" },
        { "Pacific SA Standard Time", "-04:00" },
        { "Newfoundland Standard Time", "-03:30" },
        { "Tocantins Standard Time", "-03:00" },
        { "E. South America Standard Time", "-03:00" },
        { "SA Eastern Standard Time", "-03:00" },
        { "Argentina Standard Time", "-03:00" },
        { "Greenland Standard Time", "-03:00" },
        { "Montevideo Standard Time", "-03:00" },
        { "Magallanes Standard Time", "-03:00" },
        { "Saint Pierre Standard Time", "-03:00" },
        { "Bahia Standard Time", "-03:00" },
        { "UTC-02", "-02:00" },
        { "Mid-Atlantic Standard Time", "-02:00" },
        { "Azores Standard Time", "-01:00" },
        { "Cape Verde Standard Time", "-01:00" },
        { "UTC", "+00:00" },
        { "GMT Standard Time", "+00:00" },
        { "Greenwich Standard Time", "+00:00" },
        { "Sao Tome Standard Time", "+00:00" },
        { "Morocco Standard Time", "+00:00" },
        { "W. Europe Standard Time", "+01:00" },
        { "Central Europe Standard Time", "+01:00" },
        { "Romance Standard Time", "+01:00" },
        { "Central European Standard Time", "+01:00" },
        { "W. Central Africa Standard Time", "+01:00" },
        { "Jordan Standard Time", "+02:00" },
        { "GTB Standard Time", "+02:00" },
        { "Middle East Standard Time", "+02:00" },
        { "Egypt Standard Time", "+02:00" },
        { "E. Europe Standard Time", "+02:00" },
        { "Russia TZ 1 Standard Time", "+02:00" },
        { "Russia TZ 2 Standard Time", "+03:00" },
        { "Russia TZ 3 Standard Time", "+04:00" },
        { "Russia TZ 4 Standard Time", "+05:00" },
        { "Russia TZ 6 Standard Time", "+07:00" },
        { "Russia TZ 7 Standard Time", "+08:00" },
        { "Russia TZ 8 Standard Time", "+09:00" },
        { "Russia TZ 10 Standard Time", "+11:00" },
        { "Russia TZ 11 Standard Time", "+12:00" },
        { "Novosibirsk Standard Time", "+07:00" },
        { "Syria Standard Time", "+02:00" },
        { "West Bank Standard Time", "+02:00" },
        { "South Africa Standard Time", "+02:00" },
        { "FLE Standard Time", "+02:00" },
        { "Israel Standard Time", "+02:00" },
        { "Kaliningrad Standard Time", "+02:00" },
        { "Sudan Standard Time", "+02:00" },
        { "Libya Standard Time", "+02:00" },
        { "Namibia Standard Time", "+02:00" },
        { "Arabic Standard Time", "+03:00" },
        { "Turkey Standard Time", "+03:00" },
        { "Arab Standard Time", "+03:00" },
        { "Belarus Standard Time", "+03:00" },
        { "Russian Standard Time", "+03:00" },
        { "E. Africa Standard Time", "+03:00" },
        { "Iran Standard Time", "+03:30" },
        { "Arabian Standard Time", "+04:00" },
        { "Astrakhan Standard Time", "+04:00" },
        { "Azerbaijan Standard Time", "+04:00" },
        { "Russia Time Zone 3", "+04:00" },
        { "Mauritius Standard Time", "+04:00" },
        { "Saratov Standard Time", "+04:00" },
        { "Georgian Standard Time", "+04:00" },
        { "Volgograd Standard Time", "+04:00" },
        { "Caucasus Standard Time", "+04:00" },
        { "Afghanistan Standard Time", "+04:30" },
        { "West Asia Standard Time", "+05:00" },
        { "Ekaterinburg Standard Time", "+05:00" },
        { "Pakistan Standard Time", "+05:00" },
        { "Qyzylorda Standard Time", "+05:00" },
        { "India Standard Time", "+05:30" },
        { "Sri Lanka Standard Time", "+05:30" },
        { "Nepal Standard Time", "+05:45" },
        { "Central Asia Standard Time", "+06:00" },
        { "Bangladesh Standard Time", "+06:00" },
        { "Omsk Standard Time", "+06:00" },
        { "Myanmar Standard Time", "+06:30" },
        { "SE Asia Standard Time", "+07:00" },
        { "Altai Standard Time", "+07:00" },
        { "W. Mongolia Standard Time", "+07:00" },
        { "North Asia Standard Time", "+07:00" },
        { "N. Central Asia Standard Time", "+07:00" },
        { "Tomsk Standard Time", "+07:00" },
        { "China Standard Time", "+08:00" },
        { "North Asia East Standard Time", "+08:00" },
        { "Singapore Standard Time", "+08:00" },
        { "W. Australia Standard Time", "+08:00" },
        { "Taipei Standard Time", "+08:00" },
        { "Ulaanbaatar Standard Time", "+08:00" },
        { "Aus Central W. Standard Time", "+08:45" },
        { "Transbaikal Standard Time", "+09:00" },
        { "Tokyo Standard Time", "+09:00" },
        { "North Korea Standard Time", "+09:00" },
        { "Korea Standard Time", "+09:00" },
        { "Yakutsk Standard Time", "+09:00" },
        { "Cen. Australia Standard Time", "+09:30" },
        { "AUS Central Standard Time", "+09:30" },
        { "E. Australia Standard Time", "+10:00" },
        { "AUS Eastern Standard Time", "+10:00" },
        { "West Pacific Standard Time", "+10:00" },
        { "Tasmania Standard Time", "+10:00" },
        { "Vladivostok Standard Time", "+10:00" },
        { "Lord Howe Standard Time", "+10:30" },
        { "Bougainville Standard Time", "+11:00" },
        { "Russia Time Zone 10", "+11:00" },
        { "Magadan Standard Time", "+11:00" },
        { "Norfolk Standard Time", "+11:00" },
        { "Sakhalin Standard Time", "+11:00" },
        { "Central Pacific Standard Time", "+11:00" },
        { "Russia Time Zone 11", "+12:00" },
        { "New Zealand Standard Time", "+12:00" },
        { "UTC+12", "+12:00" },
        { "Fiji Standard Time", "+12:00" },
        { "Kamchatka Standard Time", "+12:00" },
        { "Chatham Islands Standard Time", "+12:45" },
        { "UTC+13", "+13:00" },
        { "Tonga Standard Time", "+13:00" },
        { "Samoa Standard Time", "+13:00" },
        { "Line Islands Standard Time", "+14:00" }
};
    }
}
