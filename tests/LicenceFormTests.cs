/*
 * Drives the licence-check and activation forms through their buttons under xUnit, then checks the
 * message boxes they raise and the serial number written to the application config. Click runs a
 * form on its own STA thread, fills named controls and clicks a button, while a WinForms timer
 * closes each box as it appears and records its caption and text. MessageText reads a box's text
 * through reflection. The static constructor puts the built config at ConfigPath before any test
 * runs, and SavedSn reads the sn setting back from that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using K3CloudFACheck;
using Xunit;

namespace Program.Tests
{
    public class LicenceFormTests
    {
        // SaveConfig joins the base directory and the file name as they are; under the test host
        // the base directory has no trailing separator, so the built config is copied to that path.
        private static string ConfigPath = AppDomain.CurrentDomain.BaseDirectory + "K3CloudFACheck.exe.config";

        /// <summary>
        /// Runs once before the first test. The copy overwrites any earlier file, so every run
        /// starts from the built config and its sn value rather than one a previous run saved.
        /// </summary>
        static LicenceFormTests()
        {
            string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "K3CloudFACheck.exe.config");
            if (built != ConfigPath)
            {
                File.Copy(built, ConfigPath, true);
            }
        }

        // Runs the form on its own thread, clicks the button after the given fields are set, and
        // closes every message box it raises, returning (caption, text) for each.
        private static List<string[]> Click(Form form, string button, params string[] fields)
        {
            // The worker thread fills this list, and the test thread reads it only after Join
            // returns.
            var shown = new List<string[]>();
            // An exception on the worker thread would not reach xUnit, so it is caught here and
            // rethrown after Join to fail the test.
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    // PerformClick blocks inside the modal message box, and the timer keeps
                    // ticking through that box's message loop. So it fires every 200 ms while the
                    // click is still running and can close the box.
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        // Only forms defined in the WinForms assembly itself are taken, which
                        // picks up message boxes and leaves the form under test open. ToList takes
                        // a copy first because Close changes OpenForms while the loop runs.
                        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Assembly == typeof(Form).Assembly).ToList())
                        {
                            shown.Add(new[] { box.Text, MessageText(box) });
                            box.Close();
                        }
                    };
                    form.Show();
                    for (int i = 0; i < fields.Length; i += 2)
                    {
                        // fields holds name/value pairs: ("tb_SoftCode", "SN-0001") sets that
                        // control's Text. An odd count would index past the end.
                        form.Controls[fields[i]].Text = fields[i + 1];
                    }
                    timer.Start();
                    ((Button)form.Controls[button]).PerformClick();
                    timer.Stop();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // WinForms controls and message boxes need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw error;
            }
            return shown;
        }

        /// <summary>
        /// The box's text is kept in a non-public string field. This returns the first non-null
        /// string field that differs from the caption, or null if there is none, so it depends on
        /// the order in which reflection lists the fields.
        /// </summary>
        private static string MessageText(Form box)
        {
            return box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string))
                .Select(f => (string)f.GetValue(box))
                .FirstOrDefault(v => v != null && v != box.Text);
        }

        private static string SavedSn()
        {
            var doc = new XmlDocument();
            doc.Load(ConfigPath);
            // If the config has no add element with key sn, the cast yields null and this line
            // throws.
            return ((XmlElement)doc.SelectSingleNode("//appSettings/add[@key='sn']")).GetAttribute("value");
        }

        [Fact]
        public void FirstUseSavesTheEncryptedSerialAndTurnsToPurchaseModeWhenRefused()
        {
            var form = new AccessCheckForm(1);
            var shown = Click(form, "btn_Buy");
            Assert.Equal("请输入K/3 Cloud 产品序列号！", Assert.Single(shown)[1]);
            // An empty serial is rejected with a prompt before anything is written, so sn is still
            // empty.
            Assert.Equal("", SavedSn());

            shown = Click(form, "btn_Buy", "tb_SoftCode", "SN-0001");
            string saved = SavedSn();
            Assert.NotEqual("", saved);
            // The saved value is non-empty but does not contain the typed serial, so the form
            // stores it in transformed form.
            Assert.DoesNotContain("SN-0001", saved);
            Assert.Equal("未能获取到许可", Assert.Single(shown)[0]);
            // After the refused request, the same form instance has cleared FirstFlag and switched
            // its title, price label and button to the purchase texts.
            Assert.False(form.FirstFlag);
            Assert.Equal("系统检测到您尚未取得云盾使用特权！", form.Controls["labelTitle"].Text);
            Assert.True(form.Controls["labelPrice"].Visible);
            Assert.Equal("立即购买", form.Controls["btn_Buy"].Text);
        }

        [Fact]
        public void PurchaseModeAsksForTheSerial()
        {
            var form = new AccessCheckForm(0);
            Assert.Equal("残忍拒绝", form.Controls["btn_Exit"].Text);
            var shown = Click(form, "btn_Buy");
            Assert.Equal(new[] { "金蝶提示", "请输入K/3 Cloud 产品序列号！" }, Assert.Single(shown));
        }

        [Fact]
        public void ActivationAsksForBothCodesThenIsRefused()
        {
            Assert.Equal("请输入K/3 Cloud软件特征码！", Assert.Single(Click(new ActiveForm(), "button1"))[1]);
            Assert.Equal("请输入激活码！", Assert.Single(Click(new ActiveForm(), "button1", "textBox1", "FEATURE"))[1]);
            var shown = Assert.Single(Click(new ActiveForm(), "button1", "textBox1", "FEATURE", "textBox2", "ACTIVE"));
            // The third click's outcome depends on the machine. With a network the request is sent
            // and refused; without one the form stops at its network check.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                Assert.Equal("激活失败", shown[0]);
                Assert.Equal("许可门户不可用，请求被拒绝。", shown[1]);
            }
            else
            {
                Assert.Equal("软件激活需连接网络，请确认是否已连接网络！", shown[1]);
            }
        }
    }
}
