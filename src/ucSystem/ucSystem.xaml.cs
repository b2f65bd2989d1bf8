/*
 * Code-behind for the system page. Its Excel button gathers the serial number and the default
 * parameters from the control page's view model into a one-row table, then hands it to ExcelClass
 * along with the row number from ExcelClass.ExcelRowNum.
 */
using DrateVan.Common;
using DrateVan.ucControl;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace DrateVan.ucSystem
{
    /// <summary>
    /// ucSystem.xaml 的交互逻辑
    /// </summary>
    public partial class ucSystem : UserControl
    {
        public bool key_flag = false;

        public ucSystem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 把本机的默认参数写入 Excel，一台激光器一行
        /// </summary>
        private void BtnExcel_Click(object sender, RoutedEventArgs e)
        {
            // DataContext must be a ucSystemViewModel, or this cast throws.
            ucControlViewModel vm = ((ucSystemViewModel)DataContext).ControlViewModel;
            DataTable dt = new DataTable();
            foreach (string name in new[] { "Date", "SN", "DefFreq", "DefPulseWidth", "DefSim1", "lockPower", "redPower" })
            {
                dt.Columns.Add(name);
            }
            dt.Rows.Add(DateTime.Now.ToString("yyyy/MM/dd"), vm.Sn, vm.DefFreq, vm.DefPulseWidth, vm.DefSim1, vm.lockPower, vm.redPower);
            ExcelClass.DataTableToExcel(dt, ExcelClass.ExcelRowNum());
        }
    }
}
