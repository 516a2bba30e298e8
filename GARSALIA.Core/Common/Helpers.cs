using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace GARSALIA.Core
{
    /// <summary>Reports the progress of a long operation as count of total.</summary>
    public interface IUpdateProgress
    {
        void UpdateProgress(ulong count, ulong total);
    }

    /// <summary>Number of threads parallel computations should use.</summary>
    public static class GarsaliaParallelProcessing
    {
        /// <summary>All processors but one, so the UI keeps one; at least 1.</summary>
        public static int GetNumComputationThreads() => Math.Max(1, Environment.ProcessorCount - 1);
    }

    /// <summary>Sleeps the calling thread for a time measured with a stopwatch (finer than Thread.Sleep alone).</summary>
    public class ThreadSleeper
    {
        public void Sleep(int milliseconds)
        {
            if (milliseconds <= 0)
            {
                return;
            }
            var watch = Stopwatch.StartNew();
            if (milliseconds > 2)
            {
                Thread.Sleep(milliseconds - 2);
            }
            while (watch.Elapsed.TotalMilliseconds < milliseconds)
            {
                Thread.SpinWait(50);
            }
        }
    }

    /// <summary>
    /// A folder under the machine-wide application data folder (company\product\subfolder),
    /// created when made. With allUsersModify, on Windows every user is given modify rights to it.
    /// </summary>
    public class CommonApplicationData
    {
        public CommonApplicationData(string companyFolder, string applicationFolder, string subFolder, bool allUsersModify)
        {
            Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyFolder, applicationFolder, subFolder ?? string.Empty);
            var dir = Directory.CreateDirectory(Path);
            if (allUsersModify && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                var security = dir.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.Modify,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                dir.SetAccessControl(security);
            }
        }

        public string Path { get; }
    }

    /// <summary>Debugging aids for log messages.</summary>
    public static class DebuggingTools
    {
        /// <summary>"Type.Method" of the caller of the method that calls this.</summary>
        public static string WhoCalledMe()
        {
            var frame = new StackTrace(2, false).GetFrame(0);
            var method = frame?.GetMethod();
            return method == null ? "unknown" : $"{method.DeclaringType?.Name}.{method.Name}";
        }

        /// <summary>"Namespace.Type.Method(ParamType, ...)" for a log line.</summary>
        public static string FormatMethod(this System.Reflection.MethodBase method)
        {
            var parameters = string.Join(", ", Array.ConvertAll(method.GetParameters(), p => p.ParameterType.Name));
            return $"{method.DeclaringType?.FullName}.{method.Name}({parameters})";
        }

        /// <summary>"[a, b, ...]" of a set of objects for a log line.</summary>
        public static string FormatObSet(this IEnumerable<object> set)
        {
            var items = new List<string>();
            foreach (var o in set) items.Add(o?.ToString() ?? "null");
            return "[" + string.Join(", ", items) + "]";
        }
    }

    /// <summary>
    /// Copies: an object of a [Serializable] type is deep-copied through binary serialization,
    /// any other object gets a member-wise copy; a list gives a new list holding the same items.
    /// </summary>
    public static class CloningExtensions
    {
        private static readonly System.Reflection.MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        public static List<T> MakeCopy<T>(this List<T> source) => source == null ? null : new List<T>(source);

        public static List<T> MakeCopy<T>(this IList<T> source) => source == null ? null : new List<T>(source);

        public static T MakeCopy<T>(this T source)
        {
            if (source == null)
            {
                return default(T);
            }
            if (source.GetType().IsGenericType && source.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                return (T)Activator.CreateInstance(source.GetType(), source);
            }
            if (!source.GetType().IsSerializable)
            {
                return (T)MemberwiseCloneMethod.Invoke(source, null);
            }
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }

    /// <summary>Marks a property that comparisons and mirrors of an object leave out.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IgnoreOnCompareAttribute : Attribute
    {
    }
}
