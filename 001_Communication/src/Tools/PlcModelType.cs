/*
 * Describes one controller family by name, optional key codes and a list of regex patterns. A
 * model string belongs to the family if any of its patterns matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Communication.Tools
{
    public class PlcModelType
    {
        public string PlcType { get; set; }
        /// <summary>
        /// Left null when a family defines no key codes.
        /// </summary>
        public int? EscKey { get; set; }
        public int? MinKey { get; set; }
        public int? MaxKey { get; set; }
        public List<string> RegexList { get; set; }

        public PlcModelType()
        {
            PlcType = "";
            EscKey = null;
            MinKey = null;
            MaxKey = null;
            RegexList = new List<string>();
        }

        public bool IsItPlcModelType(string Model)
        {
            // Any pattern matching anywhere in Model counts. Only a pattern with ^ and $ forces an
            // exact match. An empty list gives false, and a null Model makes Regex.IsMatch throw.
            return RegexList.Any(s => Regex.IsMatch(Model, s));
        }
    }
}
