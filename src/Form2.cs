/*
 * A progress dialog sized from the primary screen and centred on it, with a caption label above a
 * progress bar that runs from 0 to 100. The owner shows it, pushes values through UpdateProgress
 * and closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace appstore1._03
{
    // 广告加载时显示的进度条窗口，由主窗体更新进度并关闭
    public class LoadingForm : Form
    {
        private ProgressBar progressBar;
        private Label lblMessage;
        public LoadingForm()
        {
            this.Text = "";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow; // 固定工具窗口，边框不可调整
            this.ControlBox = false; // 禁用关闭、最大化、最小化按钮
            // 动态计算窗口宽度为全屏的70%，高度为全屏的12%，自动居中
            int screenWidth = Screen.PrimaryScreen.Bounds.Width;
            int screenHeight = Screen.PrimaryScreen.Bounds.Height;
            // For example, a 240×320 screen gives a 168×38 client area, because 38.4 is truncated
            // to 38.
            int formWidth = (int)(screenWidth * 0.7);
            int formHeight = (int)(screenHeight * 0.12);
            this.ClientSize = new Size(formWidth, formHeight);
            // Width and Height include the border, so it is the outer frame that is centred.
            this.Left = (screenWidth - this.Width) / 2;
            this.Top = (screenHeight - this.Height) / 2;

            lblMessage = new Label();
            lblMessage.Text = "Loading Ads earning money for...";
            lblMessage.Width = this.ClientSize.Width - 20;
            lblMessage.Height = 20;
            lblMessage.Top = 5;
            lblMessage.Left = (this.ClientSize.Width - lblMessage.Width) / 2;
            this.Controls.Add(lblMessage);

            progressBar = new ProgressBar();
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.Value = 0;
            progressBar.Width = this.ClientSize.Width - 20;
            progressBar.Height = 15;
            // The bar sits 10 pixels below the label, whose bottom edge is at 25.
            progressBar.Top = lblMessage.Bottom + 10;
            progressBar.Left = 10;
            this.Controls.Add(progressBar);
        }
        public void UpdateProgress(int value)
        {
            // Values are clamped because ProgressBar.Value throws if it is set outside
            // Minimum..Maximum.
            if (value < 0) value = 0;
            if (value > 100) value = 100;
            progressBar.Value = value;
            // The form repaints at once instead of waiting for the next paint message.
            this.Refresh();
        }
    }
}
