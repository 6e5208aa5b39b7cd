/*
 * Holds a fixed table of controller families and finds the family for a reported model string.
 * Each entry pairs a family name and optional key codes with anchored regex patterns. Some
 * patterns match the whole string, and others only a prefix.
 */
using System.Collections.Generic;
using System.Linq;

namespace Communication.Tools
{
	public class PlsVersionToModelTypeConverter
	{
		/// <summary>
		/// Public and mutable, so entries added or reordered here change which family
		/// GetPlcModelType returns.
		/// </summary>
		public List<PlcModelType> PlcModelTypes;

		public PlsVersionToModelTypeConverter()
		{
			// Order matters, because lookup returns the first family whose pattern matches.
			PlcModelTypes = new List<PlcModelType>
			{
				new PlcModelType
				{
					// Families set without EscKey, MinKey and MaxKey keep the null values from the
					// PlcModelType constructor.
					PlcType = "V570",
					RegexList = new List<string>{"^V570-57-C30 / V290-19-C30$", "^V570-57-T34 / V290-19-T34$", "^V570-57-T20 / V290-19-T20$", "^V570-57-T40 / V290-19-T40$", "^CLR BOOT$"}
				},
				new PlcModelType
				{
					PlcType = "V560",
					EscKey = 40, MinKey = 41, MaxKey = 61,
					RegexList = new List<string>{"^V560-56-C30$", "^V560-56-T40$", "^V560-56-T30$", "^V560-56-T20$", "^V560-56-T25B$"}

				},
				new PlcModelType
				{
					PlcType = "V350",
					EscKey = 57, MinKey = 58, MaxKey = 61,
					RegexList = new List<string>{"^V350-35-BOOT$", "^V350-35-"}

				},
				new PlcModelType
				{
					PlcType = "V1040",
					EscKey = 57, MinKey = 58, MaxKey = 65,
					RegexList = new List<string>{"^V1040 BOOT$", "^V1040$"}

				},
				new PlcModelType
				{
					PlcType = "V430",
					EscKey = 57, MinKey = 58, MaxKey = 61,
					RegexList = new List<string>{"^V430-J-"}
				},
				new PlcModelType
				{
					PlcType = "Samba",
					RegexList = new List<string>{"^SM35-J-"}
				},
				new PlcModelType
				{
					PlcType = "Samba4_3",
					RegexList = new List<string>{"^SM43-J-"}
				},
				new PlcModelType
				{
					PlcType = "V1210",
					RegexList = new List<string>{"^V1210$"}
				},
				new PlcModelType
				{
					PlcType = "Samba7_0",
					RegexList = new List<string>{"^SM70-J-"}
				},
				new PlcModelType
				{
					PlcType = "V700",
					RegexList = new List<string>{"^V700-"}
				}
			};
		}

		/// <summary>
		/// Returns the first family in list order whose pattern matches, or null if none matches.
		/// </summary>
		public PlcModelType GetPlcModelType(string Model)
		{
			// For example, "V350-35-TA24" fails the V570 and V560 patterns and then matches the
			// prefix pattern "^V350-35-", so V350 is returned.
			return PlcModelTypes.FirstOrDefault(s => s.IsItPlcModelType(Model));
		}
	}
}
