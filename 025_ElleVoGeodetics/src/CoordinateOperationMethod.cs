/*
 * Wraps registry coordinate-operation method rows and their parameter values in objects, with a
 * factory that picks the class by method code. Create reads only the row's method code and builds
 * the subclass chosen for it. The two-argument constructor copies the row's fields and takes the
 * parameter list from the owning CoordinateOperation. Forward, Reverse, Init and IsValid are
 * overridable hooks with default results. The two parameter list properties turn each Parameter's
 * raw value and unit code into display text. The Get/Update pairs on both classes copy fields back
 * out to registry row objects.
 */
using System;
using System.Collections.Generic;

using ElleVo.Common.Coordinates;
using ElleVo.EPSGModel;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Conversions;
using ElleVo.Geodetics.Transforms;

namespace ElleVo.Geodetics
{
	public class CoordinateOperationMethod : epsg_coordoperationmethod
	{
		/// <summary>
		/// Maps a registry method code to its implementing class. Unknown codes return null, so
		/// callers must check the result before use.
		/// </summary>
		public static CoordinateOperationMethod Create(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
		{
			// Dispatch reads only coord_op_method_code and passes both arguments through
			// unchanged. A null epsgCoordOpMethod throws NullReferenceException here, before any
			// case is tried.
			switch (epsgCoordOpMethod.coord_op_method_code)
			{
				case 1024: return new PopularVisualisationPseudoMercator(epsgCoordOpMethod, coordOperation);
				case 1028: return new Equidistant(epsgCoordOpMethod, coordOperation);
				case 1031: return new GeocentricTranslation(epsgCoordOpMethod, coordOperation);
				case 1032: return new CoordinateFrameRotation(epsgCoordOpMethod, coordOperation);
				case 1033: return new PositionVectorTransformation(epsgCoordOpMethod, coordOperation);
				case 1034: return new MolodenskyBadekas(epsgCoordOpMethod, coordOperation);
				case 1035: return new GeocentricTranslationGeog3D(epsgCoordOpMethod, coordOperation);
				case 1037: return new PositionVectorTransformationGeog3D(epsgCoordOpMethod, coordOperation);
				case 1038: return new CoordinateFrameRotationGeog3D(epsgCoordOpMethod, coordOperation);
				case 1039: return new MolodenskyBadekasGeog3D(epsgCoordOpMethod, coordOperation);
				case 1046: return new VerticalOffsetAndSlope(epsgCoordOpMethod, coordOperation);
				case 1053: return new TimeDependentPositionVectorTransformationGeocentric(epsgCoordOpMethod, coordOperation);
				case 1054: return new TimeDependentPositionVectorTransformationGeog2D(epsgCoordOpMethod, coordOperation);
				case 1055: return new TimeDependentPositionVectorTransformationGeog3D(epsgCoordOpMethod, coordOperation);
				case 1056: return new TimeDependentCoordinateFrameRotation(epsgCoordOpMethod, coordOperation);
				case 1057: return new TimeDependentCoordinateFrameRotationGeog2D(epsgCoordOpMethod, coordOperation);
				case 1058: return new TimeDependentCoordinateFrameRotationGeog3D(epsgCoordOpMethod, coordOperation);
				case 1065: return new TimeSpecificPositionVectorTransformGeocentric(epsgCoordOpMethod, coordOperation);
				case 1066: return new TimeSpecificCoordinateFrameRotationGeocentric(epsgCoordOpMethod, coordOperation);
				case 9601: return new LongitudeRotation(epsgCoordOpMethod, coordOperation);
				case 9602: return new GeographicGeocentric(epsgCoordOpMethod, coordOperation);
				case 9603: return new GeocentricTranslationGeog2D(epsgCoordOpMethod, coordOperation);
				case 9604: return new Molodensky(epsgCoordOpMethod, coordOperation);
				case 9605: return new AbridgedMolodensky(epsgCoordOpMethod, coordOperation);
				case 9606: return new PositionVectorTransformationGeog2D(epsgCoordOpMethod, coordOperation);
				case 9607: return new CoordinateFrameRotationGeog2D(epsgCoordOpMethod, coordOperation);
				case 9613: return new NadCon(epsgCoordOpMethod, coordOperation);
				case 9615: return new NTv2(epsgCoordOpMethod, coordOperation);
				case 9616: return new VerticalOffset(epsgCoordOpMethod, coordOperation);
				case 9619: return new GeographicOffsets2D(epsgCoordOpMethod, coordOperation);
				case 9636: return new MolodenskyBadekasGeog2D(epsgCoordOpMethod, coordOperation);
				case 9659: return new Geographic3DGeographic2D(epsgCoordOpMethod, coordOperation);
				case 9660: return new GeographicOffsets3D(epsgCoordOpMethod, coordOperation);
				case 9801: return new LambertOneStandardParallel(epsgCoordOpMethod, coordOperation);
				case 9802: return new LambertTwoStandardParallels(epsgCoordOpMethod, coordOperation);
				case 9804: return new Mercator1SP(epsgCoordOpMethod, coordOperation);
				case 9805: return new Mercator2SP(epsgCoordOpMethod, coordOperation);
				case 9806: return new CassiniSoldner(epsgCoordOpMethod, coordOperation);
				case 9807: return new TransverseMercator(epsgCoordOpMethod, coordOperation);
				case 9808: return new TransverseMercatorSouthOriented(epsgCoordOpMethod, coordOperation);
				case 9809: return new ObliqueStereographic(epsgCoordOpMethod, coordOperation);
				case 9810: return new PolarStereographicVariantA(epsgCoordOpMethod, coordOperation);
				case 9812: return new HotineObliqueMercatorVariantA(epsgCoordOpMethod, coordOperation);
				case 9813: return new LabordeObliqueMercator(epsgCoordOpMethod, coordOperation);
				case 9815: return new ObliqueMercator(epsgCoordOpMethod, coordOperation);
				case 9818: return new AmericanPolyconic(epsgCoordOpMethod, coordOperation);
				case 9820: return new LambertAzimuthalEqualArea(epsgCoordOpMethod, coordOperation);
				case 9822: return new AlbersEqualArea(epsgCoordOpMethod, coordOperation);
				case 9826: return new LambertOneStandardParallelWestOrientated(epsgCoordOpMethod, coordOperation);
				case 9829: return new PolarStereographicVariantB(epsgCoordOpMethod, coordOperation);
				case 9830: return new PolarStereographicVariantC(epsgCoordOpMethod, coordOperation);
				case 9831: return new AzimuthalEquidistantGuam(epsgCoordOpMethod, coordOperation);
				case 9832: return new AzimuthalEquidistant(epsgCoordOpMethod, coordOperation);
				case 9833: return new CassiniSoldnerHyperbolic(epsgCoordOpMethod, coordOperation);
				default: return null;
			}
		}

		/// <summary>
		/// Builds a method that is not tied to any registry row. Text fields start empty rather
		/// than null, the revision date is today's local date with the time part zeroed, and the
		/// parameter list starts empty. The method code and name keep their type defaults until
		/// set.
		/// </summary>
		public CoordinateOperationMethod()
		{
			formula = string.Empty;
			example = string.Empty;
			remarks = string.Empty;
			information_source = "User";
			data_source = "Northwind Geo";
			revision_date = DateTime.Now.Date;
			change_id = "2012";

			ParameterList = new List<Parameter>();
		}

		/// <summary>
		/// Copies every scalar field of the registry row, so later edits to this object do not
		/// touch the source row.
		/// </summary>
		public CoordinateOperationMethod(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
		{
			coord_op_method_code = epsgCoordOpMethod.coord_op_method_code;
			coord_op_method_name = epsgCoordOpMethod.coord_op_method_name;
			reverse_op = epsgCoordOpMethod.reverse_op;
			formula = epsgCoordOpMethod.formula;
			example = epsgCoordOpMethod.example;
			remarks = epsgCoordOpMethod.remarks;
			information_source = epsgCoordOpMethod.information_source;
			data_source = epsgCoordOpMethod.data_source;
			revision_date = epsgCoordOpMethod.revision_date;
			change_id = epsgCoordOpMethod.change_id;
			deprecated = epsgCoordOpMethod.deprecated;

			CoordOp = coordOperation;
			// Takes the reference returned by coordOperation, so both objects work through the
			// same list and adding or removing parameters through either is seen by both. A null
			// coordOperation throws NullReferenceException here.
			ParameterList = coordOperation.ParameterList;
		}

		public int CoordOpMethodCode { get { return coord_op_method_code; } }
		public string CoordOpMethodName { get { return coord_op_method_name; } }
		public string InformationSource { get { return information_source; } }
		public string DataSource { get { return data_source; } }
		public bool ReverseOp { get { return reverse_op; } }

		/// <summary>
		/// Builds a new list on each read, so a caller can change the returned list without
		/// affecting later reads. The codes are written out here rather than taken from the switch
		/// in Create, so editing one does not change the other.
		/// </summary>
		public static List<int> ImplementedIdList
		{
			get
			{
				return new List<int>()
				{
					1024,
					1028,
					1031,
					1032,
					1033,
					1034,
					1035,
					1037,
					1038,
					1039,
					9601,
					9602,
					9603,
					9604,
					9605,
					9606,
					9607,
					9613,
					9615,
					9619,
					9636,
					9659,
					9660,
					9801,
					9802,
					9805,
					9806,
					9807,
					9808,
					9809,
					9810,
					9812,
					9813,
					9815,
					9820,
					9822,
					9826,
					9829,
					9830,
					9833
				};
			}
		}

		public CoordinateOperation CoordOp { get; set; }

		/// <summary>
		/// The base implementation returns null for any input, so callers get null from any
		/// subclass that does not override it.
		/// </summary>
		public virtual Coordinate Forward(Coordinate value)
		{
			return null;
		}

		/// <summary>
		/// Like Forward, the base returns null for every input unless a subclass overrides it.
		/// </summary>
		public virtual Coordinate Reverse(Coordinate value)
		{
			return null;
		}

		public IEllipsoid Ellipsoid { get; set; }
		public List<Parameter> ParameterList { get; set; }

		/// <summary>
		/// Produces one "name value" line per parameter, for display. A null parameter_value means
		/// the parameter is a file reference, so only the file name is printed, without the
		/// parameter name. Parameters whose unit type is not Length, Angle or Scale produce no
		/// line, so the result can be shorter than ParameterList. Returns an empty list when
		/// ParameterList is null.
		/// </summary>
		public virtual List<string> ParameterStringList
		{
			get
			{
				var pl =  new List<string>();

				if (ParameterList != null)
				{
					foreach (var p in ParameterList)
					{
						if (p.parameter_value == null)
						{
							pl.Add(string.Format("{0}", p.param_value_file_ref));
						}
						else if (p.UomType == UomTypes.Length)
						{
							// Reading uom_code.Value requires a unit code whenever a numeric value
							// is present. A null uom_code throws InvalidOperationException.
							var l = ElleVo.Common.Units.Length.FromEpsgUom(p.parameter_value.Value, p.uom_code.Value);
							pl.Add(string.Format("{0} {1}", p.parameter_name, l.ToString()));
						}
						else if (p.UomType == UomTypes.Angle)
						{
							var a = ElleVo.Common.Units.Angle.FromEpsgUom(p.parameter_value.Value, p.uom_code.Value);
							// For unit code 9104, the angle is printed as its total seconds
							// followed by a double quote. All other angle units are printed in
							// degrees, minutes and seconds with six decimals.
							if (p.uom_code == 9104)
							{
								pl.Add(string.Format("{0} {1}\"", p.parameter_name, a.TotalSeconds.ToString()));
							}
							else
							{
								pl.Add(string.Format("{0} {1}", p.parameter_name, a.ToString("d° mm' ss.ssssss\"")));
							}
						}
						else if (p.UomType == UomTypes.Scale)
						{
							var s = Scale.FromEpsgUom(p.parameter_value.Value, p.uom_code.Value);
							pl.Add(string.Format("{0} {1}", p.parameter_name, s.ToString()));
						}
					}
				}

				return pl;
			}
		}

		/// <summary>
		/// Like ParameterStringList, but yields values only, with no parameter names, and also
		/// includes the Integer unit type. Each value is printed in its own unit rather than
		/// converted to one, so callers can line the entries up with ParameterList only while every
		/// parameter falls into a handled branch.
		/// </summary>
		public virtual List<string> ParameterValueList
		{
			get
			{
				var pl = new List<string>();

				if (ParameterList != null)
				{
					foreach (var p in ParameterList)
					{
						if (p.parameter_value == null)
						{
							pl.Add(string.Format("{0}", p.param_value_file_ref));
						}
						else if (p.UomType == UomTypes.Length)
						{
							// These four codes are classed as Length but are converted through
							// Speed and printed with the speed unit's symbol. Any other length
							// code goes through Length.
							if (p.uom_code == 1026 || p.uom_code == 1027 || p.uom_code == 1034 || p.uom_code == 1042)
							{
								var l = Speed.FromEpsgUom(p.parameter_value.Value, p.uom_code.Value);
								pl.Add(string.Format("{0} {1}", l.Value, SpeedUnits.GetUnit(l.Units).Symbol));
							}
							else
							{
								var l = ElleVo.Common.Units.Length.FromEpsgUom(p.parameter_value.Value, p.uom_code.Value);
								pl.Add(string.Format("{0} {1}", l.Value, LengthUnits.GetUnit(l.Units).Symbol));
							}
						}
						else if (p.UomType == UomTypes.Angle)
						{
							var a = ElleVo.Common.Units.Angle.FromEpsgUom(p.parameter_value.Value, p.uom_code.Value);
							// Each listed code selects its own rendering: total seconds with a
							// quote, total minutes with an apostrophe, milliarcseconds, or the
							// per-year suffixes for 1043 and 1032. Every other angle unit falls
							// back to degrees, minutes and seconds.
							if (p.uom_code == 9104)
							{
								pl.Add(string.Format("{0}\"", a.TotalSeconds));
							}
							else if (p.uom_code == 9103)
							{
								pl.Add(string.Format("{0}'", a.TotalMinutes));
							}
							else if (p.uom_code == 1031)
							{
								pl.Add(string.Format("{0} mas", a.TotalMilliArcSecond));
							}
							else if (p.uom_code == 1043)
							{
								pl.Add(string.Format("{0} \"/yr", a.TotalSeconds));
							}
							else if (p.uom_code == 1032)
							{
								pl.Add(string.Format("{0} mas/yr", a.TotalMilliArcSecond));
							}
							else
							{
								pl.Add(string.Format("{0}", a.ToString("d° mm' ss.ssssss\"")));
							}
						}
						else if (p.UomType == UomTypes.Scale)
						{
							var s = Scale.FromEpsgUom(p.parameter_value.Value, p.uom_code.Value);
							pl.Add(string.Format("{0}", s.ToString()));
						}
						else if (p.UomType == UomTypes.Integer)
						{
							// Prints the raw double as stored, without any unit conversion.
							pl.Add(string.Format("{0}", p.parameter_value));
						}
					}
				}

				return pl;
			}
		}

		/// <summary>
		/// The base returns an empty list for any code, so a subclass that does not override it
		/// contributes no parameter rows.
		/// </summary>
		public virtual IEnumerable<epsg_coordoperationparamvalue> GetEpsgParamValues(int coordOpCode)
		{
			return new List<epsg_coordoperationparamvalue>();
		}

		/// <summary>
		/// The base does nothing for any code.
		/// </summary>
		public virtual void UpdateParametersFromProperties(int coordOpCode)
		{
		}

		/// <summary>
		/// Returns a new, separate row object holding only the method's scalar fields. The
		/// parameter list and CoordOp are not carried over.
		/// </summary>
		public epsg_coordoperationmethod GetEpsgCoordOperationMethod()
		{
			return new epsg_coordoperationmethod()
			{
				coord_op_method_code = coord_op_method_code,
				coord_op_method_name = coord_op_method_name,
				reverse_op = reverse_op,
				formula = formula,
				example = example,
				remarks = remarks,
				information_source = information_source,
				data_source = data_source,
				revision_date = revision_date,
				change_id = change_id,
				deprecated = deprecated
			};
		}

		/// <summary>
		/// Overwrites the given row object in place instead of replacing it, copying the same
		/// fields that GetEpsgCoordOperationMethod sets.
		/// </summary>
		public void UpdateEpsgCoordOperationMethod(epsg_coordoperationmethod epsgCoordOpMethod)
		{
			epsgCoordOpMethod.coord_op_method_code = coord_op_method_code;
			epsgCoordOpMethod.coord_op_method_name = coord_op_method_name;
			epsgCoordOpMethod.reverse_op = reverse_op;
			epsgCoordOpMethod.formula = formula;
			epsgCoordOpMethod.example = example;
			epsgCoordOpMethod.remarks = remarks;
			epsgCoordOpMethod.information_source = information_source;
			epsgCoordOpMethod.data_source = data_source;
			epsgCoordOpMethod.revision_date = revision_date;
			epsgCoordOpMethod.change_id = change_id;
			epsgCoordOpMethod.deprecated = deprecated;
		}

		// Initialisation must be done after parameters are set
		// a derived class should implement this method
		public virtual bool Init() { return true; }

		/// <summary>
		/// The base accepts every instance.
		/// </summary>
		public virtual bool IsValid() { return true; }
	}
	/// <summary>
	/// Flattens one parameter value together with its parameter definition and its usage into a
	/// single object. The Get/Update methods split it back into those three row shapes.
	/// </summary>
	public class Parameter
	{
		/// <summary>
		/// Builds a numeric parameter with no file reference. Its metadata is filled with fixed
		/// defaults and today's date. UomType is not set here, so it keeps the enum's default value
		/// until assigned.
		/// </summary>
		public Parameter(int parameter_code, int coord_op_method_code, int coord_op_code, double parameter_value, int uom_code, string parameter_name, short sort_order, string param_sign_reversal)
		{
			this.coord_op_code = coord_op_code;
			this.coord_op_method_code = coord_op_method_code;
			this.parameter_code = parameter_code;
			this.parameter_value = parameter_value;
			this.uom_code = uom_code;
			this.parameter_name = parameter_name;
			this.sort_order = sort_order;
			this.param_sign_reversal = param_sign_reversal;

			param_value_file_ref = null;
			description = string.Empty;
			information_source = "User";
			data_source = "User";
			revision_date = DateTime.Now.Date;
			change_id = string.Empty;
			deprecated = false;
		}

		/// <summary>
		/// Reads through epsg_coordoperationparamusage and its epsg_coordoperationparam, so both
		/// must be non-null or this throws NullReferenceException. UomType is set only when a unit
		/// row is attached; otherwise it keeps the enum default.
		/// </summary>
		public Parameter(epsg_coordoperationparamvalue paramValue)
		{
			coord_op_code = paramValue.coord_op_code;
			coord_op_method_code = paramValue.coord_op_method_code;
			parameter_code = paramValue.parameter_code;
			parameter_value = paramValue.parameter_value;
			param_value_file_ref = paramValue.param_value_file_ref;
			uom_code = paramValue.uom_code;
			parameter_name = paramValue.epsg_coordoperationparamusage.epsg_coordoperationparam.parameter_name;
			description = paramValue.epsg_coordoperationparamusage.epsg_coordoperationparam.description;
			information_source = paramValue.epsg_coordoperationparamusage.epsg_coordoperationparam.information_source;
			data_source = paramValue.epsg_coordoperationparamusage.epsg_coordoperationparam.data_source;
			revision_date = paramValue.epsg_coordoperationparamusage.epsg_coordoperationparam.revision_date;
			change_id = paramValue.epsg_coordoperationparamusage.epsg_coordoperationparam.change_id;
			deprecated = paramValue.epsg_coordoperationparamusage.epsg_coordoperationparam.deprecated;
			sort_order = paramValue.epsg_coordoperationparamusage.sort_order;
			param_sign_reversal = paramValue.epsg_coordoperationparamusage.param_sign_reversal;

			if (paramValue.epsg_unitofmeasure != null)
			{
				UomType = paramValue.epsg_unitofmeasure.UomType;
			}
		}

		public int coord_op_code { get; set; }
		public int coord_op_method_code { get; set; }
		public int parameter_code { get; set; }
		public double? parameter_value { get; set; }
		public string param_value_file_ref { get; set; }
		public int? uom_code { get; set; }
		public string parameter_name { get; set; }
		public string description { get; set; }
		public string information_source { get; set; }
		public string data_source { get; set; }
		public DateTime revision_date { get; set; }
		public string change_id { get; set; }
		public bool deprecated { get; set; }
		public short sort_order { get; set; }
		public string param_sign_reversal { get; set; }
		public bool? ParamSignReversal
		{
			get
			{
				// The match is exact and case-sensitive. For example, "Yes" gives true and "No"
				// gives false, while null, "" or "yes" all give null.
				if (param_sign_reversal == "Yes" || param_sign_reversal == "No") return param_sign_reversal == "Yes";
				else return null;
			}
		}

		public UomTypes UomType { get; set; }

		/// <summary>
		/// Produces a new value row from the six fields that belong to the parameter value record.
		/// </summary>
		public epsg_coordoperationparamvalue GetEpsgCoordOperationParamValue()
		{
			return new epsg_coordoperationparamvalue()
			{
				coord_op_code = coord_op_code,
				coord_op_method_code = coord_op_method_code,
				parameter_code = parameter_code,
				parameter_value = parameter_value,
				param_value_file_ref = param_value_file_ref,
				uom_code = uom_code
			};
		}

		public void UpdateEpsgCoordOperationParamValue(epsg_coordoperationparamvalue epsgCoordOperationParamValue)
		{
			epsgCoordOperationParamValue.coord_op_code = coord_op_code;
			epsgCoordOperationParamValue.coord_op_method_code = coord_op_method_code;
			epsgCoordOperationParamValue.parameter_code = parameter_code;
			epsgCoordOperationParamValue.parameter_value = parameter_value;
			epsgCoordOperationParamValue.param_value_file_ref = param_value_file_ref;
			epsgCoordOperationParamValue.uom_code = uom_code;
		}

		/// <summary>
		/// Produces a new definition row; value, unit, method and sort fields are not part of it.
		/// </summary>
		public epsg_coordoperationparam GetEpsgCoordOperationParam()
		{
			return new epsg_coordoperationparam()
			{
				parameter_code = parameter_code,
				parameter_name = parameter_name,
				description = description,
				information_source = information_source,
				data_source = data_source,
				revision_date = revision_date,
				change_id = change_id,
				deprecated = deprecated
			};
		}

		public void UpdateEpsgCoordOperationParam(epsg_coordoperationparam epsgCoordOperationParam)
		{
			epsgCoordOperationParam.parameter_code = parameter_code;
			epsgCoordOperationParam.parameter_name = parameter_name;
			epsgCoordOperationParam.description = description;
			epsgCoordOperationParam.information_source = information_source;
			epsgCoordOperationParam.data_source = data_source;
			epsgCoordOperationParam.revision_date = revision_date;
			epsgCoordOperationParam.change_id = change_id;
			epsgCoordOperationParam.deprecated = deprecated;
		}

		/// <summary>
		/// Produces a new usage row linking the method code and the parameter code with sort order
		/// and sign-reversal text.
		/// </summary>
		public epsg_coordoperationparamusage GetEpsgCoordOperationParamUsage()
		{
			return new epsg_coordoperationparamusage()
			{
				coord_op_method_code = coord_op_method_code,
				parameter_code = parameter_code,
				sort_order = sort_order,
				param_sign_reversal = param_sign_reversal
			};
		}

		public void UpdateEpsgCoordOperationParamUsage(epsg_coordoperationparamusage epsgCoordOperationParamUsage)
		{
			epsgCoordOperationParamUsage.coord_op_method_code = coord_op_method_code;
			epsgCoordOperationParamUsage.parameter_code = parameter_code;
			epsgCoordOperationParamUsage.sort_order = sort_order;
			epsgCoordOperationParamUsage.param_sign_reversal = param_sign_reversal;
		}

		/// <summary>
		/// For example, a parameter named "X" with code 5, value 2.5 and type Length prints as "X:5
		/// 2.5 Length". A null value prints as an empty slot.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}:{1} {2} {3}", parameter_name, parameter_code, parameter_value, UomType);
		}
	}
}
