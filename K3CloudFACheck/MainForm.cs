/*
 * Builds a window titled 云盾 holding one label that fills it and shows 许可到期日： followed by
 * myclass.OAVerSionData, which is read once at construction and so must be set first.
 */
using System.Windows.Forms;

namespace K3CloudFACheck
{
    /// <summary>
    /// 取得许可后打开的云盾主界面
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// 版本过期日期控制
        /// </summary>
        public static class myclass
        {
            public static string OAVerSionData;
        }

        public MainForm()
        {
            Text = "云盾";
            Controls.Add(new Label { Dock = DockStyle.Fill, Text = "许可到期日：" + myclass.OAVerSionData });
        }
    }
}
