/*
 * Combinable load-state bit flags for a drawing, plus an enum naming the loading step in progress.
 */
using System;

namespace ElleVo.AutoCAD
{
	[Flags]
	public enum AutoCadDwgStates
	{
		None = 0,
		Created = 1,
		SymbolTableLoaded = 2,
		EntityIdsLoaded = 4,
		EntitiesLoaded = 8,
		Error = 0x8000,
	}

	public enum AutoCadDwgActions
	{
		Idle,
		LoadingSymbolTable,
		LoadingEntityIds,
		LoadingEntities,
	}
}
