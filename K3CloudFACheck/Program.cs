/*
 * Chooses the first window. A first argument exactly equal to active runs ActiveForm and exits.
 * Otherwise AccessCheckForm runs with 1 when the sn app setting is missing or empty, and with 0
 * when it is present.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace K3CloudFACheck
{
    static class Program
    {
        /// <summary>
        /// 程序入口：参数 active 打开激活界面，否则按配置中的序列号打开云盾购买界面
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length > 0 && args[0] == "active")
            {
                Application.Run(new ActiveForm());
                return;
            }
            string sn = ConfigurationManager.AppSettings["sn"];
            Application.Run(new AccessCheckForm(string.IsNullOrEmpty(sn) ? 1 : 0));
        }
    }
}
