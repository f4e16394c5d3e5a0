/*
 * Converts in both directions between objects whose properties carry DataMappingAttribute and a
 * tag-length byte format. An object whose mapped properties all have a positive GroupId is a
 * bundle: each such property, or each item of a list property, becomes a group of big-endian id,
 * length and body. Any other object becomes a body: length-prefixed Latin-1 text or binary fields
 * in Position order. Serialization appends groups to a shared list; deserialization parses the
 * buffer into a flat group list and walks it with one shared index, using ids to route each group
 * to a property, list item or parent.
 */
namespace LannoTix.Core.Helpers.Billing;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Core.Extensions;
using Core.Interfaces.Billing;
using Core.Models.Billing;

internal static class FSVConverter
{
    #region Fields

    /// <summary>
    /// Mappings keyed by the runtime type's ToString() name, filled on first use by GetClassMapping
    /// and never evicted.
    /// </summary>
    private static readonly Dictionary<string, ClassMappingInfo> ClassMappingCache = new();

    /// <summary>
    /// Latin-1 maps each byte to exactly one character, so a field's byte count equals its string
    /// length.
    /// </summary>
    private static readonly Encoding Encoding = Encoding.GetEncoding("iso-8859-1");

    #endregion

    #region Public Methods

    /// <summary>
    /// Reads the whole unmanaged block as back-to-back groups; the caller keeps ownership of the
    /// buffer, which is copied and not freed here.
    /// </summary>
    public static IReadOnlyList<FSVDataGroup> ParseGroups(this IntPtr buffer, int taille)
    {
        // A zero size yields null rather than an empty list; Deserialize replaces that null with
        // an empty list.
        if (taille == 0)
        {
            return null;
        }

        var data = new byte[taille];
        Marshal.Copy(buffer, data, 0, taille);

        var groups = new List<FSVDataGroup>();
        var i = 0;
        while (i < taille)
        {
            // Swapping the two bytes before ToInt16 reads the id big-endian on a little-endian
            // machine: bytes 01 2C give id 300.
            var groupId = BitConverter.ToInt16(new[] { data[i + 1], data[i] }, 0);
            i += 2;
            // GroupSize advances i past the one or more length bytes, so afterwards i points at
            // the group body.
            var groupTaille = GroupSize(data, ref i);
            // Data holds a copy of only this group's body; Skip/Take return fewer bytes if the
            // stated size runs past the buffer end.
            var group = new FSVDataGroup
            {
                Id = groupId,
                Size = groupTaille, Data = data.Skip(i)
                    .Take(groupTaille)
                    .ToArray(),
            };

            i += groupTaille;
            groups.Add(group);
        }

        return groups;
    }

    /// <summary>
    /// Pointer overload of DeserializeAndFreeMemory, which takes ownership of the memory and frees
    /// it.
    /// </summary>
    public static unsafe T DeserializeAndFreeMemory<T>(void** data, int taille)
        where T : new() => DeserializeAndFreeMemory<T>(MemoryHelper.ToIntPtr(data), taille);

    /// <summary>
    /// The byte array goes into unmanaged memory so the same parser as the pointer overloads is
    /// used; that copy is released in finally even when parsing throws.
    /// </summary>
    public static T Deserialize<T>(this byte[] data)
        where T : new()
    {
        var p = MemoryHelper.ToIntPtr(data, out var bufferSize);
        try
        {
            return Deserialize<T>(p, bufferSize);
        }
        finally
        {
            Marshal.FreeHGlobal(p);
        }
    }

    /// <summary>
    /// Decodes taille bytes as Latin-1 text; unlike the AndFreeMemory methods, this leaves the
    /// memory allocated.
    /// </summary>
    public static unsafe string DeserializeString(void* data, int taille)
    {
        var _data = MemoryHelper.ReadMemory(MemoryHelper.ToIntPtr(data), taille);
        return Encoding.GetString(_data);
    }

    /// <summary>
    /// Takes ownership of buffer: it is freed with FreeHGlobal whether or not parsing succeeds, so
    /// it must come from a compatible allocator and must not be used afterwards.
    /// </summary>
    public static T DeserializeAndFreeMemory<T>(this IntPtr buffer, int taille)
        where T : new()
    {
        try
        {
            return Deserialize<T>(buffer, taille);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    public static byte[] Serialize<T>(T data) => Serialize(data, out _);

    /// <summary>
    /// groups receives every group written, each with its DataTemp bytes and the property names
    /// that produced it.
    /// </summary>
    public static byte[] Serialize<T>(T data, out IReadOnlyList<FSVDataGroup> groups)
    {
        var _groups = new List<FSVDataGroup>();
        groups = _groups;

        if (data is null)
        {
            // A null object gives an empty array and an empty group list.
            return [];
        }

        // Only bytes placed in groups reach the output; the field bytes returned for a top-level
        // object that is not a bundle are discarded, so the root must be a bundle to produce data.
        _ = Serialize(data, _groups, out _);
        return groups.SelectMany(x => x.DataTemp)
            .ToArray();
    }

    #endregion

    #region Methods utilities

    /// <summary>
    /// Returns null for a bundle, whose output goes into groups, and a field sequence for a plain
    /// object; properties collects the names of the fields written.
    /// </summary>
    private static IEnumerable<byte> Serialize<T>(T data, List<FSVDataGroup> groups, out List<string> properties)
    {
        properties = null;
        var classMapping = GetClassMapping(data);
        // A type with no mapped properties produces nothing.
        if (classMapping?.PropertyMappings?.Any() != true)
        {
            return null;
        }

        // For a bundle, each property becomes a group; a list property yields one group per item,
        // in list order.
        if (classMapping.IsGroupBundle)
        {
            foreach (var propertyMapping in classMapping.PropertyMappings)
            {
                var propItem = propertyMapping.PropertyInfo.GetValue(data);
                if (propertyMapping.PropertyInfo.IsList())
                {
                    if (propItem is IEnumerable enumerable)
                    {
                        foreach (var enumerableItem in enumerable)
                        {
                            AddGroup(groups, propertyMapping, enumerableItem);
                        }
                    }
                }
                else
                {
                    AddGroup(groups, propertyMapping, propItem);
                }
            }
        }
        else
        {
            var idataMappingInfo = data as IDataMappingInfo;
            var dataSerialized = new List<IEnumerable<byte>>();
            properties = [];
            // The last whitespace-separated token of the type name prefixes each recorded property
            // name.
            var objName = data.GetType()
                .ToString()
                .Split()
                .Last();
            foreach (var propertyMapping in classMapping.PropertyMappings)
            {
                // Positions listed in IgnoreMapping are left out entirely rather than written as
                // empty fields.
                if (idataMappingInfo?.IgnoreMapping?.Contains(propertyMapping.DataMapping.Position) == true)
                {
                    continue;
                }

                // Runs before every included property, not once per object.
                idataMappingInfo?.OnBeforeSerialize();

                properties.Add($"{objName}.{propertyMapping.PropertyInfo.Name}");
                var propData = SerializeProperty(propertyMapping, data);
                dataSerialized.Add(propData);
            }

            return dataSerialized.SelectMany(x => x);
        }

        return null;
    }

    /// <summary>
    /// Recursion appends an item's nested groups first; a bundle item adds only its children,
    /// because Serialize returns null for it.
    /// </summary>
    private static void AddGroup(
        List<FSVDataGroup> groups,
        PropertyMappingInfo propertyMapping,
        object propItem)
    {
        if (propItem is null)
        {
            return;
        }

        IEnumerable<byte> propData = Serialize(propItem, groups, out var props);
        if (propData is null)
        {
            return;
        }

        var groupId = propertyMapping.DataMapping.GroupId;
        // A positive GroupIdOverride on the item replaces the id from the property's attribute.
        if (propItem is IDataMappingInfo { GroupIdOverride: > 0 } dataMappingGroupOverride)
        {
            groupId = dataMappingGroupOverride.GroupIdOverride;
        }

        // The id's bytes are reversed to big-endian order on a little-endian machine, then
        // followed by the length prefix and body.
        IEnumerable<byte> propDataWithLength = BitConverter.GetBytes(groupId)
            .Reverse()
            .Concat(ConcatLength(propData));

        var group = new FSVDataGroup { Id = groupId, DataTemp = propDataWithLength, Properties = props };
        groups.Add(group);
    }

    /// <summary>
    /// Prefixes the byte count; a count of 0 means count the sequence, so an empty sequence becomes
    /// a single 0 byte.
    /// </summary>
    private static IEnumerable<byte> ConcatLength(IEnumerable<byte> array, int count = 0)
    {
        count = count == 0
            ? array.Count()
            : count;

        // Short form: a length under 128 is one byte, e.g. 5 bytes of body give prefix 05.
        if (count < 128)
        {
            return new[] { (byte)count }.Concat(array);
        }

        // Long form: the first byte has the high bit set and holds how many length bytes follow,
        // written most significant first; GroupSize reads this back.
        var lengthContent = BitConverter.GetBytes(count)
            .RemoveLeadingZero();

        var lengthContentCode = (byte)(128 | (byte)lengthContent.Length);
        var leng = new[] { lengthContentCode }.Concat(lengthContent.Reverse());
        return leng.Concat(array);
    }

    /// <summary>
    /// Builds an empty List&lt;E&gt; for a List-like property, where E is the property type's first
    /// generic argument; T is not used.
    /// </summary>
    private static IList CreateList<T>(PropertyInfo prop)
        where T : new()
    {
        var type = typeof(List<>).MakeGenericType(prop.PropertyType.GetGenericArguments()
            .First());
        return (IList)Activator.CreateInstance(type);
    }

    private static T Deserialize<T>(this IntPtr buffer, int taille)
        where T : new()
    {
        // An empty buffer still yields a new T, with no properties set.
        var groups = buffer.ParseGroups(taille) ?? new List<FSVDataGroup>();
        var obj = new T();

        return DeserializeGroups(groups, obj);
    }

    /// <summary>
    /// Starts SetProperties at group 0; the groups are consumed through the shared index i.
    /// </summary>
    private static T DeserializeGroups<T>(IReadOnlyList<FSVDataGroup> groups, T obj)
        where T : new()
    {
        var classMapping = GetClassMapping(obj);
        if (classMapping.PropertyMappings.Count == 0)
        {
            return obj;
        }

        var propertyMapping = classMapping.PropertyMappings;
        var i = 0;
        SetProperties(
            groups,
            obj,
            propertyMapping,
            ref i);

        return obj;
    }

    /// <summary>
    /// An empty field leaves the property at its current value.
    /// </summary>
    private static void DeserializeProperty<T>(PropertyMappingInfo mappingInfo, byte[] currentData, T obj)
        where T : new()
    {
        if (currentData.Length == 0)
        {
            return;
        }

        var propInfo = mappingInfo.PropertyInfo;
        var type = propInfo.PropertyType;
        // Binary fields are stored raw: a byte property takes the first byte, a byte[] property
        // the whole field; other property types are left unset.
        if (mappingInfo.DataMapping.DataType == DataType.Binary)
        {
            if (type == typeof(byte))
            {
                propInfo.SetValue(obj, currentData[0]);
            }

            if (type == typeof(byte[]))
            {
                propInfo.SetValue(obj, currentData);
            }

            return;
        }

        // Text fields are parsed by property type; Parse throws FormatException on text that is
        // not a number.
        var str = Encoding.GetString(currentData);
        if (type == typeof(int))
        {
            var val = int.Parse(str);
            propInfo.SetValue(obj, val);
        }

        // The int case above is handled by the earlier if; int? and the remaining types form this
        // single else-if chain.
        if (type == typeof(int?))
        {
            var val = int.Parse(str);
            propInfo.SetValue(obj, val);
        }
        else if (type == typeof(ushort))
        {
            var val = ushort.Parse(str);
            propInfo.SetValue(obj, val);
        }
        else if (type == typeof(short))
        {
            var val = short.Parse(str);
            propInfo.SetValue(obj, val);
        }
        else if (type == typeof(byte) || type == typeof(byte?))
        {
            var val = byte.Parse(str);
            propInfo.SetValue(obj, val);
        }
        else if (type == typeof(char))
        {
            if (str.Length <= 0)
            {
                return;
            }

            var val = str[0];
            propInfo.SetValue(obj, val);
        }
        else
        {
            // Types not listed here, e.g. long or DateTime, are left unset.
            if (type == typeof(string))
            {
                propInfo.SetValue(obj, str);
            }
            else if (type.IsEnum)
            {
                // IsEnumByName reads the member name; otherwise the text is parsed as an integer.
                if (mappingInfo.DataMapping.IsEnumByName)
                {
                    var val = Enum.Parse(propInfo.PropertyType, str);
                    propInfo.SetValue(obj, val);
                }
                else
                {
                    var val = int.Parse(str);
                    propInfo.SetValue(obj, val);
                }
            }
        }
    }

    /// <summary>
    /// obj must be non-null, since its runtime type, not T, selects the mapping.
    /// </summary>
    private static ClassMappingInfo GetClassMapping<T>(T obj)
    {
        var objName = obj.GetType()
            .ToString();
        if (ClassMappingCache.TryGetValue(objName, out var classMappingInfo))
        {
            return classMappingInfo;
        }

        var members = new List<PropertyMappingInfo>();
        foreach (var prop in obj.GetType()
                     .GetProperties())
        {
            // A property carrying several DataMappingAttributes gets one mapping entry per
            // attribute.
            foreach (var attr in prop.GetCustomAttributes(true))
            {
                if (attr is DataMappingAttribute dataMapping)
                {
                    members.Add(new PropertyMappingInfo { DataMapping = dataMapping, PropertyInfo = prop });
                }
            }
        }

        // Position order fixes both the field order on the wire and the index ToGroupClass uses to
        // match fields to properties.
        members = members.OrderBy(x => x.DataMapping.Position)
            .ToList();
        classMappingInfo = new ClassMappingInfo
        {
            IsGroupBundle = members.All(x => x.DataMapping.GroupId > 0),
            PropertyMappings = members,
        };
        ClassMappingCache.Add(objName, classMappingInfo);
        return classMappingInfo;
    }

    /// <summary>
    /// Reuses a list already on the property so parsed items go into it; a new list is stored on
    /// obj before items are added.
    /// </summary>
    private static IList GetOrCreateList<T>(T obj, PropertyInfo prop)
        where T : new()
    {
        var val = prop.GetValue(obj);
        if (val is not null)
        {
            // A non-null value that is not an IList gives null here.
            return val as IList;
        }

        var list = CreateList<T>(prop);
        prop.SetValue(obj, list);

        return list;
    }

    /// <summary>
    /// PadLeft only widens: with Length 4, 42 becomes "0042", while 12345 stays unchanged.
    /// </summary>
    private static string GetStrValue(object val, DataMappingAttribute dataMapping)
    {
        var strVal = val.ToString();
        if (dataMapping.Length > 0)
        {
            strVal = strVal.PadLeft(dataMapping.Length, '0');
        }

        return strVal;
    }

    /// <summary>
    /// Decodes a length written by ConcatLength and moves i past it; 05 gives 5 and advances i by
    /// one.
    /// </summary>
    private static int GroupSize(byte[] data, ref int i)
    {
        var currentByte = data[i];
        if (currentByte < 128)
        {
            i++;
            return currentByte & 0x7F;
        }

        // The low seven bits count the big-endian length bytes that follow; they are reversed into
        // little-endian order for BitConverter.
        var carrySize = currentByte & 0x7F;
        i++;
        var carryData = data.Skip(i)
            .Take(carrySize)
            .Reverse()
            .ToArray();

        i += carrySize;
        if (carrySize < 4)
        {
            // ToInt32 needs four bytes, so shorter length data is extended by AddLeadingZero
            // first.
            carryData = carryData.AddLeadingZero(4);
        }

        return BitConverter.ToInt32(carryData, 0);
    }

    internal static T ToGroupClass<T>(this byte[] data)
        where T : new()
    {
        var obj = new T();
        return data.ToGroupClass(obj);
    }

    /// <summary>
    /// Parses a field body: each field is a single length byte followed by that many bytes,
    /// assigned to mappings in Position order.
    /// </summary>
    private static T ToGroupClass<T>(this byte[] data, T obj)
        where T : new()
    {
        var classMapping = GetClassMapping(obj);
        if (classMapping.PropertyMappings.Count == 0)
        {
            return obj;
        }

        var modelCount = 0;
        var currentByte = 0;
        while (currentByte < data.Length)
        {
            var mapping = classMapping.PropertyMappings[modelCount];
            var strSize = data[currentByte];
            // A zero length leaves that property unset but still uses up its mapping slot.
            if (strSize > 0)
            {
                var strData = new byte[strSize];
                Array.Copy(data, currentByte + 1, strData, 0, strSize);
                DeserializeProperty(mapping, strData, obj);
            }

            currentByte += strSize + 1;
            // Stops after the last mapping or when only one byte remains. Example with three
            // mappings, data 02 31 32 00 01 41: the first gets "12", the second is skipped, the
            // third gets "A".
            if (modelCount == classMapping.PropertyMappings.Count - 1 || currentByte == data.Length - 1)
            {
                break;
            }

            modelCount++;
        }

        return obj;
    }

    /// <summary>
    /// Returns one length-prefixed field; a single 0 byte stands for an empty field, used for null,
    /// for empty strings and for unhandled types.
    /// </summary>
    private static IEnumerable<byte> SerializeProperty<T>(PropertyMappingInfo mappingInfo, T obj)
    {
        var propInfo = mappingInfo.PropertyInfo;
        var type = propInfo.PropertyType;
        var val = propInfo.GetValue(obj);
        if (val is null)
        {
            return new byte[1];
        }

        var dataMapping = mappingInfo.DataMapping;
        // Binary applies only to byte and byte[]; other types with Binary fall through to the text
        // encodings below.
        if (dataMapping.DataType == DataType.Binary)
        {
            if (type == typeof(byte))
            {
                var byteVal = (byte)val;
                // A single byte is written with a literal length of 1.
                return new byte[] { 1, byteVal };
            }

            if (type == typeof(byte[]))
            {
                return ConcatLength((byte[])val);
            }
        }

        if (type == typeof(int))
        {
            var intVal = (int)val;
            // An Optional int that is zero is written as an empty field; otherwise it is
            // zero-padded, e.g. 42 with Length 4 gives 04 30 30 34 32.
            if (intVal == 0 && dataMapping.Occurrence == DataOccurrence.Optional)
            {
                return new byte[1];
            }

            var strVal = GetStrValue(intVal, dataMapping);
            return ConcatLength(Encoding.GetBytes(strVal));
        }

        if (type == typeof(int?))
        {
            var intVal = (int?)val;
            if (intVal == 0 && dataMapping.Occurrence == DataOccurrence.Optional)
            {
                return new byte[1];
            }

            var strVal = GetStrValue(intVal, dataMapping);
            return ConcatLength(Encoding.GetBytes(strVal));
        }

        // ushort, byte? and byte values are written without padding; short uses the Length
        // padding.
        if (type == typeof(ushort))
        {
            var ushortVal = (ushort)val;
            return ConcatLength(Encoding.GetBytes(ushortVal.ToString()));
        }

        if (type == typeof(short))
        {
            var shortVal = GetStrValue((short)val, dataMapping);
            return ConcatLength(Encoding.GetBytes(shortVal));
        }

        if (type == typeof(byte?))
        {
            var byteVal = (byte?)val;
            return ConcatLength(Encoding.GetBytes(byteVal.ToString()));
        }

        if (type == typeof(byte))
        {
            var byteVal = (byte)val;
            return ConcatLength(Encoding.GetBytes(byteVal.ToString()));
        }

        if (type == typeof(char))
        {
            char charVal;
            if (val is char c)
            {
                charVal = c;
            }
            else
            {
                return new byte[1];
            }

            return ConcatLength(Encoding.GetBytes([charVal]));
        }

        if (type == typeof(string))
        {
            var strVal = val as string;
            if (string.IsNullOrEmpty(strVal))
            {
                return new byte[1];
            }

            // Strings longer than Length are cut to Length; shorter ones are not padded.
            if (dataMapping.Length > 0)
            {
                if (strVal.Length > dataMapping.Length)
                {
                    strVal = strVal.Substring(0, dataMapping.Length);
                }
            }

            return ConcatLength(Encoding.GetBytes(strVal));
        }

        if (type.IsEnum)
        {
            var enumVal = val;
            if (dataMapping.IsEnumByName)
            {
                return ConcatLength(Encoding.GetBytes(enumVal.ToString()));
            }
            else
            {
                // Numeric enums are written as their integer value, zero-padded to Length like
                // ints.
                var intVal = Convert.ToInt32(Enum.Parse(propInfo.PropertyType, enumVal.ToString()));
                var strVal = intVal.ToString();
                if (dataMapping.Length > 0)
                {
                    strVal = strVal.PadLeft(dataMapping.Length, '0');
                }

                return ConcatLength(Encoding.GetBytes(strVal));
            }
        }

        return new byte[1];
    }

    /// <summary>
    /// Walks groups from the shared index i and stops at the end or when a group belongs to the
    /// caller; groupId is 0 at top level and the list's group id inside a list item.
    /// </summary>
    private static void SetProperties<T>(
        IReadOnlyList<FSVDataGroup> groups,
        T obj,
        IReadOnlyList<PropertyMappingInfo> propertyMapping,
        ref int i,
        int groupId = 0)
        where T : new()
    {
        while (i < groups.Count)
        {
            var dataGroup = groups[i];
            var prop = propertyMapping.FirstOrDefault(x => x.DataMapping.GroupId == dataGroup.Id);
            // A group with the list's id starts the next item; stepping i back lets the caller's
            // closing i++ land on it again.
            if (dataGroup.Id == groupId)
            {
                i--;
                break;
            }

            // A group not mapped here belongs to the parent when inside a list item, and is
            // skipped at the top level.
            if (prop is null)
            {
                if (groupId != 0)
                {
                    i--;
                    break;
                }

                i++;
                continue;
            }

            // Property types other than lists and classes consume the group without setting
            // anything.
            var propInfo = prop.PropertyInfo;
            if (propInfo.IsList())
            {
                var list = GetOrCreateList(obj, propInfo);
                var type = propInfo.PropertyType.GetGenericArguments()[0];
                var propInstance = Activator.CreateInstance(type);
                var propInstanceClassMapping = GetClassMapping(propInstance);
                var listGroupId = prop.DataMapping.GroupId;
                // For a bundle element type, the group with the list's id starts an item: it fills
                // the matching child, then the recursive call fills the other children until the
                // next item or an unmapped group.
                if (propInstanceClassMapping.IsGroupBundle)
                {
                    var childGroup =
                        propInstanceClassMapping.PropertyMappings.FirstOrDefault(x =>
                            x.DataMapping.GroupId == listGroupId);
                    var childGroupInstance = Activator.CreateInstance(childGroup.PropertyInfo.PropertyType);
                    _ = dataGroup.Data.ToGroupClass(childGroupInstance);
                    childGroup.PropertyInfo.SetValue(propInstance, childGroupInstance);
                    i++;
                    SetProperties(
                        groups,
                        propInstance,
                        propInstanceClassMapping.PropertyMappings,
                        ref i,
                        listGroupId);

                    _ = list.Add(propInstance);
                }
                else
                {
                    // Plain elements: each consecutive group with the list's id becomes one item,
                    // parsed from its body.
                    do
                    {
                        var instance = Activator.CreateInstance(type);
                        _ = dataGroup.Data.ToGroupClass(instance);
                        _ = list.Add(instance);
                        i++;
                        if (i >= groups.Count)
                        {
                            break;
                        }

                        dataGroup = groups[i];
                    }
                    while (dataGroup.Id == listGroupId);

                    // Undoes the lookahead so the loop's closing i++ lands on the first group that
                    // is not an item; at the end of groups it lands on Count and the loop ends.
                    i--;
                }
            }
            else if (propInfo.PropertyType.IsClass)
            {
                // A nested class is rebuilt from this one group's field body; any existing value
                // is replaced.
                var propInstance = Activator.CreateInstance(propInfo.PropertyType);
                _ = dataGroup.Data.ToGroupClass(propInstance);
                propInfo.SetValue(obj, propInstance);
            }

            i++;
        }
    }

    #endregion
}
