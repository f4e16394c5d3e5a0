/*
 * Base row holding the deletion flag, last modification date and modifier shared by table models;
 * the copy constructor takes those three values from any IModelBase.
 */
using LannoTix.Core.Interfaces.Api;

namespace LannoTix.Core.Models.Table
{
    public class TableBase : IModelBase
    {
        public TableBase()
        {
        }

        public TableBase(IModelBase other)
        {
            this.IsDeleted = other.IsDeleted;
            this.LastModificationDate = other.LastModificationDate;
            this.ModifiedBy = other.ModifiedBy;
        }

        public bool IsDeleted { get; set; }

        public DateTime LastModificationDate { get; set; }

        public string ModifiedBy { get; set; }
    }
}
