/*
 * Plain record pairing a download's temporary path with its final path.
 */
namespace LannoTix.Core.Models.Db;

public class Download
{
    public int Id { get; set; }
    public string FinalPath { get; set; }
    public string TempPath { get; set; }
}
