using System.ComponentModel;

namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Style (police) d'une icône Font Awesome 6. Certaines vues écrivent le style par son numéro :
    /// 1 donne Regular et 3 donne Light. Les anciens noms sont des alias d'un des neuf styles qui ont
    /// une police ; le duotone n'en a pas dans l'application et s'affiche en Solid.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter<AwesomeStyleV6>))]
    public enum AwesomeStyleV6
    {
        Brands = 0,
        Regular = 1,
        Solid = 2,
        Light = 3,
        Thin = 4,
        Sharp_Solid = 5,
        Sharp_Regular = 6,
        Sharp_Light = 7,
        Sharp_Thin = 8,

        solid = Solid,
        FAS = Solid,
        FontSolid = Solid,
        Duotone = Solid,
        light = Light,
        Outline = Regular,
        Sharp = Sharp_Solid,
    }
}
