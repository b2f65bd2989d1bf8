/*
 * Password dialog that checks the typed text against the "password" entry in Config\login.conf and
 * reports the outcome through the public result flag.
 */
using System.Windows;

namespace DrateVan.ucControl
{
    /// <summary>
    /// ModifyLogin.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyLogin : Window
    {
        /// <summary>
        /// Stays false unless enter_Click finds a match; callers read it after the window closes.
        /// </summary>
        public bool result = false;
        public ModifyLogin()
        {
            InitializeComponent();
        }

        private void enter_Click(object sender, RoutedEventArgs e)
        {
            // 工程师密码放在 Config\login.conf 中，不写在程序里；文件不存在时不能进入
            Configuration login = Configuration.Read("Config\\login.conf");
            // A null configuration is rejected, just like a wrong password.
            if (login != null && password.Text == login.GetString("password"))
            {
                result = true;
                this.Close();
                return;
            }
            result = false;
            errorTip.Text = "Password error !";
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            // Closing here leaves result unchanged.
            this.Close();
        }
    }
}
