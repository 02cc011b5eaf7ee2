using System;
using TMS.Client.API.ShopFlow.LANLALOR;
using TMS.Client.API.ShopFlow.Merry;
using TMS.Client.API.ShopFlow.Torlato;

namespace TMS.Client.API.ShopFlow
{
    static class ShopFlowHelper
    {
        /// <summary>
        /// The shop-flow client of the CM, matched without case. Merry goes over HTTP when a
        /// shop-flow URL is set, else through the MES component. An unknown CM gives null.
        /// </summary>
        public static IShopFlow GetShopFlow(string CM)
        {
            if (string.Equals(CM, "Merry", StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(TmsApi.CM_SHOPFLOW_URL))
                    return new MerryShopflow();
                return new MerryShopflow2();
            }
            if (string.Equals(CM, "Torlato", StringComparison.OrdinalIgnoreCase))
                return new TorlatoShopFlow();
            if (string.Equals(CM, "LANLALOR", StringComparison.OrdinalIgnoreCase))
                return new LANLALORShopflow();
            return null;
        }
    }
}
