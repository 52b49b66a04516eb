-- EPSG-v9_9.sql: the EPSG database in its plainest working form, for SQLite.
-- Tables and columns as 022's store model (src/Model/EPSGModel.ssdl) has them; rows: only those that
-- the default geodesy (025's GeodesyModel.Default()) and a new project read. Values: EPSG dataset v9.9.
-- Make the database file from it (in 022_ElleVoEPSGModel/Data): sqlite3 EPSG-v9_9.sdf < EPSG-v9_9.sql

CREATE TABLE epsg_alias (
  alias_code int NOT NULL,
  object_table_name nvarchar(80),
  object_code int NOT NULL,
  naming_system_code int NOT NULL,
  alias nvarchar(254),
  remarks ntext,
  PRIMARY KEY (alias_code)
);

CREATE TABLE epsg_area (
  area_code int NOT NULL,
  area_name nvarchar(80),
  area_of_use ntext,
  area_south_bound_lat float,
  area_north_bound_lat float,
  area_west_bound_lon float,
  area_east_bound_lon float,
  area_polygon_file_ref nvarchar(254),
  iso_a2_code nvarchar(2),
  iso_a3_code nvarchar(3),
  iso_n_code int,
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (area_code)
);

CREATE TABLE epsg_change (
  change_id float NOT NULL,
  report_date datetime NOT NULL,
  date_closed datetime,
  reporter nvarchar(254),
  request ntext,
  tables_affected nvarchar(254),
  codes_affected ntext,
  change_comment ntext,
  action nvarchar(4000),
  PRIMARY KEY (change_id)
);

CREATE TABLE epsg_coordinateaxis (
  coord_sys_code int NOT NULL,
  coord_axis_name_code int NOT NULL,
  coord_axis_orientation nvarchar(24),
  coord_axis_abbreviation nvarchar(24),
  uom_code int NOT NULL,
  coord_axis_order smallint NOT NULL,
  PRIMARY KEY (coord_sys_code, coord_axis_name_code)
);

CREATE TABLE epsg_coordinateaxisname (
  coord_axis_name_code int NOT NULL,
  coord_axis_name nvarchar(80),
  description ntext,
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (coord_axis_name_code)
);

CREATE TABLE epsg_coordinatereferencesystem (
  coord_ref_sys_code int NOT NULL,
  coord_ref_sys_name nvarchar(80),
  area_of_use_code int NOT NULL,
  coord_ref_sys_kind nvarchar(24),
  coord_sys_code int,
  datum_code int,
  source_geogcrs_code int,
  projection_conv_code int,
  cmpd_horizcrs_code int,
  cmpd_vertcrs_code int,
  crs_scope nvarchar(254),
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  show_crs bit NOT NULL,
  deprecated bit NOT NULL,
  PRIMARY KEY (coord_ref_sys_code)
);

CREATE TABLE epsg_coordinatesystem (
  coord_sys_code int NOT NULL,
  coord_sys_name nvarchar(80),
  coord_sys_type nvarchar(24),
  dimension smallint NOT NULL,
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (coord_sys_code)
);

CREATE TABLE epsg_coordoperation (
  coord_op_code int NOT NULL,
  coord_op_name nvarchar(80),
  coord_op_type nvarchar(24),
  source_crs_code int,
  target_crs_code int,
  coord_tfm_version nvarchar(24),
  coord_op_variant smallint,
  area_of_use_code int NOT NULL,
  coord_op_scope nvarchar(254),
  coord_op_accuracy float,
  coord_op_method_code int,
  uom_code_source_coord_diff int,
  uom_code_target_coord_diff int,
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  show_operation bit NOT NULL,
  deprecated bit NOT NULL,
  PRIMARY KEY (coord_op_code)
);

CREATE TABLE epsg_coordoperationmethod (
  coord_op_method_code int NOT NULL,
  coord_op_method_name nvarchar(80),
  reverse_op bit NOT NULL,
  formula ntext,
  example ntext,
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (coord_op_method_code)
);

CREATE TABLE epsg_coordoperationparam (
  parameter_code int NOT NULL,
  parameter_name nvarchar(80),
  description ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (parameter_code)
);

CREATE TABLE epsg_coordoperationparamusage (
  coord_op_method_code int NOT NULL,
  parameter_code int NOT NULL,
  sort_order smallint NOT NULL,
  param_sign_reversal nvarchar(3),
  PRIMARY KEY (coord_op_method_code, parameter_code)
);

CREATE TABLE epsg_coordoperationparamvalue (
  coord_op_code int NOT NULL,
  coord_op_method_code int NOT NULL,
  parameter_code int NOT NULL,
  parameter_value float,
  param_value_file_ref nvarchar(254),
  uom_code int,
  PRIMARY KEY (coord_op_code, coord_op_method_code, parameter_code)
);

CREATE TABLE epsg_coordoperationpath (
  concat_operation_code int NOT NULL,
  single_operation_code int NOT NULL,
  op_path_step smallint NOT NULL,
  PRIMARY KEY (concat_operation_code, single_operation_code)
);

CREATE TABLE epsg_datum (
  datum_code int NOT NULL,
  datum_name nvarchar(80),
  datum_type nvarchar(24),
  origin_description ntext,
  realization_epoch nvarchar(4),
  ellipsoid_code int,
  prime_meridian_code int,
  area_of_use_code int NOT NULL,
  datum_scope nvarchar(254),
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (datum_code)
);

CREATE TABLE epsg_deprecation (
  deprecation_id int NOT NULL,
  deprecation_date datetime,
  change_id float NOT NULL,
  object_table_name nvarchar(80),
  object_code int,
  replaced_by int,
  deprecation_reason nvarchar(254),
  PRIMARY KEY (deprecation_id)
);

CREATE TABLE epsg_ellipsoid (
  ellipsoid_code int NOT NULL,
  ellipsoid_name nvarchar(80),
  semi_major_axis float NOT NULL,
  uom_code int NOT NULL,
  inv_flattening float,
  semi_minor_axis float,
  ellipsoid_shape smallint NOT NULL,
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (ellipsoid_code)
);

CREATE TABLE epsg_namingsystem (
  naming_system_code int NOT NULL,
  naming_system_name nvarchar(80),
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (naming_system_code)
);

CREATE TABLE epsg_primemeridian (
  prime_meridian_code int NOT NULL,
  prime_meridian_name nvarchar(80),
  greenwich_longitude float NOT NULL,
  uom_code int NOT NULL,
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (prime_meridian_code)
);

CREATE TABLE epsg_supersession (
  supersession_id int NOT NULL,
  object_table_name nvarchar(80),
  object_code int NOT NULL,
  superseded_by int,
  supersession_type nvarchar(50),
  supersession_year smallint,
  remarks ntext,
  PRIMARY KEY (supersession_id)
);

CREATE TABLE epsg_unitofmeasure (
  uom_code int NOT NULL,
  unit_of_meas_name nvarchar(80),
  unit_of_meas_type nvarchar(24),
  target_uom_code int NOT NULL,
  factor_b float,
  factor_c float,
  remarks ntext,
  information_source nvarchar(254),
  data_source nvarchar(40),
  revision_date datetime NOT NULL,
  change_id nvarchar(255),
  deprecated bit NOT NULL,
  PRIMARY KEY (uom_code)
);

CREATE TABLE epsg_versionhistory (
  version_history_code int NOT NULL,
  version_date datetime,
  version_number nvarchar(10),
  version_remarks ntext,
  superceded_by nvarchar(10),
  supercedes nvarchar(10),
  PRIMARY KEY (version_history_code)
);
-- ---------------------------------------------------------------------------------------------
-- Rows. Codes, names, kinds, links, numbers, units and area bounds are the EPSG dataset's; they
-- were checked against the EPSG data that PROJ 9.1.1 ships (Debian proj-data, EPSG v10.076), with
-- v9.9's spelling where the two differ (datum 6326 is "World Geodetic System 1984" in v9.9).
-- revision_date is required but only shown: where the registry's date could not be checked here
-- it is the best known one. Text that nothing reads (remarks, formulas, change ids) is left NULL.
-- Dates are 'yyyy-MM-dd HH:mm:ss', bits 0/1.
-- ---------------------------------------------------------------------------------------------

-- Version: EPSGContextFactory reads the highest version_history_code (EpsgVersionNumber/Date).
INSERT INTO epsg_versionhistory (version_history_code, version_date, version_number, version_remarks, superceded_by, supercedes)
VALUES (1, NULL, '9.9', 'NavView''s shipped subset of EPSG dataset v9.9: only the rows of the default geodesy (WGS 84, WGS 84 / UTM zone 16N, MSL height, MSL depth).', NULL, NULL);

-- Units: axes, ellipsoid, prime meridian and parameter values name them; 9101 is the target unit of 9102 and 9122.
INSERT INTO epsg_unitofmeasure (uom_code, unit_of_meas_name, unit_of_meas_type, target_uom_code, factor_b, factor_c, remarks, information_source, data_source, revision_date, change_id, deprecated) VALUES
(9001, 'metre', 'length', 9001, 1, 1, NULL, 'ISO 1000.', 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9101, 'radian', 'angle', 9101, 1, 1, NULL, 'ISO 1000.', 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9102, 'degree', 'angle', 9101, 3.14159265358979, 180, NULL, NULL, 'IOGP', '2002-11-22 00:00:00', NULL, 0),
(9122, 'degree (supplier to define representation)', 'angle', 9101, 3.14159265358979, 180, NULL, NULL, 'IOGP', '2002-11-22 00:00:00', NULL, 0),
(9201, 'unity', 'scale', 9201, 1, 1, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0);

-- Areas of use: of the CRSs (1262, 2030, 2830), datums (1262) and conversions (1903, 1262).
INSERT INTO epsg_area (area_code, area_name, area_of_use, area_south_bound_lat, area_north_bound_lat, area_west_bound_lon, area_east_bound_lon, area_polygon_file_ref, iso_a2_code, iso_a3_code, iso_n_code, remarks, information_source, data_source, revision_date, change_id, deprecated) VALUES
(1262, 'World', 'World.', -90, 90, -180, 180, NULL, NULL, NULL, NULL, NULL, NULL, 'IOGP', '2015-11-11 00:00:00', NULL, 0),
(1903, 'World - N hemisphere - 90°W to 84°W', 'Between 90°W and 84°W, northern hemisphere between equator and 84°N, onshore and offshore.', 0, 84, -90, -84, NULL, NULL, NULL, NULL, NULL, NULL, 'IOGP', '2015-11-11 00:00:00', NULL, 0),
(2030, 'World - N hemisphere - 90°W to 84°W - by country', 'Between 90°W and 84°W, northern hemisphere between equator and 84°N, onshore and offshore. Belize. Canada - Manitoba; Nunavut; Ontario. Costa Rica. Cuba. Ecuador - Galapagos. El Salvador. Guatemala. Honduras. Mexico. Nicaragua. United States (USA).', 0, 84, -90, -84, NULL, NULL, NULL, NULL, NULL, NULL, 'IOGP', '2015-11-11 00:00:00', NULL, 0),
(2830, 'World (by country)', 'World: Afghanistan, Albania, Algeria, American Samoa, Andorra, Angola, Anguilla, Antarctica, Antigua and Barbuda, Argentina, Armenia, Aruba, Australia, Austria, Azerbaijan, Bahamas, Bahrain, Bangladesh, Barbados, Belgium, Belgium, Belize, Benin, Bermuda, Bhutan, Bolivia, Bonaire, Saint Eustasius and Saba, Bosnia and Herzegovina, Botswana, Bouvet Island, Brazil, British Indian Ocean Territory, British Virgin Islands, Brunei Darussalam, Bulgaria, Burkina Faso, Burundi, Cambodia, Cameroon, Canada, Cape Verde, Cayman Islands, Central African Republic, Chad, Chile, China, Christmas Island, Cocos (Keeling) Islands, Comoros, Congo, Cook Islands, Costa Rica, Côte d''Ivoire (Ivory Coast), Croatia, Cuba, Curacao, Cyprus, Czechia, Denmark, Djibouti, Dominica, Dominican Republic, East Timor, Ecuador, Egypt, El Salvador, Equatorial Guinea, Eritrea, Estonia, Eswatini (Swaziland), Ethiopia, Falkland Islands (Malvinas), Faroe Islands, Fiji, Finland, France, French Guiana, French Polynesia, French Southern Territories, Gabon, Gambia, Georgia, Germany, Ghana, Gibraltar, Greece, Greenland, Grenada, Guadeloupe, Guam, Guatemala, Guinea, Guinea-Bissau, Guyana, Haiti, Heard Island and McDonald Islands, Holy See (Vatican City State), Honduras, China - Hong Kong, Hungary, Iceland, India, Indonesia, Islamic Republic of Iran, Iraq, Ireland, Israel, Italy, Jamaica, Japan, Jordan, Kazakhstan, Kenya, Kiribati, Democratic People''s Republic of Korea (North Korea), Republic of Korea (South Korea), Kosovo, Kuwait, Kyrgyzstan, Lao People''s Democratic Republic (Laos), Latvia, Lebanon, Lesotho, Liberia, Libyan Arab Jamahiriya, Liechtenstein, Lithuania, Luxembourg, China - Macao, Madagascar, Malawi, Malaysia, Maldives, Mali, Malta, Marshall Islands, Martinique, Mauritania, Mauritius, Mayotte, Mexico, Federated States of Micronesia, Monaco, Mongolia, Montenegro, Montserrat, Morocco, Mozambique, Myanmar (Burma), Namibia, Nauru, Nepal, Netherlands, New Caledonia, New Zealand, Nicaragua, Niger, Nigeria, Niue, Norfolk Island, North Macedonia, Northern Mariana Islands, Norway, Oman, Pakistan, Palau, Panama, Papua New Guinea (PNG), Paraguay, Peru, Philippines, Pitcairn, Poland, Portugal, Puerto Rico, Qatar, Reunion, Romania, Russian Federation, Rwanda, St Barthelemy, St Kitts and Nevis, St Helena, Ascension and Tristan da Cunha, St Lucia, St Martin, St Pierre and Miquelon, Saint Vincent and the Grenadines, Samoa, San Marino, Sao Tome and Principe, Saudi Arabia, Senegal, Serbia, Seychelles, Sierra Leone, Singapore, Slovakia (Slovak Republic), Slovenia, St Maarten, Solomon Islands, Somalia, South Africa, South Georgia and the South Sandwich Islands, South Sudan, Spain, Sri Lanka, Sudan, Suriname, Svalbard and Jan Mayen, Sweden, Switzerland, Syrian Arab Republic, Taiwan, Tajikistan, United Republic of Tanzania, Thailand, The Democratic Republic of the Congo (Zaire), Togo, Tokelau, Tonga, Trinidad and Tobago, Tunisia, Turkey, Turkmenistan, Turks and Caicos Islands, Tuvalu, Uganda, Ukraine, United Arab Emirates (UAE), United Kingdom (UK), United States (USA), United States Minor Outlying Islands, Uruguay, Uzbekistan, Vanuatu, Venezuela, Vietnam, US Virgin Islands, Wallis and Futuna, Western Sahara, Yemen, Zambia, Zimbabwe.', -90, 90, -180, 180, NULL, NULL, NULL, NULL, NULL, NULL, 'IOGP', '2015-11-11 00:00:00', NULL, 0);

-- Ellipsoid and prime meridian of datum 6326 (DatumFactory -> Ellipsoid.Create, PrimeMeridian.Create).
INSERT INTO epsg_ellipsoid (ellipsoid_code, ellipsoid_name, semi_major_axis, uom_code, inv_flattening, semi_minor_axis, ellipsoid_shape, remarks, information_source, data_source, revision_date, change_id, deprecated) VALUES
(7030, 'WGS 84', 6378137, 9001, 298.257223563, NULL, 1, NULL, NULL, 'IOGP', '2006-01-26 00:00:00', NULL, 0);

INSERT INTO epsg_primemeridian (prime_meridian_code, prime_meridian_name, greenwich_longitude, uom_code, remarks, information_source, data_source, revision_date, change_id, deprecated) VALUES
(8901, 'Greenwich', 0, 9102, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0);

-- Datums (DatumFactory.Create: geodetic needs ellipsoid and prime meridian, vertical none).
INSERT INTO epsg_datum (datum_code, datum_name, datum_type, origin_description, realization_epoch, ellipsoid_code, prime_meridian_code, area_of_use_code, datum_scope, remarks, information_source, data_source, revision_date, change_id, deprecated) VALUES
(6326, 'World Geodetic System 1984', 'geodetic', NULL, NULL, 7030, 8901, 1262, 'Satellite navigation.', NULL, NULL, 'IOGP', '2016-12-15 00:00:00', NULL, 0),
(5100, 'Mean Sea Level', 'vertical', NULL, NULL, NULL, NULL, 1262, 'Hydrography, drilling.', NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0);

-- Coordinate systems and their axes (CoordinateSystem.Create reads the axes, their names and units).
INSERT INTO epsg_coordinatesystem (coord_sys_code, coord_sys_name, coord_sys_type, dimension, remarks, information_source, data_source, revision_date, change_id, deprecated) VALUES
(6422, 'Ellipsoidal 2D CS. Axes: latitude, longitude. Orientations: north, east. UoM: degree', 'ellipsoidal', 2, NULL, NULL, 'IOGP', '2003-09-01 00:00:00', NULL, 0),
(6423, 'Ellipsoidal 3D CS. Axes: latitude, longitude, ellipsoidal height. Orientations: north, east, up. UoM: degree, degree, metre.', 'ellipsoidal', 3, NULL, NULL, 'IOGP', '2003-09-01 00:00:00', NULL, 0),
(6500, 'Earth centred, earth fixed, righthanded 3D coordinate system, consisting of 3 orthogonal axes with X and Y axes in the equatorial plane, positive Z-axis parallel to mean earth rotation axis and pointing towards North Pole. UoM: m.', 'Cartesian', 3, NULL, NULL, 'IOGP', '2003-09-01 00:00:00', NULL, 0),
(4400, 'Cartesian 2D CS. Axes: easting, northing (E,N). Orientations: east, north. UoM: m.', 'Cartesian', 2, NULL, NULL, 'IOGP', '2003-09-01 00:00:00', NULL, 0),
(6499, 'Vertical CS. Axis: height (H). Orientation: up. UoM: m.', 'vertical', 1, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(6498, 'Vertical CS. Axis: depth (D). Orientation: down. UoM: m.', 'vertical', 1, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0);

INSERT INTO epsg_coordinateaxisname (coord_axis_name_code, coord_axis_name, description, remarks, information_source, data_source, revision_date, change_id, deprecated) VALUES
(9901, 'Geodetic latitude', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9902, 'Geodetic longitude', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9903, 'Ellipsoidal height', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9904, 'Gravity-related height', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9905, 'Depth', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9906, 'Easting', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9907, 'Northing', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9910, 'Geocentric X', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9911, 'Geocentric Y', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(9912, 'Geocentric Z', NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0);

INSERT INTO epsg_coordinateaxis (coord_sys_code, coord_axis_name_code, coord_axis_orientation, coord_axis_abbreviation, uom_code, coord_axis_order) VALUES
(6422, 9901, 'north', 'Lat', 9122, 1),
(6422, 9902, 'east', 'Lon', 9122, 2),
(6423, 9901, 'north', 'Lat', 9122, 1),
(6423, 9902, 'east', 'Lon', 9122, 2),
(6423, 9903, 'up', 'h', 9001, 3),
(6500, 9910, 'Geocentre > equator/0°E', 'X', 9001, 1),
(6500, 9911, 'Geocentre > equator/90°E', 'Y', 9001, 2),
(6500, 9912, 'Geocentre > north pole', 'Z', 9001, 3),
(4400, 9906, 'east', 'E', 9001, 1),
(4400, 9907, 'north', 'N', 9001, 2),
(6499, 9904, 'up', 'H', 9001, 1),
(6498, 9905, 'down', 'D', 9001, 1);

-- Conversions: 16016 projects 32616; 15593 and 15592 join WGS 84 2D to 3D and 3D to geocentric
-- (the source_geogcrs_code/projection_conv_code links of 4326 and 4979; CrsExtensions reads them by code).
INSERT INTO epsg_coordoperationmethod (coord_op_method_code, coord_op_method_name, reverse_op, formula, example, remarks, information_source, data_source, revision_date, change_id, deprecated) VALUES
(9807, 'Transverse Mercator', 1, NULL, NULL, NULL, NULL, 'IOGP', '2019-12-05 00:00:00', NULL, 0),
(9659, 'Geographic3D to 2D conversion', 1, NULL, NULL, NULL, NULL, 'IOGP', '2007-08-27 00:00:00', NULL, 0),
(9602, 'Geographic/geocentric conversions', 1, NULL, NULL, NULL, NULL, 'IOGP', '2014-12-11 00:00:00', NULL, 0);

INSERT INTO epsg_coordoperationparam (parameter_code, parameter_name, description, information_source, data_source, revision_date, change_id, deprecated) VALUES
(8801, 'Latitude of natural origin', NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(8802, 'Longitude of natural origin', NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(8805, 'Scale factor at natural origin', NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(8806, 'False easting', NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0),
(8807, 'False northing', NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 0);

INSERT INTO epsg_coordoperationparamusage (coord_op_method_code, parameter_code, sort_order, param_sign_reversal) VALUES
(9807, 8801, 1, 'No'),
(9807, 8802, 2, 'No'),
(9807, 8805, 3, 'No'),
(9807, 8806, 4, 'No'),
(9807, 8807, 5, 'No');

INSERT INTO epsg_coordoperation (coord_op_code, coord_op_name, coord_op_type, source_crs_code, target_crs_code, coord_tfm_version, coord_op_variant, area_of_use_code, coord_op_scope, coord_op_accuracy, coord_op_method_code, uom_code_source_coord_diff, uom_code_target_coord_diff, remarks, information_source, data_source, revision_date, change_id, show_operation, deprecated) VALUES
(16016, 'UTM zone 16N', 'conversion', NULL, NULL, NULL, NULL, 1903, 'Engineering survey, topographic mapping.', NULL, 9807, NULL, NULL, NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 1, 0),
(15593, 'geographic3D to geographic2D', 'conversion', NULL, NULL, NULL, NULL, 1262, 'Geographic 3D to geographic 2D conversions.', NULL, 9659, NULL, NULL, NULL, NULL, 'IOGP', '2007-08-27 00:00:00', NULL, 1, 0),
(15592, 'geocentric to geographic3D', 'conversion', NULL, NULL, NULL, NULL, 1262, 'Geocentric to geographic 3D conversions and vice versa.', NULL, 9602, NULL, NULL, NULL, NULL, 'IOGP', '2007-08-27 00:00:00', NULL, 1, 0);

INSERT INTO epsg_coordoperationparamvalue (coord_op_code, coord_op_method_code, parameter_code, parameter_value, param_value_file_ref, uom_code) VALUES
(16016, 9807, 8801, 0, NULL, 9102),
(16016, 9807, 8802, -87, NULL, 9102),
(16016, 9807, 8805, 0.9996, NULL, 9201),
(16016, 9807, 8806, 500000, NULL, 9001),
(16016, 9807, 8807, 0, NULL, 9001);

-- Reference systems: WGS 84 geocentric, 3D and 2D (4326 is derived from 4979, which is derived from
-- 4978), the working system WGS 84 / UTM zone 16N, and the default vertical systems.
INSERT INTO epsg_coordinatereferencesystem (coord_ref_sys_code, coord_ref_sys_name, area_of_use_code, coord_ref_sys_kind, coord_sys_code, datum_code, source_geogcrs_code, projection_conv_code, cmpd_horizcrs_code, cmpd_vertcrs_code, crs_scope, remarks, information_source, data_source, revision_date, change_id, show_crs, deprecated) VALUES
(4978, 'WGS 84', 1262, 'geocentric', 6500, 6326, NULL, NULL, NULL, NULL, 'Geodesy. Navigation and positioning using GPS satellite system.', NULL, NULL, 'IOGP', '2007-08-27 00:00:00', NULL, 1, 0),
(4979, 'WGS 84', 2830, 'geographic 3D', 6423, 6326, 4978, 15592, NULL, NULL, 'Geodesy. Navigation and positioning using GPS satellite system.', NULL, NULL, 'IOGP', '2007-08-27 00:00:00', NULL, 1, 0),
(4326, 'WGS 84', 1262, 'geographic 2D', 6422, 6326, 4979, 15593, NULL, NULL, 'Horizontal component of 3D system.', NULL, NULL, 'IOGP', '2007-08-27 00:00:00', NULL, 1, 0),
(32616, 'WGS 84 / UTM zone 16N', 2030, 'projected', 4400, NULL, 4326, 16016, NULL, NULL, 'Engineering survey, topographic mapping.', NULL, NULL, 'IOGP', '2011-05-09 00:00:00', NULL, 1, 0),
(5714, 'MSL height', 1262, 'vertical', 6499, 5100, NULL, NULL, NULL, NULL, 'Hydrography, drilling.', NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 1, 0),
(5715, 'MSL depth', 1262, 'vertical', 6498, 5100, NULL, NULL, NULL, NULL, 'Hydrography, drilling.', NULL, NULL, 'IOGP', '1995-06-02 00:00:00', NULL, 1, 0);
