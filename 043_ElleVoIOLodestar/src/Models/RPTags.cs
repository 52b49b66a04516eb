/*
 * RPFields numbers eleven fields; RPHVFields keeps the three leading ones, then RemoteHeaveType at
 * 3 and FilterEnabled at 4.
 */
using System;

namespace ElleVo.IO.Lodestar.Models
{
	enum RPFields
	{
		SYS = 0,
		Tag = 1,
		Index = 2,
		X = 3,
		Y = 4,
		Z = 5,
		A = 6,
		B = 7,
		C = 8,
		RemoteHeaveType = 9,
		FilterEnabled = 10
	}
	enum RPHVFields
	{
		SYS = 0,
		Tag = 1,
		Index = 2,
		RemoteHeaveType = 3,
		FilterEnabled = 4
	}
}
