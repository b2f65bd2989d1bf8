/*
 * Shows alarm records as rows of a two-column table bound to the grid. Each RS232Receive message
 * whose command matches the alarm-record read adds a row, numbered from 1, holding its bytes as
 * dashed hex.
 */
using DrateVan.RS232Class;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Data;
using System.Windows.Controls;

namespace DrateVan.ucAlarm
{
    /// <summary>
    /// AlarmRecord.xaml 的交互逻辑：显示读取到的报警记录
    /// </summary>
    public partial class AlarmRecord : UserControl
    {
        public DataTable table = new DataTable();

        public AlarmRecord()
        {
            InitializeComponent();

            table.Columns.Add("index", typeof(int));
            table.Columns.Add("record", typeof(string));
            dataGrid1.DataContext = table;

            Messenger.Default.Register<RS232Data>(this, "RS232Receive", RS232_Data_processing);
        }

        /// <summary>
        /// 每帧报警记录加一行，在界面线程上写入
        /// </summary>
        private void RS232_Data_processing(RS232Data obj)
        {
            if (obj.IntCommand == MainWindow.C_ReadAlarmRecord)
            {
                string record = BitConverter.ToString(obj.ByteData);
                // Rows are added on the control's dispatcher thread because the table is bound to
                // the grid.
                Dispatcher.Invoke(() =>
                {
                    table.Rows.Add(table.Rows.Count + 1, record);
                });
            }
        }
    }
}
