/*
 * Static helpers for attribute lookup, comparing assembly locations, byte-by-byte file comparison,
 * and copying or searching element collections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using PluginSdk.Tools;

namespace ProjectFramework.Common
{
    public static class Tools
    {
        public static T GetAttribute<T>(MemberInfo member) where T: Attribute
        {
            // Returns null when the member lacks the attribute; Attribute.GetCustomAttribute
            // throws AmbiguousMatchException when several instances match.
            return (T) Attribute.GetCustomAttribute(member, typeof (T));
        }

        public static bool IsLocalReferencedAssembly(Assembly assembly, Assembly from)
        {
            // Compares directory strings exactly, so differing case or spelling of the same folder
            // yields false.
            return Path.GetDirectoryName(assembly.Location) == Path.GetDirectoryName(from.Location);
        }

        public static bool FilesEqual(string file1, string file2)
        {
            using (var fs1 = new FileStream(file1, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var fs2 = new FileStream(file2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Different lengths end early. With equal lengths the loop stops either on the
                // first differing byte or when both streams return -1 together.
                if (fs1.Length != fs2.Length)
                    return false;

                int b1, b2;
                do
                {
                    // BUG: если @b1 и @b2 <byte>, то компилятор MS преобразует @Read*() к 
                    // типу byte перед сравнением, так что файлы считаются равными всегда
                    b1 = fs1.ReadByte();
                    b2 = fs2.ReadByte();
                    if (b1 != b2)
                        break;
                } while (b1 != -1 && b2 != -1);

                // True only when both reads reach end of file at once; two empty files compare
                // equal.
                return b1 == b2;
            }
        }

        public static List<I> ElementsToList<T, I>(ICollection<T> list)
            where T: I
        {
            var res = new List<I>(list.Count);
            foreach (var info in list)
                res.Add(info);
            return res;
        }

        public static I GetElementInfo<T, I>(string id, KeyedList<T> list)
            where T: IIdentificable, I
        {
            // A null or empty id throws; an id that is not in the list yields whatever TryGet
            // leaves in res.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("Тип не задан", "id");
            T res;
            list.TryGet(id, out res);
            return res;
        }
    }
}
