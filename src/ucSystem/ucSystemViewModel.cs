/*
 * View model of the system page; it holds the control page's view model and two enable flags for
 * the view. Its constructor subscribes to the control view model, so the static SN field follows
 * every change of Sn. McuVersion and SN are static, so all instances share them.
 */
using DrateVan.ucControl;
using Telerik.Windows.Controls;

namespace DrateVan.ucSystem
{
    /// <summary>
    /// 系统设置页的视图模型，页面操作经由控制页的视图模型完成。
    /// </summary>
    public class ucSystemViewModel : ViewModelBase
    {
        #region 成员

        /// <summary>
        /// 主控固件版本
        /// </summary>
        public static string McuVersion;

        /// <summary>
        /// 激光器序列号，Excel 日志写在 Log\SN\ 下
        /// </summary>
        public static string SN;

        public ucControlViewModel ControlViewModel { get; private set; }

        private bool sys_is_enabled;
        public bool SYS_IS_Enabled
        {
            get { return sys_is_enabled; }
            set
            {
                // Equal values raise no PropertyChanged, so bindings are not refreshed for
                // nothing.
                if (value != sys_is_enabled)
                {
                    sys_is_enabled = value;
                    this.OnPropertyChanged(() => SYS_IS_Enabled);
                }
            }
        }

        private bool sysa_is_enable;
        public bool SYSA_IS_Enabled
        {
            get { return sysa_is_enable; }
            set
            {
                if (value != sysa_is_enable)
                {
                    sysa_is_enable = value;
                    this.OnPropertyChanged(() => SYSA_IS_Enabled);
                }
            }
        }

        #endregion

        #region 初始化

        public ucSystemViewModel(ucControlViewModel controlViewModel)
        {
            ControlViewModel = controlViewModel;
            // SN 跟随控制页读到的序列号（命令 63）
            controlViewModel.PropertyChanged += (sender, e) =>
            {
                // The handler stays attached for the control view model's lifetime and reacts only
                // to the Sn property name.
                if (e.PropertyName == "Sn")
                {
                    SN = controlViewModel.Sn;
                }
            };
        }

        #endregion
    }
}
