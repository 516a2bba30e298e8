/*
 * Debug-dump helpers. They provide null-tolerant string and enumerable checks, attribute-style ID
 * and name fragments for HPS objects, conversion of search results into a key list, and an MD5 hex
 * hash of a byte array. Friendly IDs map each native instance pointer to a small sequential
 * number, held in static state for the life of the process.
 */
using HPS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    static class HPSDumpExtensionMethods
    {
        public static string Str(this string s) => s ?? "null";
        public static bool HasAny<T>(this IEnumerable<T> e)
        {
            if (e == null) return false;
            return e.Any();
        }


        private static ulong _nextFriendlyInstanceID = 0;
        private static Dictionary<IntPtr, ulong> _friendlyInstanceIDMap = new Dictionary<IntPtr, ulong>();
        /// <summary>
        /// The first pointer seen gets 0 and a second distinct pointer gets 1; asking again for the
        /// first pointer returns 0.
        /// </summary>
        public static ulong GetFriendlyInstanceID(this IntPtr instanceID)
        {
            if (_friendlyInstanceIDMap.TryGetValue(instanceID, out ulong fID)) { return fID; }
            fID = _nextFriendlyInstanceID++;
            _friendlyInstanceIDMap[instanceID] = fID;
            return fID;
        }

        public static string GetIDStr(this HPS.Object obj)
        {
            // Produces text such as ` IID="…" FID="3"`; the leading spaces let these fragments be
            // appended straight after an element name.
            string iid = $" IID=\"{obj.GetInstanceIDSafe()}\"";
            string fid = "";
            fid = $" FID=\"{obj.GetInstanceIDSafe().GetFriendlyInstanceID()}\"";
            return iid + fid;
        }

        public static string GetNameStr(this SegmentKey segKey)
        {
            string nameStr = "";
            // Returns an empty string when the key is null or its name is null or empty; Name() is
            // queried twice.
            if (segKey?.Name()?.Length > 0)
            { nameStr = " Name=\"" + segKey.Name() + "\""; }
            return nameStr;
        }


        public static ulong GetSearchResults(this SearchResults sRes, out List<Key> resKeys)
        {
            resKeys = new List<Key>();
            // Null or empty results return 0, and the out list is still a new empty list, never
            // null.
            if (sRes == null || sRes.GetCount() == 0) { return 0; }
            SearchResultsIterator sIter = sRes.GetIterator();
            while ((sIter.IsValid()))
            {
                Key k = sIter.GetItem();
                sIter.Next();
                resKeys.Add(k);
            }
            return (ulong)resKeys.Count;
        }


        // takes a byte[] and returns an ascii hex string hash
        public static string GetHash(this byte[] data)
        {
            // Null input is hashed as an empty array. Each of MD5's 16 bytes is written as two
            // uppercase hex digits, giving 32 characters.
            if (data == null) { data = new byte[0]; }
            byte[] hashBytes = System.Security.Cryptography.MD5.Create().ComputeHash(data);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hashBytes)
            { sb.Append(b.ToString("X2")); }
            return sb.ToString();
        }
    }
}
