/*
 * Fields 0 to 2 that begin every other field enum.
 */
using System;

namespace ElleVo.IO.Lodestar.Models
{
	enum SysFields
	{
		SYS = 0,
		Tag = 1,
		Index = 2
	}
}
