/*
 * Groups one trend's settings: its number, sampling interval, buffer addresses, history sample
 * count, a stop-run flag and keyed TrendHmiData display state.
 */
using System.Collections.Generic;

namespace Evteria.RemoteOperator.Trends
{
	internal class TrendData
	{
		public int TrendNumber {
			get;
			set;
		}

		public int SamplingInterval {
			get;
			set;
		}

		public Dictionary<int, TrendHmiData> TrendHmiDataList {
			get;
			set;
		}

		public int[] BufferAddresses {
			get;
			set;
		}

		public int NumberOfHistorySamples {
			get;
			set;
		}

		public bool StopRunOperandExists {
			get;
			set;
		}

	}
}
