// Replacement for the Windows Installer database part of Microsoft.Deployment.WindowsInstaller,
// whose own assembly calls Windows' msi.dll. It holds only what PatchCreation calls and hands
// the work on to libmsi (libmsi.so.0 from Debian's msitools), which reads MSI databases and runs
// their SQL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Only ReadOnly exists here, whereas the library's DatabaseOpenMode also offers Transact,
    /// Direct, Create and CreateDirect.
    /// </summary>
    public enum DatabaseOpenMode
    {
        ReadOnly = 0
    }

    /// <summary>
    /// An MSI database opened through libmsi.
    /// </summary>
    public class Database
    {
        private const int LibmsiDbFlagsReadOnly = 1;

        private IntPtr _handle;

        public Database(string filePath, DatabaseOpenMode mode)
        {
            // The mode argument is ignored and the database always opens read-only, whereas the
            // library opens it in whichever mode is passed.
            _handle = NativeMethods.libmsi_database_new(filePath, LibmsiDbFlagsReadOnly, null, IntPtr.Zero);
            if (_handle == IntPtr.Zero)
                throw new InstallerException("Could not open the database " + filePath);
        }

        public SummaryInfo SummaryInfo
        {
            get { return new SummaryInfo(_handle); }
        }

        /// <summary>
        /// Returns the value of a Property table row, or an empty string when there is none.
        /// </summary>
        public string ExecutePropertyQuery(string property)
        {
            IList values = Query("SELECT `Value` FROM `Property` WHERE `Property` = ?", property);
            return values.Count > 0 ? (string)values[0] : "";
        }

        /// <summary>
        /// Runs a query and returns every field of every row, row after row.
        /// </summary>
        public IList ExecuteQuery(string sql)
        {
            return Query(sql, null);
        }

        public void Close()
        {
            if (_handle == IntPtr.Zero) return;
            NativeMethods.g_object_unref(_handle);
            _handle = IntPtr.Zero;
        }

        private IList Query(string sql, string parameter)
        {
            // Windows Installer takes "<> NULL" and "= NULL"; libmsi only takes IS [NOT] NULL.
            sql = Regex.Replace(sql, @"<>\s*NULL\b", "IS NOT NULL", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"=\s*NULL\b", "IS NULL", RegexOptions.IgnoreCase);

            IntPtr query = NativeMethods.libmsi_query_new(_handle, sql, IntPtr.Zero);
            if (query == IntPtr.Zero)
                throw new InstallerException("Invalid query: " + sql);

            IntPtr record = IntPtr.Zero;
            try
            {
                if (parameter != null)
                {
                    record = NativeMethods.libmsi_record_new(1);
                    NativeMethods.libmsi_record_set_string(record, 1, parameter);
                }
                if (!NativeMethods.libmsi_query_execute(query, record, IntPtr.Zero))
                    throw new InstallerException("Query failed: " + sql);

                var values = new List<object>();
                IntPtr row;
                while ((row = NativeMethods.libmsi_query_fetch(query, IntPtr.Zero)) != IntPtr.Zero)
                {
                    uint count = NativeMethods.libmsi_record_get_field_count(row);
                    for (uint field = 1; field <= count; field++)
                        values.Add(NativeMethods.TakeString(NativeMethods.libmsi_record_get_string(row, field)));
                    NativeMethods.g_object_unref(row);
                }
                return values;
            }
            finally
            {
                if (record != IntPtr.Zero) NativeMethods.g_object_unref(record);
                NativeMethods.libmsi_query_close(query, IntPtr.Zero);
                NativeMethods.g_object_unref(query);
            }
        }
    }

    /// <summary>
    /// The summary information stream of a database.
    /// </summary>
    public class SummaryInfo
    {
        private const int PropertySubject = 3;
        private const int PropertyComments = 6;
        private const int PropertyWordCount = 15;

        private readonly IntPtr _database;

        internal SummaryInfo(IntPtr database)
        {
            _database = database;
        }

        public string Subject { get { return GetString(PropertySubject); } }

        public string Comments { get { return GetString(PropertyComments); } }

        public int WordCount
        {
            get
            {
                IntPtr info = Open();
                try { return NativeMethods.libmsi_summary_info_get_int(info, PropertyWordCount, IntPtr.Zero); }
                finally { NativeMethods.g_object_unref(info); }
            }
        }

        private string GetString(int property)
        {
            IntPtr info = Open();
            try { return NativeMethods.Utf8(NativeMethods.libmsi_summary_info_get_string(info, property, IntPtr.Zero)); }
            finally { NativeMethods.g_object_unref(info); }
        }

        private IntPtr Open()
        {
            IntPtr info = NativeMethods.libmsi_summary_info_new(_database, 0, IntPtr.Zero);
            if (info == IntPtr.Zero)
                throw new InstallerException("Could not read the summary information");
            return info;
        }
    }

    public class InstallerException : Exception
    {
        public InstallerException(string message) : base(message)
        { }
    }

    internal static class NativeMethods
    {
        private const string Libmsi = "libmsi.so.0";
        private const string GObject = "libgobject-2.0.so.0";
        private const string GLib = "libglib-2.0.so.0";

        [DllImport(Libmsi)]
        internal static extern IntPtr libmsi_database_new([MarshalAs(UnmanagedType.LPUTF8Str)] string path, int flags, string persist, IntPtr error);

        [DllImport(Libmsi)]
        internal static extern IntPtr libmsi_query_new(IntPtr database, [MarshalAs(UnmanagedType.LPUTF8Str)] string query, IntPtr error);

        [DllImport(Libmsi)]
        internal static extern bool libmsi_query_execute(IntPtr query, IntPtr record, IntPtr error);

        [DllImport(Libmsi)]
        internal static extern IntPtr libmsi_query_fetch(IntPtr query, IntPtr error);

        [DllImport(Libmsi)]
        internal static extern bool libmsi_query_close(IntPtr query, IntPtr error);

        [DllImport(Libmsi)]
        internal static extern IntPtr libmsi_record_new(uint count);

        [DllImport(Libmsi)]
        internal static extern bool libmsi_record_set_string(IntPtr record, uint field, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

        [DllImport(Libmsi)]
        internal static extern uint libmsi_record_get_field_count(IntPtr record);

        [DllImport(Libmsi)]
        internal static extern IntPtr libmsi_record_get_string(IntPtr record, uint field);

        [DllImport(Libmsi)]
        internal static extern IntPtr libmsi_summary_info_new(IntPtr database, uint updateCount, IntPtr error);

        [DllImport(Libmsi)]
        internal static extern IntPtr libmsi_summary_info_get_string(IntPtr summaryInfo, int property, IntPtr error);

        [DllImport(Libmsi)]
        internal static extern int libmsi_summary_info_get_int(IntPtr summaryInfo, int property, IntPtr error);

        [DllImport(GObject)]
        internal static extern void g_object_unref(IntPtr instance);

        [DllImport(GLib)]
        private static extern void g_free(IntPtr memory);

        /// <summary>
        /// Reads a UTF-8 string that the caller owns, and frees it.
        /// </summary>
        internal static string TakeString(IntPtr text)
        {
            string value = Utf8(text);
            g_free(text);
            return value;
        }

        internal static string Utf8(IntPtr text)
        {
            if (text == IntPtr.Zero) return null;
            int length = 0;
            while (Marshal.ReadByte(text, length) != 0) length++;
            var bytes = new byte[length];
            Marshal.Copy(text, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
