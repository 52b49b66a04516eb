/*
 * Immutable record that pairs a UTC timestamp with one POPData, one SNSData and one PPQdata value,
 * all fixed at construction.
 */
using System;

namespace ElleVo.UsblCal.Import
{
	public class HiPapData
	{
		public HiPapData(DateTime utcTime, POPData pop, SNSData sns, PPQdata ppq)
		{
			UtcTime = utcTime;
			Pop = pop;
			Sns = sns;
			Ppq = ppq;
		}

		public DateTime UtcTime {get;}

		public POPData Pop{get;}

		public SNSData Sns{get;}

		public PPQdata Ppq{get;}
	}
}
