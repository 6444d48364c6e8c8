/*
 * Writes the given dates as string values StartDate and EndDate under HKCU\Software\ plus the
 * product name; CreateSubKey opens or creates that key, and later calls overwrite both values.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace K3CloudFACheck
{
    /// <summary>
    /// 在当前用户注册表中记录许可期间
    /// </summary>
    public class RegSoftware
    {
        public void RegistSoft(string startDate, string endDate)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + Application.ProductName))
            {
                key.SetValue("StartDate", startDate);
                key.SetValue("EndDate", endDate);
            }
        }
    }
}
