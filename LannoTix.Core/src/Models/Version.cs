using Newtonsoft.Json;

namespace LannoTix.Core.Models;

public class Version
{
    [JsonProperty(PropertyName = "a")]
    public int MajorVersion { get; set; }

    [JsonProperty(PropertyName = "b")]
    public int MinorVersion { get; set; }

    [JsonProperty(PropertyName = "c")]
    public int BuildNumber { get; set; }

    [JsonProperty(PropertyName = "d")]
    public int Revision { get; set; }

    /// <summary>
    /// Parses up to four parts with int.Parse, so a non-numeric part throws FormatException. Parts
    /// past the fourth are ignored, missing parts stay 0, and null or empty text leaves all four at
    /// 0; "1.2" gives 1.2.0.0.
    /// </summary>
    public Version(string version, char separator)
    {
        if (string.IsNullOrEmpty(version)) return;
        var splitted = version.Split(separator);
        for (int i = 0; i < splitted.Length; i++)
        {
            switch (i)
            {
                case 0:
                    MajorVersion = int.Parse(splitted[0]);
                    break;
                case 1:
                    MinorVersion = int.Parse(splitted[1]);
                    break;
                case 2:
                    BuildNumber = int.Parse(splitted[2]);
                    break;
                case 3:
                    Revision = int.Parse(splitted[3]);
                    break;
            }
        }
    }

    public Version(string version):this(version, '.')
    {
    }

    public Version()
    {

    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static bool operator <(Version vers1, Version vers2)
    {
        return Comparison(vers1, vers2) < 0;
    }

    public static bool operator >(Version vers1, Version vers2)
    {
        return Comparison(vers1, vers2) > 0;
    }

    public static bool operator <=(Version vers1, Version vers2)
    {
        return Comparison(vers1, vers2) <= 0;
    }

    public static bool operator >=(Version vers1, Version vers2)
    {
        return Comparison(vers1, vers2) >= 0;
    }

    public static bool operator ==(Version vers1, Version vers2)
    {
        // Goes through Comparison, so two null references are equal.
        return Comparison(vers1, vers2) == 0;
    }

    public static bool operator !=(Version vers1, Version vers2)
    {
        return Comparison(vers1, vers2) != 0;
    }

    public override bool Equals(object obj)
    {
        if (!(obj is Version v))
            return false;
        return v.MajorVersion == MajorVersion &&
               v.MinorVersion == MinorVersion &&
               v.BuildNumber == BuildNumber &&
               v.Revision == Revision;
    }

    /// <summary>
    /// Casting to object skips the overloaded ==, which calls back into Comparison and would
    /// recurse. Two nulls are equal, and a null version compares greater than any non-null one.
    /// </summary>
    public static int Comparison(Version vers1, Version vers2)
    {
        if ((object)vers2 == null || (object)vers1 == null)
            if ((object)vers2 == null)
                return (object)vers1 == null ? 0 : -1;
            else
                return 1;

        // Each part is compared as a number, so 1.10 is greater than 1.9 because 10 > 9; the first
        // unequal part decides.
        int result = vers1.MajorVersion.CompareTo(vers2.MajorVersion);
        if (result != 0) return result;

        result = vers1.MinorVersion.CompareTo(vers2.MinorVersion);
        if (result != 0) return result;

        result = vers1.BuildNumber.CompareTo(vers2.BuildNumber);
        if (result != 0) return result;

        return vers1.Revision.CompareTo(vers2.Revision);
    }

    public override string ToString()
    {
        return $"{this.MajorVersion}.{this.MinorVersion}.{this.BuildNumber}.{this.Revision}";
    }
}
