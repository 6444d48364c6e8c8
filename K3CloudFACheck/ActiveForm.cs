/*
 * Shows an activation dialog that sends a software signature and an activation code to a license
 * service. On success it registers the returned license period and restarts the application. The
 * button handler checks both fields and then network connectivity, posts the request, and parses
 * the XML reply in the same way as CheckStatusMall. It stores endDate on MainForm.myclass before
 * calling RegSoftware. A link-styled label opens a purchase page.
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

namespace K3CloudFACheck    //查询已开通软件的激活
{
    public class ActiveForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button button1;
        private Label label3;
        private TextBox textBox2;
        private TextBox textBox1;
        private Label label2;
        private Label label1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ActiveForm()
        {

            InitializeComponent();
        }



        private void button1_Click_1(object sender, EventArgs e)
        {
    
            string strActiveCode = textBox2.Text;
            string strsignature = textBox1.Text;
      
            // The signature is checked before the activation code, so when both are empty only the
            // signature prompt appears.
            if (strsignature == "")
            {
                MessageBox.Show("请输入K/3 Cloud软件特征码！", "金蝶提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (strActiveCode == "")
            {
                MessageBox.Show("请输入激活码！", "金蝶提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Connectivity is checked only after both fields are filled in.
            if (InternetCheck.IsConnectInternet() == false) //判断是否已连接网络
            {
                MessageBox.Show("软件激活需连接网络，请确认是否已连接网络！", "金蝶提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            string strUrl = "https://api.license-portal.example/api/portal.do";
            string strServiceCode = "<ACTIVE_SERVICE_CODE>";
            // 获取校验信息
            string strLicense = LicenseHelper.GetNormalLicense(strsignature + strServiceCode);
            // The hash covers only the signature and the service code, not the activation code.
            string postDataStr = "action=active.license" + "&signature=" + strsignature + "&serviceCode="
                + strServiceCode + "&activeCode=" + strActiveCode + "&hash=" + strLicense;

            // 获取返回值
            string ret = HttpService.HttpServiceByParameters(strUrl, postDataStr);

            // 读取返回值
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ret);
            XmlNode root = doc.SelectSingleNode("response");
            string returnCode = root["returnCode"].InnerText;
            string returnMsg = root["returnMsg"].InnerText;

            // returnCode "1" shows the service message as an error. A "0" with any other message,
            // or any other code, leaves the form as it was with no message.
            if (returnCode == "1")
            {
                MessageBox.Show(returnMsg, "激活失败", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (returnCode == "0")
            {
                if (returnMsg == "激活成功")
                {
                    string license = root["licenseProperties"].InnerText;
                    string s = Encrypt.KDESDecrypt(license, "<LICENSE_DECRYPT_KEY>");
                    // The decrypted text loses its first character and all quotes before being
                    // split into name:value pairs. A repeated name makes Add throw, and a missing
                    // startDate or endDate makes the lookup throw.
                    s = s.Substring(1, s.Length - 1);
                    s = s.Replace("\"", "");

                    //获取 startDate endDate
                    string[] arrs = s.Split(',');
                    Dictionary<string, string> dics = new Dictionary<string, string>();
                    foreach (string r in arrs)
                    {
                        string[] key = r.Split(':');
                        dics.Add(key[0], key[1]);
                    }
                    string startDate = dics["startDate"];
                    string endDate = dics["endDate"];

                    //设置版本过期日期控制
                    MainForm.myclass.OAVerSionData = endDate;

                    // The success message is shown first, so RegistSoft and the restart run only
                    // after the user dismisses it.
                    MessageBox.Show(returnMsg, "金蝶提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    RegSoftware regsoftware = new RegSoftware();
                    regsoftware.RegistSoft(startDate, endDate);
                    // Restarts the whole application after registration instead of returning to
                    // the form.
                    Application.Restart();
                }
            }
        }

        /// <summary>
        /// The label works as a link: clicking it asks the shell to open the purchase page.
        /// </summary>
        private void label3_Click_1(object sender, EventArgs e)
        {
            //连接金蝶商城购买页面 
            Process.Start("http://mall.kingdee.com/goods/view.action?id=399144");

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
        /// Lays out the two input boxes, the activate button and the underlined blue label, and
        /// wires the button and label clicks to their handlers. The window keeps its normal border.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActiveForm));
            this.button1 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(167, 200);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 11;
            this.button1.Text = "确定激活";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.label3.Location = new System.Drawing.Point(38, 164);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(89, 12);
            this.label3.TabIndex = 10;
            this.label3.Text = "点击购买激活码";
            this.label3.Click += new System.EventHandler(this.label3_Click_1);
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(167, 103);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(203, 21);
            this.textBox2.TabIndex = 9;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(167, 40);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(203, 21);
            this.textBox1.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(38, 103);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 12);
            this.label2.TabIndex = 7;
            this.label2.Text = "请输入激活码：";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(38, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(131, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "K/3 Cloud产品特征码：";
            // 
            // ActiveForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(398, 262);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ActiveForm";
            this.Text = "激活";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
