/*
 * Reads the dongle's version register and returns the matching register map interpreter. An
 * unknown version throws, which DoQuery reports as "License Error".
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
	internal static class RegisterMapVersionFactory
	{
		public static IRegisterMapVersion CreateForVersion(DongleApi dongleApi)
		{
			var mapVersion = (RegisterMapVersion)dongleApi.ReadRegister(KeyLokRegisterMap.Version);
			switch (mapVersion)
			{
				case RegisterMapVersion.Version0:
				{
					return new RegisterMapMapVersion0(dongleApi);
				}
				case RegisterMapVersion.Version1:
				{
					return new RegisterMapMapVersion1(dongleApi);
				}
				default:
					// With this overload the string is passed as the exception's parameter name.
					throw new ArgumentOutOfRangeException("KeyLok register map version is not supported.");
			}
        }
	}
}
