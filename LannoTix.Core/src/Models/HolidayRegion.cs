/*
 * Powers of two let regions combine, so France | AlsaceMoselle gives 3. None is 0.
 */
using System;

namespace LannoTix.Core.Models
{
	[Flags]
	public enum HolidayRegion
	{
		None = 0,
		France = 1,
		AlsaceMoselle = 2,
		Reunion = 4,
		Mayotte = 8,
		Martinique = 16,
		Guadeloupe = 32,
		Guyane = 64,
		Luxembourg = 128,
		Swiss = 256,
		Belgium = 512
	}
}
