/*
 * Thin wrappers over reflection, process and stream calls, each one delegating to a single
 * framework member; only the isolated-storage helper reaches non-public state, by looking up a
 * property through reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;

namespace MELVOLIN.Common.Extension
{
    public static class SystemExtensions
    {
        /// <summary>
        /// The physical folder of the store: .NET Framework keeps it in RootDirectory, Mono in Root.
        /// </summary>
        public static string GetRootDir(this IsolatedStorageFile store)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // If neither property exists, property is null and the GetValue call throws a
            // NullReferenceException.
            var property = typeof(IsolatedStorageFile).GetProperty("RootDirectory", flags) ?? typeof(IsolatedStorageFile).GetProperty("Root", flags);
            return (string)property.GetValue(store, null);
        }

        public static T GetAttribute<T>(this MemberInfo member, bool inherit) where T : Attribute
        {
            // GetCustomAttribute gives null when no match is found and throws
            // AmbiguousMatchException when more than one is.
            return Attribute.GetCustomAttribute(member, typeof(T), inherit) as T;
        }

        public static string GetProcessFileName(this Process process)
        {
            return process.MainModule.FileName;
        }

        public static void Write(this Stream destination, Stream source, int bufferSize)
        {
            // The receiver is the destination, the reverse of CopyTo; copying starts at source's
            // current position.
            source.CopyTo(destination, bufferSize);
        }
    }
}
