/*
 * Starts the message loop with the main form, and closing that form ends the application.
 */
using System.Windows.Forms;

namespace appstore1._03
{
    // 程序入口点，直接启动MainForm主程序
    static class Program
    {
        [System.STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
