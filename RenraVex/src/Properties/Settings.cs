// The program's application settings (RenraVex.exe.config, applicationSettings section): the
// addresses of the two web services its proxies call.
namespace RenraVex.Properties
{
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Created once when the class is first used; Synchronized wraps it so that property access
        /// from several threads is synchronized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Application-scoped, so it has no setter and is read from the applicationSettings
        /// section; when the key is missing there, the local default address below is used.
        /// </summary>
        [System.Configuration.ApplicationScopedSettingAttribute()]
        [System.Configuration.SpecialSettingAttribute(System.Configuration.SpecialSetting.WebServiceUrl)]
        [System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8089/wsfev1/service.asmx")]
        public string RenraVex_wsfev1_Service
        {
            get { return ((string)(this["RenraVex_wsfev1_Service"])); }
        }

        [System.Configuration.ApplicationScopedSettingAttribute()]
        [System.Configuration.SpecialSettingAttribute(System.Configuration.SpecialSetting.WebServiceUrl)]
        [System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8089/wsfexv1/service.asmx")]
        public string RenraVex_AFIP_WsFExV1_Produccion_Service
        {
            // The export-invoice proxy's constructor reads this one; the same rules apply as for
            // the setting above.
            get { return ((string)(this["RenraVex_AFIP_WsFExV1_Produccion_Service"])); }
        }
    }
}
