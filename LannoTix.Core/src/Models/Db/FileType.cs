/*
 * File categories with explicit values 0 to 11; Unknow is 0, so an unset value reads as Unknow.
 */
namespace LannoTix.Core.Models.Db
{
    public enum FileType
    {
        Unknow = 0,
        Archive = 1,
        Audio = 2,
        Calendar = 3,
        Code = 4,
        Excel = 5,
        Image = 6,
        PowerPoint = 7,
        Pdf = 8,
        Text = 9,
        Video = 10,
        Word = 11
    }
}
