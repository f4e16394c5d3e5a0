/*
 * Holds the deletion flag, last modification date and modifier fields that INote inherits.
 */
using LannoTix.Core.Models.Enums;
using System;

namespace LannoTix.Core.Interfaces.Api
{
	public interface IModelBase 
	{
		public bool IsDeleted { get; set; }
		public DateTime LastModificationDate { get; set; }
		public string ModifiedBy { get; set; }
	}
}
