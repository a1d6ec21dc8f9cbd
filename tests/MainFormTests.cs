/*
 * Runs MainForm on its own STA thread, as a program would, while a local HttpListener set as the
 * default web proxy answers each outgoing web request from a queue of prepared bodies. Each test
 * queues bodies, starts the form, clicks menu items and then reads dialog captions by polling the
 * open forms. The constructor sets up the proxy and a fresh working directory before any test
 * runs. Dispose closes the form and restores the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace appstore1._03.Tests
{
    // 按Program的方式启动MainForm，广告请求经代理由本机HttpListener应答
    public class MainFormTests : IDisposable
    {
        private const string CountFile = "\\My Documents\\donation_count.txt";
        private readonly HttpListener listener = new HttpListener();
        private readonly Queue<string> answers = new Queue<string>();
        private readonly string oldDir = Directory.GetCurrentDirectory();
        private MainForm form;

        public MainFormTests()
        {
            // Binding port 0 lets the system choose a free port, which is read and then released
            // so that HttpListener can bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // 经代理的请求主机名是wm.store.example，故不限主机名
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            // Requests that use the default proxy now reach this listener, whatever host they
            // name.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            new Thread(Serve) { IsBackground = true }.Start();
            // Each test gets a new random temporary directory as its working directory, and
            // Dispose restores the old one.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            // Close must run on the UI thread, so it goes through Invoke; closing the form ends
            // Application.Run on that thread.
            form.Invoke(new Action(() => form.Close()));
            listener.Close();
            Directory.SetCurrentDirectory(oldDir);
        }

        // 依次应答：null为500错误
        private void Serve()
        {
            while (listener.IsListening) {
                HttpListenerContext ctx;
                // GetContext throws once Dispose closes the listener, and that ends the loop.
                try { ctx = listener.GetContext(); } catch { return; }
                string body;
                // Bodies are used in order, and an empty queue also gives a 500. For example,
                // Start("failed", null) answers the first request with "failed" and the second
                // with a 500.
                lock (answers) body = answers.Count > 0 ? answers.Dequeue() : null;
                if (body == null) {
                    ctx.Response.StatusCode = 500;
                } else {
                    byte[] data = Encoding.UTF8.GetBytes(body);
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                }
                ctx.Response.Close();
            }
        }

        private void Start(params string[] bodies)
        {
            // Bodies are queued before the form starts, so requests made while it loads find them.
            foreach (string b in bodies) answers.Enqueue(b);
            var shown = new ManualResetEvent(false);
            var ui = new Thread(() => {
                form = new MainForm();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            // Waits up to 10 seconds for Shown. The form field is set only on the UI thread, so it
            // can be used safely after this wait.
            Assert.True(shown.WaitOne(10000));
        }

        private void Click(int index)
        {
            // BeginInvoke keeps the test thread free while a modal dialog opened by the click
            // runs.
            form.BeginInvoke(new Action(() => form.Menu.MenuItems[index].PerformClick()));
        }

        // 等待对话框出现，读取标题并关闭
        private string NextDialog()
        {
            // Polls every 100 ms, up to 300 times (about 30 seconds). On timeout it returns a
            // fixed caption, so the assertion fails with a readable value.
            for (int i = 0; i < 300; i++) {
                Thread.Sleep(100);
                string caption = (string)form.Invoke(new Func<string>(() => {
                    Form dialog = Application.OpenForms.Cast<Form>()
                        .FirstOrDefault(f => !(f is MainForm) && !(f is LoadingForm));
                    if (dialog == null) return null;
                    dialog.Close();
                    return dialog.Text;
                }));
                if (caption != null) return caption;
            }
            return "没有对话框";
        }

        [Fact]
        public void DonationOnStartAndFromMenuCountsTwice()
        {
            Start("ok: success", "success");
            Assert.Equal("感谢您的捐赠", NextDialog());
            Click(3);
            Assert.Equal("感谢您的捐赠", NextDialog());
            // The startup donation and the menu donation each add one, so the count is 2.
            Assert.Equal("2", File.ReadAllText(CountFile));
        }

        [Fact]
        public void FailedAdShowsErrorAndKeepsNoCount()
        {
            Start("failed", null);
            Assert.Equal("错误", NextDialog());
            Click(3);
            Assert.Equal("错误", NextDialog());
            Assert.False(File.Exists(CountFile));
        }

        [Fact]
        public void SuccessInAnyCaseCountsAndBadCountFileStartsAgain()
        {
            // The count file holds a non-numeric value, and after one success the test expects
            // "1".
            File.WriteAllText(CountFile, "abc");
            Start("SUCCESS");
            Assert.Equal("感谢您的捐赠", NextDialog());
            Assert.Equal("1", File.ReadAllText(CountFile));
        }

        [Fact]
        public void BackWithoutHistoryShowsHint()
        {
            Start("success");
            Assert.Equal("感谢您的捐赠", NextDialog());
            Click(1);
            Assert.Equal("提示", NextDialog());
        }
    }
}
