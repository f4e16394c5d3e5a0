/*
 * Repeat period of a week assignment: every one, two or three weeks.
 */
namespace LannoTix.Core.Models.Api
{
	public enum AssignPeriod
	{
		EveryWeek,
		Every2Weeks,
		Every3Weeks
	}
}
