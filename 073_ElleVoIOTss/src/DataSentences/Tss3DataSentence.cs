/*
 * Parses a fixed-column TSS3 message into remote heave, heave, a status character, roll and pitch,
 * each scaled by 0.01 from integer text. Unlike the TSS1 parser, this uses double.Parse, so a
 * malformed field or a message shorter than 25 characters throws from the constructor. Only
 * pitch/roll and heave are turned into observations.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Units;
using ElleVo.IO.Tss.ViewModels;

namespace ElleVo.IO.Tss.DataSentences
{
    [ObservationTypes(ObservationType.PitchRoll | ObservationType.Heave)]
	public class Tss3DataSentence : TssDataSentence
	{
		public Tss3DataSentence(TimeSpan systemTime, string message)
			: base(systemTime)
		{
			// The number styles do not allow a decimal point, so each field must be a signed
			// integer. For example, "  123" gives 1.23 m.
			RemoteHeave = Length.FromMetres(double.Parse(message.Substring(2, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01);
			Heave = Length.FromMetres(double.Parse(message.Substring(8, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01);
			TssStatus = message.Substring(13, 1);
			Roll = Angle.FromDegrees(double.Parse(message.Substring(14, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01);
			Pitch = Angle.FromDegrees(double.Parse(message.Substring(20, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01);
		}

		public Length RemoteHeave { get; set; }
		public Length Heave { get; set; }
		public string TssStatus { get; set; }

		public Angle Pitch { get; set; }
		public Angle Roll { get; set; }

		public override DataSentenceViewModel ViewModel
		{
			get { return new Tss3DataSentenceViewModel(this); }
		}

		/// <summary>
		/// Pitch and roll and the heave become observations here; the strategy publishes the remote heave.
		/// </summary>
		public override List<Observation> ToObservations()
		{
			// No validity check is made here, so both observations are always produced.
			return new List<Observation>
			{
			    new PitchRollObservation(ActualSystemTime, Pitch, Roll),
			    new HeaveObservation(ActualSystemTime, Heave)
			};
		}
	}
}
