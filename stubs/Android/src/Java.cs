// Stands in for the Java.Lang, Java.IO and Java.Util bindings of Mono.Android: the members the SMS
// app calls, on .NET types.
using System;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Base of every bound Java object.</summary>
    public class Object : IDisposable
    {
        public Object() { }

        /// <summary>
        /// The handle and ownership are ignored here, and Handle is always zero, unlike
        /// Mono.Android, where they hold the object's JNI reference.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer) { }

        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>
    /// Only ToString is declared here; the Mono.Android interface also has Length, CharAt and
    /// SubSequence.
    /// </summary>
    public interface ICharSequence
    {
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value) => _value = value;

        public override string ToString() => _value;
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }

        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }

        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }

        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException(string message) : base(message) { }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        /// <summary>
        /// The path is made absolute at once against the process's current directory, while Java
        /// keeps the pathname as given and resolves it only when asked.
        /// </summary>
        public File(string pathname) => AbsolutePath = System.IO.Path.GetFullPath(pathname);

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }

        public string AbsolutePath { get; }

        public string Name => System.IO.Path.GetFileName(AbsolutePath);

        public bool IsDirectory => Directory.Exists(AbsolutePath);

        public bool IsFile => System.IO.File.Exists(AbsolutePath);

        /// <summary>Names of the entries of this directory, or null when it is not one.</summary>
        public string[] List() => IsDirectory
            ? Directory.EnumerateFileSystemEntries(AbsolutePath).Select(System.IO.Path.GetFileName).ToArray()
            : null;

        /// <summary>Deletes a file or an empty directory, as Java does.</summary>
        public bool Delete()
        {
            try
            {
                if (IsFile)
                {
                    System.IO.File.Delete(AbsolutePath);
                    return true;
                }
                if (IsDirectory && !Directory.EnumerateFileSystemEntries(AbsolutePath).Any())
                {
                    Directory.Delete(AbsolutePath);
                    return true;
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return false;
        }
    }
}

namespace Java.Util
{
    public enum CalendarField
    {
        Date = 5,
        DayOfYear = 6,
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
    }

    public class TimeZone : Java.Lang.Object
    {
        private TimeZone(TimeZoneInfo info) => Info = info;

        internal TimeZoneInfo Info { get; }

        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);
    }

    /// <summary>A Gregorian calendar in the device's time zone.</summary>
    public class Calendar : Java.Lang.Object
    {
        private readonly TimeZoneInfo _zone;
        private DateTime _local;

        private Calendar(TimeZoneInfo zone)
        {
            _zone = zone;
            TimeInMillis = Java.Lang.JavaSystem.CurrentTimeMillis();
        }

        public static Calendar Instance => new Calendar(TimeZoneInfo.Local);

        public static Calendar GetInstance(TimeZone zone) => new Calendar(zone?.Info ?? TimeZoneInfo.Local);

        public long TimeInMillis
        {
            get => new DateTimeOffset(_local, _zone.GetUtcOffset(_local)).ToUnixTimeMilliseconds();
            set => _local = TimeZoneInfo.ConvertTime(DateTimeOffset.FromUnixTimeMilliseconds(value), _zone).DateTime;
        }

        public void Set(CalendarField field, int value)
        {
            // Only the five fields of CalendarField are handled here, and any other value throws,
            // whereas Java's Calendar accepts every field constant.
            _local = field switch
            {
                CalendarField.Date => _local.AddDays(value - _local.Day),
                CalendarField.DayOfYear => _local.AddDays(value - _local.DayOfYear),
                CalendarField.HourOfDay => _local.AddHours(value - _local.Hour),
                CalendarField.Minute => _local.AddMinutes(value - _local.Minute),
                CalendarField.Second => _local.AddSeconds(value - _local.Second),
                _ => throw new ArgumentOutOfRangeException(nameof(field)),
            };
        }

        public void Add(CalendarField field, int amount)
        {
            _local = field switch
            {
                CalendarField.Date or CalendarField.DayOfYear => _local.AddDays(amount),
                CalendarField.HourOfDay => _local.AddHours(amount),
                CalendarField.Minute => _local.AddMinutes(amount),
                CalendarField.Second => _local.AddSeconds(amount),
                _ => throw new ArgumentOutOfRangeException(nameof(field)),
            };
        }
    }
}
