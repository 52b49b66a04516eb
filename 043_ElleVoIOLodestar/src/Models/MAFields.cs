/*
 * Values 0 to 5 number the fields; A, B and C follow the three fields shared with SysFields.
 */
using System;

namespace ElleVo.IO.Lodestar.Models
{
    enum MAFields
	{
		SYS = 0,
		Tag = 1,
		Index = 2,
		A = 3,
		B = 4,
		C = 5
	}
}
