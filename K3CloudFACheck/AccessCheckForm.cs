/*
 * Shows a borderless dialog that asks for a product serial number and either registers it or opens
 * a purchase page, depending on a mode chosen in the constructor. In first-login mode, the buy
 * button encrypts the serial, writes it into the application's config file, then queries two
 * remote services. If either service reports success, the dialog hides and opens MainForm modally;
 * otherwise the form switches itself into purchase mode. In purchase mode, the same button opens a
 * checkout address that carries the serial. FirstFlag is the shared state that decides which
 * branch the button takes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using K3Cloud.ServiceApp;
using K3Cloud.Common.Encrypts;
namespace K3CloudFACheck
{
    /// <summary>
    /// 云盾软件购买界面
    /// </summary>
    public class AccessCheckForm : System.Windows.Forms.Form
    {
        private Label labelTitle;
        private Label labelIntroduce;
        private Label labelToBuy;
        private Label labelPrice;
        private Button btn_Buy;
        private Button btn_Exit;
        private Label labelSN;
        private TextBox tb_SoftCode;

        /// <summary>
        /// True while the form is in first-login mode. btn_Buy_Click reads it to choose between
        /// registering the serial and opening the purchase page, and sets it to false when both
        /// remote checks fail.
        /// </summary>
        public bool FirstFlag = false;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 构造函数 IsFirstLogin参数为首次登陆云盾标识，如果是首次登陆云盾则值为1，不是首次登陆则值为0
        /// </summary>
        public AccessCheckForm(int isFirstLogin)
        {
            // Must run first, because the lines below set text and visibility on controls that it
            // creates.
            InitializeComponent();
            // Only the value 1 selects first-login mode; any other value, such as 0 or 2, gets the
            // purchase texts.
            if (isFirstLogin == 1)
            {
                FirstFlag = true;
                labelTitle.Text = "欢迎使用云盾！";
                labelToBuy.Visible = false;
                labelPrice.Visible = false;
                labelSN.Text = "第一次使用请输入产品序列号：";
                btn_Buy.Text = "立即使用";
                btn_Exit.Text = "暂不使用";
            }
            else
            {
                FirstFlag = false;
                labelTitle.Text = "系统检测到您尚未取得云盾使用特权！";
                labelToBuy.Visible = true;
                labelPrice.Visible = true;
                labelSN.Text = "请输入产品序列号：";
                btn_Buy.Text = "立即购买";
                btn_Exit.Text = "残忍拒绝";
            }
        }
        /// <summary>
        /// Closes the dialog without saving or checking anything.
        /// </summary>
        private void btn_Exit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btn_Buy_Click(object sender, EventArgs e)
        {
            string strSN = tb_SoftCode.Text;
            // Only an exactly empty box is rejected, so input made only of spaces goes on to the
            // checks or into the purchase link.
            if (strSN == "")
            {
                MessageBox.Show("请输入K/3 Cloud 产品序列号！", "金蝶提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (FirstFlag)
            {
                // The config file stores the encrypted serial, and it is saved before the remote
                // checks, so it is written even when both checks fail.
                string strEnSN = Encrypt.EEncrypt(strSN);
                SaveConfig(strEnSN);
                // Both checks use the plain serial. Because of ||, CheckStatusMop is called only
                // when CheckStatusMall does not return "9999".
                if (CheckStatusMall(strSN) == "9999" || CheckStatusMop(strSN) == "9999")
                {
                    // The form is hidden, not closed, and ShowDialog blocks this handler until
                    // MainForm closes.
                    this.Hide();
                    Form Form =new MainForm();
                    Form.ShowDialog();
                }
                else
                {
                    // Repeats the constructor's purchase-mode setup, so the next click opens the
                    // purchase page instead of checking again.
                    FirstFlag = false;
                    labelTitle.Text = "系统检测到您尚未取得云盾使用特权！";
                    labelToBuy.Visible = true;
                    labelPrice.Visible = true;
                    labelSN.Text = "请输入产品序列号：";
                    btn_Buy.Text = "立即购买";
                    btn_Exit.Text = "残忍拒绝";
                }
            }
            else
            {
                // Purchase mode contacts no service here; it only asks the shell to open the
                // address, with the serial appended as the psn parameter.
                Process.Start("http://pay.license-portal.example/fee/checkOut.do?action=add&psn=" + strSN + "&sid=103709&productCount=1&term=12");
            }
        }

        /// <summary>
        /// Looks for &lt;add&gt; elements anywhere in the document and rewrites the value attribute
        /// of the first one whose key is "sn". If none matches, the file is saved unchanged, and
        /// Load throws if the file beside the executable is missing.
        /// </summary>
        private void SaveConfig(string strSN)
        {
            XmlDocument doc = new XmlDocument();
            string localPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "K3CloudFACheck.exe.config";
            doc.Load(localPath);
            XmlNodeList nodelist = doc.GetElementsByTagName("add");
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlAttribute xat = nodelist[i].Attributes["key"];
                if (xat.Value == "sn")
                {
                    xat = nodelist[i].Attributes["value"];
                    xat.Value = strSN;
                    break;
                }
            }
            doc.Save(localPath);
        }

        /// <summary>
        /// Posts the serial, a service code and a hash of both, then reads the reply's response
        /// root. For returnCode "1" it shows returnMsg and returns "". For "0" with the
        /// license-list message it decrypts the properties, stores endDate on MainForm.myclass,
        /// registers both dates and returns "9999". Every other reply returns "".
        /// </summary>
        private string CheckStatusMall(string ProSN)    //查询购买状态
        {
            // 状态申请URL
            string strUrl = "https://api.license-portal.example/api/portal.do";
            string strServiceCode = "<LICENSE_SERVICE_CODE>";

            // 获取校验信息
            string strLicense = LicenseHelper.GetNormalLicense(ProSN + strServiceCode);

            // 拼装请求参数
            string postDataStr = "action=service.license" + "&signature=" + ProSN + "&serviceCode=" + strServiceCode + "&hash=" + strLicense;

            // 获取返回值
            string ret = HttpService.HttpServiceByParameters(strUrl, postDataStr);

            // 读取返回值
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ret);
            XmlNode root = doc.SelectSingleNode("response");
            string returnCode = root["returnCode"].InnerText;
            string returnMsg = root["returnMsg"].InnerText;

            if (returnCode == "1")
            {

                MessageBox.Show(returnMsg, "未能获取到许可", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return "";
            }
            else if (returnCode == "0")
            {
                if (returnMsg == "获取许可列表")
                {
                    string license = root["licenseContents"]["licenseContent"]["licenseProperties"].InnerText;
                    string s = Encrypt.KDESDecrypt(license, "<LICENSE_DECRYPT_KEY>");
                    // Drops the first character and strips every double quote, so the split below
                    // works on bare name:value pairs.
                    s = s.Substring(1, s.Length - 1);
                    s = s.Replace("\"", "");

                    //获取 startDate endDate
                    string[] arrs = s.Split(',');
                    Dictionary<string, string> dics = new Dictionary<string, string>();
                    foreach (string r in arrs)
                    {
                        // Only the first two parts of each pair are kept, so a value that contains
                        // ':' is cut at its first colon. A repeated name makes Add throw.
                        string[] key = r.Split(':');
                        dics.Add(key[0], key[1]);
                    }
                    // Both names must be present, or the indexer throws KeyNotFoundException.
                    string startDate = dics["startDate"];
                    string endDate = dics["endDate"];

                    //设置版本过期日期控制
                    MainForm.myclass.OAVerSionData = endDate;

                    // Registration happens before "9999" is returned, so a success has already
                    // recorded the dates locally.
                    RegSoftware regsoftware = new RegSoftware();
                    regsoftware.RegistSoft(startDate, endDate);

                    return "9999";
                }
                return "";
            }
            return "";
        }

        /// <summary>
        /// Posts the serial with a fixed service id and parses the reply as plain text. It drops
        /// the first and last characters and all quotes, takes the three characters after "Code:",
        /// and takes the text between the first '[' and the first ']'. A code of 200 with a
        /// non-empty list returns "9999"; a code of 404 or an empty list returns "".
        /// </summary>
        private string CheckStatusMop(string ProSN)    //查询购买状态
        {
            // 状态申请URL
            string strUrl = "http://health.k3cloud.kingdee.com/api/CloudShield/ServicePurchaseRecord/Get";
            //产品序列号 ProSN
            string strParam = "productNo=" + ProSN + "&srvID=100001";

            // 获取返回值
            string ret = HttpWebResponseUtility.HttpPost(strUrl, strParam);
            string retpro = ret.Substring(1, ret.Length - 2).Replace("\"", "");
            string Code = retpro.Substring(retpro.IndexOf("Code:") + 5, 3);
            string Datalist = retpro.Substring(retpro.IndexOf('[') + 1, retpro.IndexOf(']') - retpro.IndexOf('[') - 1);

            if (Code == "200" & Datalist.Length > 0)
            {
                // Removes the characters around the list content before splitting it into
                // name:value pairs, in the same way as CheckStatusMall.
                Datalist = Datalist.Substring(1, Datalist.Length - 2);

                //获取 productNo 数据
                string[] arrs = Datalist.Split(',');
                Dictionary<string, string> dics = new Dictionary<string, string>();
                foreach (string r in arrs)
                {
                    string[] key = r.Split(':');
                    dics.Add(key[0], key[1]);
                }
                // These keys are capitalized, and both must exist, or the indexer throws before
                // "9999" is returned.
                string startDate = dics["StartDate"];
                string endDate = dics["EndDate"];
                return "9999";
            }
            return "";
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary> 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires btn_Buy and btn_Exit to their handlers. It
        /// sets the purchase-mode texts, which the constructor then overrides for first-login mode.
        /// The form has no border or title-bar buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccessCheckForm));
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelIntroduce = new System.Windows.Forms.Label();
            this.labelToBuy = new System.Windows.Forms.Label();
            this.labelPrice = new System.Windows.Forms.Label();
            this.btn_Buy = new System.Windows.Forms.Button();
            this.btn_Exit = new System.Windows.Forms.Button();
            this.labelSN = new System.Windows.Forms.Label();
            this.tb_SoftCode = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.labelTitle.Location = new System.Drawing.Point(70, 35);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(422, 31);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "系统检测到您尚未取得云盾使用特权！";
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelIntroduce
            // 
            this.labelIntroduce.AutoSize = true;
            this.labelIntroduce.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelIntroduce.Location = new System.Drawing.Point(31, 93);
            this.labelIntroduce.Name = "labelIntroduce";
            this.labelIntroduce.Size = new System.Drawing.Size(506, 75);
            this.labelIntroduce.TabIndex = 1;
            this.labelIntroduce.Text = "K/3 Cloud云盾服务是以云备份为基础的集成服务工具包，\r\n集成云监测、财务数据诊断专家等多种线上自助服务功能，\r\n结合" +
    "应用情况不断开发新功能，满足客户个性需求。";
            // 
            // labelToBuy
            // 
            this.labelToBuy.AutoSize = true;
            this.labelToBuy.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelToBuy.Location = new System.Drawing.Point(36, 177);
            this.labelToBuy.Name = "labelToBuy";
            this.labelToBuy.Size = new System.Drawing.Size(442, 21);
            this.labelToBuy.TabIndex = 2;
            this.labelToBuy.Text = "您可以通过以下方式获取云盾使用特权！（购买后立即生效）";
            // 
            // labelPrice
            // 
            this.labelPrice.AutoSize = true;
            this.labelPrice.Location = new System.Drawing.Point(47, 207);
            this.labelPrice.Name = "labelPrice";
            this.labelPrice.Size = new System.Drawing.Size(395, 12);
            this.labelPrice.TabIndex = 3;
            this.labelPrice.Text = "产品报价：标准报价12,500元/年。优惠推广：服务期内3折，服务期外6折";
            // 
            // btn_Buy
            // 
            this.btn_Buy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Buy.Location = new System.Drawing.Point(96, 285);
            this.btn_Buy.Name = "btn_Buy";
            this.btn_Buy.Size = new System.Drawing.Size(120, 35);
            this.btn_Buy.TabIndex = 4;
            this.btn_Buy.Text = "立即购买";
            this.btn_Buy.UseVisualStyleBackColor = true;
            this.btn_Buy.Click += new System.EventHandler(this.btn_Buy_Click);
            // 
            // btn_Exit
            // 
            this.btn_Exit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Exit.Location = new System.Drawing.Point(297, 285);
            this.btn_Exit.Name = "btn_Exit";
            this.btn_Exit.Size = new System.Drawing.Size(120, 35);
            this.btn_Exit.TabIndex = 5;
            this.btn_Exit.Text = "残忍拒绝";
            this.btn_Exit.UseVisualStyleBackColor = true;
            this.btn_Exit.Click += new System.EventHandler(this.btn_Exit_Click);
            // 
            // labelSN
            // 
            this.labelSN.AutoSize = true;
            this.labelSN.Location = new System.Drawing.Point(94, 228);
            this.labelSN.Name = "labelSN";
            this.labelSN.Size = new System.Drawing.Size(113, 12);
            this.labelSN.TabIndex = 6;
            this.labelSN.Text = "请输入产品序列号：";
            // 
            // tb_SoftCode
            // 
            this.tb_SoftCode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tb_SoftCode.Location = new System.Drawing.Point(96, 243);
            this.tb_SoftCode.Name = "tb_SoftCode";
            this.tb_SoftCode.Size = new System.Drawing.Size(210, 21);
            this.tb_SoftCode.TabIndex = 7;
            // 
            // AccessCheckForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(559, 342);
            this.Controls.Add(this.tb_SoftCode);
            this.Controls.Add(this.labelSN);
            this.Controls.Add(this.btn_Exit);
            this.Controls.Add(this.btn_Buy);
            this.Controls.Add(this.labelPrice);
            this.Controls.Add(this.labelToBuy);
            this.Controls.Add(this.labelIntroduce);
            this.Controls.Add(this.labelTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccessCheckForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "云盾购买";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
