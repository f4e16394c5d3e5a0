/*
 * A tree node placed under ParentId and sorted by Order. Level is write-only.
 */
namespace LannoTix.Core.Models.Api
{
	public interface INode
	{
		int Id { get; }
		int? ParentId { get; }
		int Order { get; }
		int Level { set; }
	}
}
