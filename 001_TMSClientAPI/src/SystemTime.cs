/*
 * Copies a DateTime field by field into the Win32 SYSTEMTIME struct and hands it to SetLocalTime,
 * returning its success flag.
 */
using System;
using System.Runtime.InteropServices;

namespace TMS.Client.API
{
    /// <summary>
    /// Sets the station's local clock through kernel32's SetLocalTime.
    /// </summary>
    static class SystemTime
    {
        /// <summary>
        /// Sequential layout keeps the eight ushort fields in the order the Win32 struct declares
        /// them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        /// <summary>
        /// SetLastError lets a caller read the cause of a false return through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME Time);

        public static bool Set(DateTime Time)
        {
            SYSTEMTIME st = new SYSTEMTIME();
            st.wYear = (ushort)Time.Year;
            st.wMonth = (ushort)Time.Month;
            st.wDayOfWeek = (ushort)Time.DayOfWeek;
            st.wDay = (ushort)Time.Day;
            st.wHour = (ushort)Time.Hour;
            st.wMinute = (ushort)Time.Minute;
            st.wSecond = (ushort)Time.Second;
            st.wMilliseconds = (ushort)Time.Millisecond;
            // Time is used as given whatever its Kind, so a UTC value sets the local clock to the
            // UTC reading.
            return SetLocalTime(ref st);
        }
    }
}
