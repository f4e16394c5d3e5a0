/*
 * Agenda colouring choices; Status is 0, the default value.
 */
namespace LannoTix.Core.Models.Enums;

public enum AgendaColor
{
    Status,
    Asset,
    AssetDesc,
    Motive
}
