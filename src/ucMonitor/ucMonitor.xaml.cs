/*
 * Loads the markup, then makes a new ucMonitorViewModel its DataContext, so each placed control
 * gets its own view model and its own messenger registrations.
 */
using System.Windows;
using System.Windows.Controls;
using DrateVan.ucMonitor;
using Telerik.Windows.Controls;
using DrateVan.RS232Class;
using GalaSoft.MvvmLight.Messaging;
namespace DrateVan.ucMonitor
{
    /// <summary>
    /// 实时状态监控的用户控件。包括频率、脉宽、温度、报警信息等。
    /// </summary>
    public partial class ucMonitor : UserControl
    {
        #region 构造函数
        public ucMonitor()
        {
            InitializeComponent();
            this.DataContext = new ucMonitorViewModel();
        }
        #endregion
    }
}
