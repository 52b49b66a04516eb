/*
 * Values 0 to 5 number the fields, and the first three match SysFields.
 */
using System;

namespace ElleVo.IO.Lodestar.Models
{
    enum LAFields
	{
		SYS = 0,
		Tag = 1,
		Index = 2,
		X = 3,
		Y = 4,
		Z = 5
	}

}
