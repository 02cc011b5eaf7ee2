using System.Runtime.Serialization.Json;

namespace TMS.Client.API.Impl
{
    /// <summary>
    /// Serializer settings for results: the concrete step, data and detail classes are known
    /// types, so steps and sub-steps held behind the interfaces serialize as any of them.
    /// </summary>
    static class TmsSerializerSettings
    {
        public static DataContractJsonSerializerSettings Settings
        {
            get
            {
                DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
                settings.KnownTypes = new System.Type[]
                {
                    typeof(DetailResults),
                    typeof(TestStandDetailResults),
                    typeof(TestStep),
                    typeof(WIFITestStep),
                    typeof(TestStandStep),
                    typeof(TestStandMeasureStep),
                    typeof(TestData),
                    typeof(CurveData),
                };
                return settings;
            }
        }
    }
}
