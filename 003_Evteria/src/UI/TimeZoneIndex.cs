/*
 * Holds a fixed table of time zones and formats each one as a GMT offset label. Each entry has a
 * numeric key, an offset from GMT in whole or fractional hours, a zone name and a location label.
 * The table lives in one static list. The first read of TimeZoneList builds it through
 * SetTimeZoneList, and every later read and every GetTimeZoneByIndex call reuses it.
 * CleanTimeZoneList drops the list, so the next read rebuilds it from the literal with new item
 * objects. Each item builds its label on its first ToString call and returns that same string from
 * then on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evteria.LanguageManager;


namespace Evteria.UI
{
    //For build in run time
    public class TimeZoneIndex
    {
        /// <summary>
        /// Shared by every caller in the process. Null means the list is not built yet, either
        /// before the first read or after CleanTimeZoneList. Only SetTimeZoneList puts a list here,
        /// and only CleanTimeZoneList sets it back to null.
        /// </summary>
        static private List<TimeZoneIndexItem> _timeZoneList;
        /// <summary>
        /// Readers get the one shared List instance itself, not a copy. Adding, removing or editing
        /// items through it changes what every later reader and GetTimeZoneByIndex see. That lasts
        /// until the list is cleared and rebuilt, or until SetTimeZoneList is called directly.
        /// </summary>
        static public List<TimeZoneIndexItem> TimeZoneList
        {
            get
            {
                // This is the lazy build. The first read, and the first read after
                // CleanTimeZoneList, finds null and fills the field. Every other read skips
                // straight to the return and gets the list that already exists.
                if (_timeZoneList == null)
                {
                    // SetTimeZoneList assigns the static field itself rather than returning a
                    // list. That is why the getter reads the field again after the call instead of
                    // using a return value.
                    SetTimeZoneList();
                }
                // The field cannot be null here, because SetTimeZoneList always assigns a newly
                // built list before returning.
                return _timeZoneList;
            }
        }

        /// <summary>
        /// Resets only the cache. Items a caller already holds keep working and keep their cached
        /// labels, but they are not the objects in the list that the next read builds. For example,
        /// after a clear, GetTimeZoneByIndex(85) returns a new item with equal values that is not
        /// reference-equal to the item it returned before.
        /// </summary>
        public static void CleanTimeZoneList()
        {
            // Setting null, rather than emptying the list, leaves any list reference a caller
            // still holds untouched. The next TimeZoneList read or GetTimeZoneByIndex call sees
            // null and rebuilds.
            _timeZoneList = null;
        }

        /// <summary>
        /// Looks up by the Index key, not by position in the list. The keys skip numbers, so key
        /// and position differ after the first five entries. For example, GetTimeZoneByIndex(10)
        /// returns the Mountain Standard Time entry, which sits at position 5, while
        /// GetTimeZoneByIndex(5) matches no entry at all.
        /// </summary>
        public static TimeZoneIndexItem GetTimeZoneByIndex(int pIndex)
        {
            // FirstOrDefault returns null when no item has the key, so callers must check the
            // result before using it. Going through the property rather than the field means a
            // lookup also builds the list if it has not been built yet. Each call scans the list
            // from the start. The keys in the built list are distinct, so the first match is the
            // only match unless a caller has added a duplicate through TimeZoneList.
            return TimeZoneList.FirstOrDefault(pX => pX.Index == pIndex);
        }

        /// <summary>
        /// Always replaces the shared list with a new one built from the literal below, whether or
        /// not a list already exists. Calling it directly therefore discards any changes made
        /// through TimeZoneList and any labels cached on the old items. Every item here is a new
        /// object, so none has a cached label yet.
        /// </summary>
        public static void SetTimeZoneList()
        {
            // Entries appear in ascending ShiftTime order, and Index rises along with them, so
            // list order also matches ascending key order. ShiftTime is in hours and may be
            // fractional: .5 and .75 stand for 30 and 45 minutes, as ToString shows. Several
            // entries share one ShiftTime, for example four at -6, so the offset alone does not
            // pick out an entry; Index does.
            _timeZoneList = new List<TimeZoneIndexItem>
                            {
                                new TimeZoneIndexItem
                                {
                                    // Index is the key GetTimeZoneByIndex matches on. The keys
                                    // start at 0 and reach 300 with gaps between them, so they are
                                    // lookup keys rather than list positions. Any caller that
                                    // passes a key to GetTimeZoneByIndex depends on these numbers
                                    // staying tied to the same entries.
                                    Index = 0,
                                    ShiftTime = -12,
                                    NameOfTimeZone = "Dateline Standard Time",
                                    TimeLocation = "International Date Line West"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 1,
                                    ShiftTime = -11,
                                    NameOfTimeZone = "Samoa Standard Time",
                                    TimeLocation = "Midway Island, Samoa"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 2,
                                    ShiftTime = -10,
                                    NameOfTimeZone = "Hawaiian Standard Time",
                                    TimeLocation = "Hawaii"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 3,
                                    ShiftTime = -9,
                                    NameOfTimeZone = "Alaskan Standard Time",
                                    TimeLocation = "Alaska"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 4,
                                    ShiftTime = -8,
                                    NameOfTimeZone = "Pacific Standard Time",
                                    TimeLocation = "Pacific Time (US and Canada); Tijuana"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 10,
                                    ShiftTime = -7,
                                    NameOfTimeZone = "Mountain Standard Time",
                                    TimeLocation = "Mountain Time (US and Canada)"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 13,
                                    ShiftTime = -7,
                                    NameOfTimeZone = "Mexico Standard Time 2",
                                    TimeLocation = "Chihuahua, La Paz, Mazatlan"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 15,
                                    ShiftTime = -7,
                                    NameOfTimeZone = "U.S. Mountain Standard Time",
                                    TimeLocation = "Arizona"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 20,
                                    ShiftTime = -6,
                                    NameOfTimeZone = "Central Standard Time",
                                    TimeLocation = "Central Time (US and Canada)"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 25,
                                    ShiftTime = -6,
                                    NameOfTimeZone = "Canada Central Standard Time",
                                    TimeLocation = "Saskatchewan"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 30,
                                    ShiftTime = -6,
                                    NameOfTimeZone = "Mexico Standard Time",
                                    TimeLocation = "Guadalajara, Mexico City, Monterrey"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 33,
                                    ShiftTime = -6,
                                    NameOfTimeZone = "Central America Standard Time",
                                    TimeLocation = "Central America"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 35,
                                    ShiftTime = -5,
                                    NameOfTimeZone = "Eastern Standard Time",
                                    TimeLocation = "Eastern Time (US and Canada)"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 40,
                                    ShiftTime = -5,
                                    NameOfTimeZone = "U.S. Eastern Standard Time",
                                    TimeLocation = " Indiana (East)"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 45,
                                    ShiftTime = -5,
                                    NameOfTimeZone = "S.A. Pacific Standard Time",
                                    TimeLocation = "Bogota, Lima, Quito"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 50,
                                    ShiftTime = -4,
                                    NameOfTimeZone = "Atlantic Standard Time",
                                    TimeLocation = "Atlantic Time (Canada)"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 55,
                                    ShiftTime = -4,
                                    NameOfTimeZone = "S.A. Western Standard Time",
                                    TimeLocation = "Caracas, La Paz"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 56,
                                    ShiftTime = -4,
                                    NameOfTimeZone = "Pacific S.A. Standard Time",
                                    TimeLocation = "Santiago"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 60,
                                    ShiftTime = -3.5,
                                    NameOfTimeZone = "Newfoundland and Labrador Standard Time",
                                    TimeLocation = "Newfoundland and Labrador"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 65,
                                    ShiftTime = -3,
                                    NameOfTimeZone = "E. South America Standard Time",
                                    TimeLocation = "Brasilia"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 70,
                                    ShiftTime = -3,
                                    NameOfTimeZone = "S.A. Eastern Standard Time",
                                    TimeLocation = "Buenos Aires, Georgetown"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 73,
                                    ShiftTime = -3,
                                    NameOfTimeZone = "Greenland Standard Time",
                                    TimeLocation = "Greenland"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 75,
                                    ShiftTime = -2,
                                    NameOfTimeZone = "Mid-Atlantic Standard Time",
                                    TimeLocation = "Mid-Atlantic"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 80,
                                    ShiftTime = -1,
                                    NameOfTimeZone = "Azores Standard Time",
                                    TimeLocation = "Azores"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 83,
                                    ShiftTime = -1,
                                    NameOfTimeZone = "Cape Verde Standard Time",
                                    TimeLocation = "Cape Verde Islands"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 85,
                                    ShiftTime = 0,
                                    NameOfTimeZone = "GMT Standard Time",
                                    TimeLocation = "Greenwich Mean Time: Dublin, Edinburgh, Lisbon, London"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 90,
                                    ShiftTime = 0,
                                    NameOfTimeZone = "Greenwich Standard Time",
                                    TimeLocation = "Casablanca, Monrovia"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 95,
                                    ShiftTime = 1,
                                    NameOfTimeZone = "Central Europe Standard Time",
                                    TimeLocation = "Belgrade, Bratislava, Budapest, Ljubljana, Prague"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 100,
                                    ShiftTime = 1,
                                    NameOfTimeZone = "Central European Standard Time",
                                    TimeLocation = "Sarajevo, Skopje, Warsaw, Zagreb"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 105,
                                    ShiftTime = 1,
                                    NameOfTimeZone = "Romance Standard Time",
                                    TimeLocation = "Brussels, Copenhagen, Madrid, Paris"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 110,
                                    ShiftTime = 1,
                                    NameOfTimeZone = "W. Europe Standard Time",
                                    TimeLocation = "Amsterdam, Berlin, Bern, Rome, Stockholm, Vienna"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 113,
                                    ShiftTime = 1,
                                    NameOfTimeZone = "W. Central Africa Standard Time",
                                    TimeLocation = "West Central Africa"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 115,
                                    ShiftTime = 2,
                                    NameOfTimeZone = "E. Europe Standard Time",
                                    TimeLocation = "Bucharest"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 120,
                                    ShiftTime = 2,
                                    NameOfTimeZone = "Egypt Standard Time",
                                    TimeLocation = "Cairo"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 125,
                                    ShiftTime = 2,
                                    NameOfTimeZone = "FLE Standard Time",
                                    TimeLocation = "Helsinki, Kiev, Riga, Sofia, Tallinn, Vilnius"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 130,
                                    ShiftTime = 2,
                                    NameOfTimeZone = "GTB Standard Time",
                                    TimeLocation = "Athens, Istanbul, Minsk"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 135,
                                    ShiftTime = 2,
                                    NameOfTimeZone = "Israel Standard Time",
                                    TimeLocation = "Jerusalem"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 140,
                                    ShiftTime = 2,
                                    NameOfTimeZone = "South Africa Standard Time",
                                    TimeLocation = "Harare, Pretoria"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 145,
                                    ShiftTime = 3,
                                    NameOfTimeZone = "Russian Standard Time",
                                    TimeLocation = "Moscow, St. Petersburg, Volgograd"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 150,
                                    ShiftTime = 3,
                                    NameOfTimeZone = "Arab Standard Time",
                                    TimeLocation = "Kuwait, Riyadh"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 155,
                                    ShiftTime = 3,
                                    NameOfTimeZone = "E. Africa Standard Time",
                                    TimeLocation = "Nairobi"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 158,
                                    ShiftTime = 3,
                                    NameOfTimeZone = "Arabic Standard Time",
                                    TimeLocation = "Baghdad"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 160,
                                    ShiftTime = 3.5,
                                    NameOfTimeZone = "Iran Standard Time",
                                    TimeLocation = "Tehran"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 165,
                                    ShiftTime = 4,
                                    NameOfTimeZone = "Arabian Standard Time",
                                    TimeLocation = "Abu Dhabi, Muscat"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 170,
                                    ShiftTime = 4,
                                    NameOfTimeZone = "Caucasus Standard Time",
                                    TimeLocation = "Baku, Tbilisi, Yerevan"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 175,
                                    ShiftTime = 4.5,
                                    NameOfTimeZone = "Transitional Islamic State of Afghanistan Standard Time",
                                    TimeLocation = "Kabul"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 180,
                                    ShiftTime = 5,
                                    NameOfTimeZone = "Ekaterinburg Standard Time",
                                    TimeLocation = "Ekaterinburg"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 185,
                                    ShiftTime = 5,
                                    NameOfTimeZone = "West Asia Standard Time",
                                    TimeLocation = "Islamabad, Karachi, Tashkent"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 190,
                                    ShiftTime = 5.5,
                                    NameOfTimeZone = "India Standard Time",
                                    TimeLocation = "Chennai, Kolkata, Mumbai, New Delhi"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 193,
                                    ShiftTime = 5.75,
                                    NameOfTimeZone = "Nepal Standard Time",
                                    TimeLocation = "Kathmandu"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 195,
                                    ShiftTime = 6,
                                    NameOfTimeZone = "Central Asia Standard Time",
                                    TimeLocation = "Astana, Dhaka"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 200,
                                    ShiftTime = 6,
                                    NameOfTimeZone = "Sri Lanka Standard Time",
                                    TimeLocation = "Sri Jayawardenepura"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 201,
                                    ShiftTime = 6,
                                    NameOfTimeZone = "N. Central Asia Standard Time",
                                    TimeLocation = "Almaty, Novosibirsk"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 203,
                                    ShiftTime = 6.5,
                                    NameOfTimeZone = "Myanmar Standard Time",
                                    TimeLocation = "Yangon Rangoon"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 205,
                                    ShiftTime = 7,
                                    NameOfTimeZone = "S.E. Asia Standard Time",
                                    TimeLocation = "Bangkok, Hanoi, Jakarta"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 207,
                                    ShiftTime = 7,
                                    NameOfTimeZone = "North Asia Standard Time",
                                    TimeLocation = "Krasnoyarsk"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 210,
                                    ShiftTime = 8,
                                    NameOfTimeZone = "China Standard Time",
                                    TimeLocation = "Beijing, Chongqing, Hong Kong SAR, Urumqi"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 215,
                                    ShiftTime = 8,
                                    NameOfTimeZone = "Singapore Standard Time",
                                    TimeLocation = "Kuala Lumpur, Singapore"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 220,
                                    ShiftTime = 8,
                                    NameOfTimeZone = "Taipei Standard Time",
                                    TimeLocation = "Taipei"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 225,
                                    ShiftTime = 8,
                                    NameOfTimeZone = "W. Australia Standard Time",
                                    TimeLocation = "Perth"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 227,
                                    ShiftTime = 8,
                                    NameOfTimeZone = "North Asia East Standard Time",
                                    TimeLocation = "Irkutsk, Ulaanbaatar"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 230,
                                    ShiftTime = 9,
                                    NameOfTimeZone = "Korea Standard Time",
                                    TimeLocation = "Seoul"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 235,
                                    ShiftTime = 9,
                                    NameOfTimeZone = "Tokyo Standard Time",
                                    TimeLocation = "Osaka, Sapporo, Tokyo"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 240,
                                    ShiftTime = 9,
                                    NameOfTimeZone = "Yakutsk Standard Time",
                                    TimeLocation = "Yakutsk"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 245,
                                    ShiftTime = 9.5,
                                    NameOfTimeZone = "A.U.S. Central Standard Time",
                                    TimeLocation = "Darwin"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 250,
                                    ShiftTime = 9.5,
                                    NameOfTimeZone = "Cen. Australia Standard Time",
                                    TimeLocation = "Adelaide"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 255,
                                    ShiftTime = 10,
                                    NameOfTimeZone = "A.U.S. Eastern Standard Time",
                                    TimeLocation = "Canberra, Melbourne, Sydney"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 260,
                                    ShiftTime = 10,
                                    NameOfTimeZone = "E. Australia Standard Time",
                                    TimeLocation = "Brisbane"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 265,
                                    ShiftTime = 10,
                                    NameOfTimeZone = "Tasmania Standard Time",
                                    TimeLocation = "Hobart"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 270,
                                    ShiftTime = 10,
                                    NameOfTimeZone = "Vladivostok Standard Time",
                                    TimeLocation = "Vladivostok"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 275,
                                    ShiftTime = 10,
                                    NameOfTimeZone = "West Pacific Standard Time",
                                    TimeLocation = "Guam, Port Moresby"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 280,
                                    ShiftTime = 11,
                                    NameOfTimeZone = "Central Pacific Standard Time",
                                    TimeLocation = "Magadan, Solomon Islands, New Caledonia"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 285,
                                    ShiftTime = 12,
                                    NameOfTimeZone = "Fiji Islands Standard Time",
                                    TimeLocation = "Fiji Islands, Kamchatka, Marshall Islands"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 290,
                                    ShiftTime = 12,
                                    NameOfTimeZone = "New Zealand Standard Time",
                                    TimeLocation = "Auckland, Wellington"
                                },
                                new TimeZoneIndexItem
                                {
                                    Index = 300,
                                    ShiftTime = 13,
                                    NameOfTimeZone = "Tonga Standard Time",
                                    TimeLocation = "Nuku'alofa"
                                },

                            };
        }

    }
    /// <summary>
    /// One row of the table: a lookup key, a zone name, a location label and an hour offset. All
    /// four are settable properties with no checks. ToString turns the offset and the location into
    /// the label shown for the row and caches it on the object.
    /// </summary>
    public class TimeZoneIndexItem
    {
        /// <summary>
        /// The key GetTimeZoneByIndex matches on. Nothing in this class checks its range or that it
        /// is unique.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// ToString does not use this. The label shows only the offset and TimeLocation, so two
        /// rows that differ only in name display the same text.
        /// </summary>
        public string NameOfTimeZone { get; set; }
        /// <summary>
        /// Placed after the offset in the ToString label exactly as given, after a single space,
        /// with no trimming or other change.
        /// </summary>
        public string TimeLocation { get; set; }
        /// <summary>
        /// Offset from GMT in hours. ToString turns the whole part into hours and the fraction into
        /// minutes, so 5.75 shows as +05:45 and -3.5 as -03:30. A value of exactly 0 shows no
        /// offset at all.
        /// </summary>
        public double ShiftTime { get; set; }


        /// <summary>
        /// Cache for ToString, null until the first call. Nothing resets it, so setting ShiftTime
        /// or TimeLocation after the first ToString call does not change what ToString returns for
        /// this object. A rebuilt table creates new objects with empty caches.
        /// </summary>
        private string DisplayString;
        /// <summary>
        /// Builds the label on the first call and caches it. For example, ShiftTime -3.5 with
        /// TimeLocation "Newfoundland and Labrador" yields "(GMT-03:30) Newfoundland and Labrador",
        /// and ShiftTime 0 with "Azores" would yield "(GMT) Azores".
        /// </summary>
        public override string ToString()
        {
            // The label is built once per item object. The null check is the only guard, so an
            // empty-string label would also count as built.
            if (DisplayString == null)
            {
                // Stays empty for a zero offset. The label then reads "(GMT) " plus the location,
                // with no "+00:00" part.
                string offsetText = "";
                // This is an exact comparison with zero. Only a ShiftTime of exactly 0 takes the
                // empty path; any other value, however small, gets a signed offset.
                if (ShiftTime != 0)
                {
                    // The int cast truncates toward zero, so the difference keeps the sign of
                    // ShiftTime. For -3.5, (int)-3.5 is -3, and -3.5 minus -3 is -0.5; times 60
                    // that gives -30. For 5.75, the difference is 0.75 and 0.75 times 60 gives 45.
                    // For a whole hour such as -7, the result is 0.
                    double minutes = (ShiftTime - (int)ShiftTime) * 60;
                    // Joins five parts: the sign of ShiftTime, a leading 0 when the hour part has
                    // one digit, the absolute truncated hours, a colon, and the absolute minutes
                    // with a leading 0 when below ten. Trace -3.5: "-", "0", "3", ":", "30" gives
                    // "-03:30". Trace 10: "+", no pad, "10", ":", "0" then "0" gives "+10:00".
                    // Trace -0.5: sign "-", hours 0, so "-00:30". Minutes use default double
                    // formatting; values from .5 and .75 print as integers.
                    offsetText = $"{(ShiftTime < 0 ? "-" : "+")}{(ShiftTime > -10 && ShiftTime < 10 ? "0" : "")}{Math.Abs((int)ShiftTime)}:{(minutes> -10 && minutes < 10 ? "0" : "")}{Math.Abs(minutes)}";
                }

                // With a zero offset, Index 90 gives "(GMT) Casablanca, Monrovia". Otherwise the
                // offset sits inside the parentheses, for example Index 193 gives "(GMT+05:45)
                // Kathmandu".
                DisplayString = $"(GMT{offsetText}) {TimeLocation}";
            }

            // The first call and every later call on the same object return this same cached
            // string.
            return DisplayString;
        }

    }
}
