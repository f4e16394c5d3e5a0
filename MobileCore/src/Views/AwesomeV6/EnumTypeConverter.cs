using System;
using System.ComponentModel;
using System.Globalization;

namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Lit une valeur d'énumération écrite en XAML par son nom ou par son numéro (Icon="3601",
    /// AwesomeStyle="3", Color=77) : la compilation XAML n'accepte sinon que les noms.
    /// </summary>
    public class EnumTypeConverter<TEnum> : TypeConverter where TEnum : struct, Enum
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            Enum.Parse<TEnum>((string)value);
    }
}
