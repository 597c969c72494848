using Microsoft.Win32;

namespace LANRERO.Mobile.Client.Extend
{
    /// <summary>
    /// 注册表
    /// </summary>
    public class RegHelper
    {
        public enum HKEY { HKEY_CURRENT_USER }

        /// <summary>
        /// 0 when the value exists under root\subKey, 2 (not found) when it does not.
        /// </summary>
        public int IsExistKey(HKEY root, string subKey, string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey))
            {
                return key != null && key.GetValue(valueName) != null ? 0 : 2;
            }
        }
    }
}
