/*
 * Shop-flow client that declares entry points of a native library but answers every IShopFlow call
 * by throwing NotSupportedException. A caller must therefore expect that exception from any
 * operation here. The extern declarations share one shape: an int result, a serial number passed
 * in, and text passed back through out strings.
 */
using System;
using System.Runtime.InteropServices;

namespace TMS.Client.API.ShopFlow.LANLALOR
{
    class LANLALORShopflow : IShopFlow
    {
        /// <summary>
        /// CharSet.Unicode marshals each string as UTF-16, and StdCall must match the native
        /// export. An out string is built from a pointer the native side returns, which the
        /// marshaler then frees with CoTaskMemFree.
        /// </summary>
        [DllImport("BComInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int CheckMBSno(string SN, out string Message);

        [DllImport("BComInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetBurnInCustomNo(string SN, out string MAC, out string Message);
 
        [DllImport("BComInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetVariablesByProduct(string SN, out string Variable, out string Message);

        [DllImport("BComInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int SaveVariablesByStation_Json(string SN, string Variables, out string Message);

        [DllImport("BComInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetKeyPartsInfo(string SN, out string PartsInfo, out string Message);

        /// <summary>
        /// Like every member of this class, it throws before assigning its out parameters, so a
        /// caller never sees partial values.
        /// </summary>
        public bool GetAssembly(string SN, out string[] SubSNs, out string[] Rules, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool GetAssemblyByTopSN(string SN, out string[] SubSNs, out string[] Rules, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool GetMAC(string SN, out string MAC, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool GetSeriesId(string MAC, out string SeriesId, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool GetUnitSN(string PCBASN, out string UNITSN, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool ReadPinCode(string SN, out string Pin, out string Message)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A caller relying on route checking gets NotSupportedException here rather than a false
        /// result.
        /// </summary>
        public bool RouteCheck(string SN, string Process, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool UpdatePincode(string SN, string Pin, out string Message)
        {
            throw new NotSupportedException();
        }

        public bool UploadResult(string SN, string Process, string Result, out string Message)
        {
            throw new NotSupportedException();
        }
    }
}
