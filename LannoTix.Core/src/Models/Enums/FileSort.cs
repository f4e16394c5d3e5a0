/*
 * File sort orders, most paired with a descending variant; Type has no descending member.
 */
namespace LannoTix.Core.Models.Enums;

public enum FileSort
{
    Date,
    DateDesc,
    Title,
    TitleDesc,
    Size,
    SizeDesc,
    FileName,
    FileNameDesc,
    Type,
}
