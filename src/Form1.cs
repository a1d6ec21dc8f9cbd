/*
 * Hosts an embedded web browser on the store's home page, with a menu for home, back, refresh and
 * an ad-donation action. After the form loads, and again on each donation click, a loading window
 * appears while a worker thread advances its progress bar and then requests the ads URL. If the
 * response contains "success", a counter kept in a text file is incremented and reported. In both
 * outcomes the browser then navigates home, and every update to the loading window from the worker
 * goes through Invoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Threading;

namespace appstore1._03
{
    // 主程序：WebBrowser加载主页，菜单支持主页/返回/刷新/广告捐赠
    public class MainForm : Form
    {
        private const string HomeUrl = "http://wm.store.example";
        private const string AdsUrl = "http://wm.store.example/ads.php";
        /// <summary>
        /// The count is stored as plain decimal text and replaced on each successful request.
        /// </summary>
        private const string DonationFile = "\\My Documents\\donation_count.txt";
        private WebBrowser webBrowser;
        private MainMenu mainMenu;
        private MenuItem menuHome;
        private MenuItem menuBack;
        private MenuItem menuRefresh;
        private MenuItem menuDonate;
        public MainForm()
        {
            InitializeComponent();

            this.Load += MainForm_Load;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // 主窗体显示后自动显示LoadingForm
            this.BeginInvoke(new Action(() => {
                // Queued onto the UI thread's message loop, so it runs only after the Load handler
                // has returned.
                ShowAdsLoading();
            }));
        }

        private void ShowAdsLoading()
        {
            LoadingForm loading = new LoadingForm();
            loading.Show();
            // The worker keeps the UI thread free during the sleeps and the blocking HTTP request.
            Thread t = new Thread(() => {
                // 进度条每100毫秒前进2%，约5秒到100%
                for (int i = 0; i <= 50; i++) {
                    // The loop sends 0, 2, 4 … 100. Invoke waits until UpdateProgress has run, so
                    // the captured i is read before the loop moves on.
                    loading.Invoke(new Action(() => loading.UpdateProgress(i * 2)));
                    Thread.Sleep(100);
                }
                // This is an empty string on any failure, and that leads to the failure message
                // below.
                string result = FetchAdsResult();
                loading.Invoke(new Action(() => {
                    loading.Close();
                    // The check is a case-insensitive substring match, so a body such as "Success:
                    // ok" counts.
                    if (result.ToLower().Contains("success")) {
                        int count = GetDonationCount() + 1;
                        SetDonationCount(count);
                        // For example, a third success gives 0.003, which is shown as "0.003".
                        double money = 0.001 * count;
                        MessageBox.Show("温馨提示：这是您的第" + count + "次广告捐赠，非常感谢您对本站的贡献，欢迎下次再来！\n您已经为网站创收了" + money.ToString("F3") + "美金", "感谢您的捐赠");
                    } else {
                        MessageBox.Show("广告加载失败。", "错误");
                    }
                    // The modal message box must be dismissed first, and then the browser returns
                    // to the home page on the UI thread.
                    webBrowser.Navigate(new Uri(HomeUrl));
                }));
            });
            t.Start();
        }

        private string FetchAdsResult()
        {
            try {
                // Any exception here is swallowed by the catch below, including the WebException
                // that GetResponse raises for an error HTTP status.
                var req = (HttpWebRequest)WebRequest.Create(AdsUrl);
                req.Method = "GET";
                using (var resp = (HttpWebResponse)req.GetResponse())
                using (var sr = new StreamReader(resp.GetResponseStream())) {
                    return sr.ReadToEnd();
                }
            } catch {
                return "";
            }
        }

        /// <summary>
        /// A missing file, a failed read or non-numeric content gives 0, so the next success writes
        /// 1.
        /// </summary>
        private int GetDonationCount()
        {
            int count = 0;
            if (File.Exists(DonationFile)) {
                try {
                    StreamReader sr = new StreamReader(DonationFile);
                    string text = sr.ReadToEnd();
                    sr.Close();
                    count = int.Parse(text);
                } catch { count = 0; }
            }
            return count;
        }

        private void SetDonationCount(int count)
        {
            try {
                // With append set to false the file is overwritten and holds only the latest
                // count. A failed write is ignored, so the count does not advance.
                StreamWriter sw = new StreamWriter(DonationFile, false);
                sw.Write(count.ToString());
                sw.Close();
            } catch { }
        }

        private void menuHome_Click(object sender, EventArgs e)
        {
            webBrowser.Navigate(new Uri(HomeUrl));
        }
        private void menuBack_Click(object sender, EventArgs e)
        {
            // On the first page there is no history, so a notice is shown instead of going back.
            if (webBrowser.CanGoBack)
                webBrowser.GoBack();
            else
                MessageBox.Show("没有上一页了。", "提示");
        }
        private void menuRefresh_Click(object sender, EventArgs e)
        {
            webBrowser.Refresh();
        }
        private void menuDonate_Click(object sender, EventArgs e)
        {
            ShowAdsLoading();
        }
        /// <summary>
        /// The browser fills the client area, script error dialogs are suppressed, and the four
        /// menu items are wired to their handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.webBrowser = new WebBrowser();
            this.mainMenu = new MainMenu();
            this.menuHome = new MenuItem();
            this.menuBack = new MenuItem();
            this.menuRefresh = new MenuItem();
            this.menuDonate = new MenuItem();
            this.Text = "应用市场";
            this.ClientSize = new Size(240, 320);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.ScriptErrorsSuppressed = true;
            this.menuHome.Text = "主页";
            this.menuHome.Click += menuHome_Click;
            this.menuBack.Text = "返回";
            this.menuBack.Click += menuBack_Click;
            this.menuRefresh.Text = "刷新";
            this.menuRefresh.Click += menuRefresh_Click;
            this.menuDonate.Text = "广告捐赠";
            this.menuDonate.Click += menuDonate_Click;
            this.mainMenu.MenuItems.Add(this.menuHome);
            this.mainMenu.MenuItems.Add(this.menuBack);
            this.mainMenu.MenuItems.Add(this.menuRefresh);
            this.mainMenu.MenuItems.Add(this.menuDonate);
            this.Menu = this.mainMenu;
            this.Controls.Add(this.webBrowser);
        }
    }
}
