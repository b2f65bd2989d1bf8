/*
 * Shows a rolling log grid and appends each log entry to an Excel log. Entries arrive as LogData
 * messages through the MVVM Light Messenger under the token "LogSend". They are marshalled to the
 * UI thread and passed to Insert. Insert maps the module and log-type enums to display labels,
 * adds a numbered and timestamped row, trims the table to the newest 100 rows, and scrolls to the
 * end. It then writes the entry through ExcelClass with the serial number from
 * ucSystemViewModel.SN.
 */
using DrateVan.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrateVan.ucLogger
{
    /// <summary>
    /// MyLogger.xaml 的交互逻辑
    /// </summary>
    public partial class MyLogger : UserControl
    {
        public string LaserSNExcel
        {
            get { return (string)GetValue(LaserSNExcelProperty); }
            set { SetValue(LaserSNExcelProperty, value); }
        }
        /// <summary>
        /// Registered with a null default value.
        /// </summary>
        public static readonly DependencyProperty LaserSNExcelProperty =
            DependencyProperty.Register("LaserSNExcel", typeof(string), typeof(MyLogger), new PropertyMetadata(null));

        /// <summary>
        /// Every inserted entry is also passed to this instance's Update_Log.
        /// </summary>
        ExcelClass excel = new ExcelClass();

        /// <summary>
        /// Built once by InitSource and given to the grid as its DataContext. Insert does nothing
        /// while this is null.
        /// </summary>
        System.Data.DataTable table;
        //the flag of "Is there some information in my datagrid"
        public bool isWriting = false;
        /// <summary>
        /// rows count
        /// </summary>
        int index = 0;

         public MyLogger()
        {
            InitializeComponent();

            // The table must exist before the Messenger registration, or the first message could
            // reach Insert with a null table.
            InitSource();

            // Only messages sent with the same "LogSend" token reach this handler.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<LogData>(this, "LogSend", Log_Data_processing);

        }

        private void Log_Data_processing(LogData obj)
        {
            // Invoke is synchronous, so the sending thread waits until the row is added on the UI
            // thread that owns the grid.
            Dispatcher.Invoke(() =>
            {
                this.Insert(obj.moduleNum,obj.LogType,obj.key,obj.Value);
            });
        }

        private void InitSource()
        {
            System.Data.DataColumn col_index = new System.Data.DataColumn();
            // ReadOnly stops later edits to stored values, including edits from the grid. Rows.Add
            // can still fill these columns in new rows.
            col_index.ReadOnly = true;
            col_index.Caption = "NO.";
            col_index.ColumnName = "Index";
            col_index.DataType = typeof(int);

            System.Data.DataColumn col_date = new System.Data.DataColumn();
            col_date.ReadOnly = true;
            col_date.Caption = "Local Date";
            col_date.ColumnName = "Date";
            col_date.DataType = typeof(string);

            System.Data.DataColumn col_time = new System.Data.DataColumn();
            col_time.ReadOnly = true;
            col_time.Caption = "L-TM";
            col_time.ColumnName = "Time";
            col_time.DataType = typeof(string);

            System.Data.DataColumn col_Mod = new System.Data.DataColumn();
            col_Mod.ReadOnly = true;
            col_Mod.Caption = "Mod";
            col_Mod.ColumnName = "Mod";
            col_Mod.DataType = typeof(string);

            System.Data.DataColumn col_Type = new System.Data.DataColumn();
            col_Type.ReadOnly = true;
            col_Type.Caption = "Type";
            col_Type.ColumnName = "Type";
            col_Type.DataType = typeof(string);

            System.Data.DataColumn col_Key = new System.Data.DataColumn();
            col_Key.ReadOnly = true;
            col_Key.Caption = "Key";
            col_Key.ColumnName = "Key";
            col_Key.DataType = typeof(string);

            System.Data.DataColumn col_Value = new System.Data.DataColumn();
            col_Value.ReadOnly = true;
            col_Value.Caption = "Value";
            col_Value.ColumnName = "Value";
            col_Value.DataType = typeof(string);

            table = new System.Data.DataTable();
            table.Columns.Add(col_index);
            table.Columns.Add(col_date);
            table.Columns.Add(col_time);
            table.Columns.Add(col_Mod);
            table.Columns.Add(col_Type);
            table.Columns.Add(col_Key);
            table.Columns.Add(col_Value);

            dataGrid1.DataContext = table;
            // Alternating rows get an opaque light grey background.
            dataGrid1.AlternatingRowBackground = new SolidColorBrush(Color.FromArgb(0xff, 0xd5, 0xd5, 0xd5));
        }

        /// <summary>
        /// write logs and save to excel
        /// </summary>
        public void Insert(ModuleNum ModuleNum, LogType _LogType, string key, string value)
        {
            if (table != null)
            {
                isWriting = true;
                DateTime NowTime = System.DateTime.Now;
                string mod = "";
                // A module value not listed below leaves the label empty.
                switch (ModuleNum)
                {
                    case ModuleNum.MainBoard:
                        mod = "主控板";
                        break;
                    case ModuleNum.BranchModule1:
                        mod = "模块1";
                        break;
                    case ModuleNum.BranchModule2:
                        mod = "模块2";
                        break;
                    case ModuleNum.BranchModule3:
                        mod = "模块3";
                        break;
                }

                string type = "";
                // Likewise, an unlisted log type gives an empty Type cell.
                switch (_LogType)
                {
                    case LogType.Alarm:
                        type = "报警";
                        break;
                    case LogType.ClearAlarm:
                        type = "异常清除";
                        break;
                    case LogType.Setting:
                        type = "设置";
                        break;
                    case LogType.State_Feedback:
                        type = "状态反馈";
                        break;
                    case LogType.Warning:
                        type = "预警";
                        break;
                }
                //add datas to table
                table.Rows.Add(index += 1,
                    NowTime.ToString("yyyy/MM/dd"),
                    NowTime.ToString("HH:mm:ss"),
                    mod,type,key,value);

                //remove the first line when there is more then 100 lines
                while(table.Rows.Count>100)
                {
                    table.Rows.RemoveAt(0);
                }


                // Always true right after an add. The lookup assumes grid items match table rows
                // one to one, so the last row is the newest entry.
                if (table.Rows.Count > 0)//自动滚动
                {
                    dataGrid1.ScrollIntoView(dataGrid1.Items[table.Rows.Count - 1]);//滚到新出现的数据在界面最下面
                }
                // The Excel record gets the mapped module label but the raw LogType enum, not its
                // display label.
                excel.Update_Log(ucSystem.ucSystemViewModel.SN, mod, _LogType, key, value);
                // isWriting is true only during an Insert call, which runs on the UI thread.
                isWriting = false;
            }
        }
    }
}
