namespace TMS.Client.API.ShopFlow
{
    /// <summary>
    /// Shop-floor queries keyed by serial number; each returns true on success and reports the
    /// reason for failure through Message.
    /// </summary>
    public interface IShopFlow
    {
        /// <summary>
        /// Checks whether the unit identified by SN may run the given Process in its routing.
        /// </summary>
        bool RouteCheck(string SN, string Process, out string Message);

        // 利用 PCBA SN 查詢 Unit SN.
        // 輸入 PCBA SN
        // 當 PCBA SN 所對應的 Unit SN 有唯一解時, 會回傳 True 及 Unit SN.
        // 當 PCBA SN 所對應的 Unit SN 有多個解時, 會回傳 False 及 Message.
        bool GetUnitSN(string PCBASN, out string UNITSN, out string Message);

        // 利用 SN 查詢 Unit 及 Board 的 SN
        // 輸入 SN
        // 當 SN 為 Unit SN 時, 會回傳其所屬的 PCBA SN (一個以上)
        // 當 SN 為 PCBA SN 時, 會回傳其所屬的 Unit SN (一個以上)
        bool GetAssembly(string SN, out string[] SubSNs, out string[] Rules, out string Message);

        // 利用 Unit SN 查詢 PCBA SN
        // 輸入 SN
        bool GetAssemblyByTopSN(string SN, out string[] SubSNs, out string[] Rules, out string Message);

        // 查詢 SN 所對應的 MAC 碼.
        // 當 SN 有唯一解的 MAC 碼時, 會回傳 True 及 MAC 碼.
        bool GetMAC(string SN, out string MAC, out string Message);

        // 查詢 MAC 所對應之運營商.
        bool GetSeriesId(string MAC, out string SeriesId, out string Message);



        // 更新 Pincode
        bool UpdatePincode(string SN, string Pin, out string Message);
        // 讀取PIN碼
        bool ReadPinCode(string SN, out string Pin, out string Message);
        // 上傳測試結果
        bool UploadResult(string SN, string Process, string Result, out string Message);

    }

}
