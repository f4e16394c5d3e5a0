namespace LannoTix.Core.Models.Db;

/// <summary>
/// type telephone dans contactType
/// </summary>
public enum PhoneNumberType
{
    /// <summary>
    /// Main is 0, so it is the phone type used when none is set.
    /// </summary>
    Main,
    House,
    ConsultingRoom,
    Office,
    Mobile,
    HouseFax,
    OfficeFax,
    Biper,
    Other,
    Family,
    Father,
    Mother,
    Daughter,
    Son,
    CareTaker
}
