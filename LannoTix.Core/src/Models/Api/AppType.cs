/*
 * The flag values combine, so PhysicianIos | PhysicianDesktop gives 9.
 */
using System;

namespace LannoTix.Core.Models.Api
{
	[Flags]
	public enum AppType
	{
		None = 0,
		PhysicianIos = 1,
		PhysicianAndroid = 2,
		PhysicianAndroidSms = 4,
		PhysicianDesktop = 8
	}
}
