/*
 * Stores a note as a SQLite row built on TableBase, with Id as primary key. The copy constructor
 * copies every INote value plus the base fields from another note.
 */
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using SQLite;

namespace LannoTix.Core.Models.Table;

public class TableNote : TableBase, INote
{
    public TableNote()
    {
    }

    public TableNote(INote other) : base(other)
    {
        this.Id = other.Id;
        this.PhysicianId = other.PhysicianId;
        this.PatientId = other.PatientId;
        this.Title = other.Title;
        this.Message = other.Message;
        this.CreationDate = other.CreationDate;
        this.Date = other.Date;
        this.Color = other.Color;
        this.IsVisibleInAgenda = other.IsVisibleInAgenda;
        this.IsVisibleInHome = other.IsVisibleInHome;
        this.Icons = other.Icons;
    }

    [PrimaryKey]
    public int Id { get; set; }

    public string PhysicianId { get; set; }

    /// <summary>
    /// Nullable, so a note can be stored without a patient id.
    /// </summary>
    public int? PatientId { get; set; }

    public string Title { get; set; }

    public string Message { get; set; }

    public DateTime CreationDate { get; set; }

    public DateTime Date { get; set; }

    public SlotColor? Color { get; set; }

    public bool IsVisibleInAgenda { get; set; }

    public bool IsVisibleInHome { get; set; }

    public int Icons { get; set; }

    /// <summary>
    /// Ignore keeps Patient and PatientName out of the table, and the copy constructor does not set
    /// them, so they stay null until assigned.
    /// </summary>
    [Ignore]
    public Patient Patient { get; set; }

    [Ignore]
    public string PatientName { get; set; }
}
