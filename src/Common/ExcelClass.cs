/*
 * Keeps a daily Excel log per serial number and adds single data rows to one shared workbook,
 * using NPOI. Update_Log first calls Init_Log. Init_Log builds nested folders for serial, year and
 * month, and points the shared fileName field at a dated .xls file. CheckFile then makes sure that
 * file has a "Log" sheet with a header row. Update_Log then reloads the file, appends one colored
 * row and writes the whole workbook back. The static ExcelRowNum and DataTableToExcel work on the
 * file named by ExcelSYSpath instead: one reports its last row index, the other writes a
 * DataTable's first row after that index or over a row with the same serial number.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Data;
using System.IO;
using System.Windows;

namespace DrateVan.Common
{
    public class ExcelClass
    {
        /// <summary>
        /// Path of the current log workbook. Init_Log sets it and CheckFile may rename it, and
        /// Update_Log reads it afterwards, so it only holds a usable path once Init_Log has run.
        /// </summary>
        private string fileName = null;
        /// <summary>
        /// Sheet that CheckFile creates or reuses and that Update_Log appends rows to.
        /// </summary>
        private string table_English = "Log";

        /// <summary>
        /// Relative path of the workbook used by the static methods; whether it contains .xlsx or
        /// .xls decides which NPOI workbook class is used.
        /// </summary>
        public static string ExcelSYSpath = "myxls.xls";
        /// <summary>
        /// Creates each missing folder level and then names the file after today. The month folder
        /// uses Month.ToString() without padding, while the file name uses the "yyyy MM dd" pattern
        /// with spaces, so month 3 gives a folder named 3 but 03 inside the file name.
        /// </summary>
        public void Init_Log(string MainSN)
        {
            #region 对日志的初始化
            string westdatafile = "Log\\";
            if (!Directory.Exists(westdatafile))//如果不存在则创建文件夹
            {
                Directory.CreateDirectory(westdatafile);
            }
            DateTime nowdate = DateTime.Now;

            string SNlog = westdatafile + "//" + MainSN;
            if (!Directory.Exists(SNlog))//如果不存在则创建文件夹
            {
                Directory.CreateDirectory(SNlog);
            }
            string year = SNlog + "//" + nowdate.Year.ToString();
            if (!Directory.Exists(year))//如果不存在则创建文件夹
            {
                Directory.CreateDirectory(year);
            }

            string month = year + "//" + nowdate.Month.ToString();
            if (!Directory.Exists(month))//如果不存在则创建文件夹
            {
                Directory.CreateDirectory(month);
            }
            fileName = month + "//" + nowdate.ToString("yyyy" + " " + "MM" + " " + "dd") + ".xls";

            // CheckFile must run after fileName is set. It can also change fileName, and
            // Update_Log then opens whichever name it settled on.
            CheckFile();
            #endregion
        }

        /// <summary>
        /// Ensures the file at fileName exists with a Log sheet and a header. It picks XSSF for
        /// names containing .xlsx and HSSF for .xls; .xlsx is tested first because such a name also
        /// contains .xls. A name matching neither leaves workbook null.
        /// </summary>
        private void CheckFile()
        {
            bool fileExist = File.Exists(fileName);
            IWorkbook workbook = null;
            if (fileExist)
            {
                FileStream file;
                try
                {
                    file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                }
                catch (Exception ex)
                {
                    // If the file cannot even be opened for reading, the error is shown and the
                    // application is asked to shut down. Shutdown does not stop this method, so
                    // the return ends the work here.
                    MessageBox.Show(ex.Message);
                    Application.Current.Shutdown();
                    return;
                }
                try
                {
                    if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                    {
                        workbook = new XSSFWorkbook(file);
                    }
                    else if (fileName.IndexOf(".xls") > 0) // 2003版本
                    {
                        workbook = new HSSFWorkbook(file);
                    }
                }
                catch (Exception ex)
                {
                    // When the existing file cannot be parsed, the user is warned that an
                    // encryption system on the PC may have encrypted the log, and an empty
                    // workbook is started under a new name instead.
                    MessageBox.Show(ex.Message + "\n\n可能原因：  PC 存在加密系统，日志文件被加密！\n软件将自动以当前时间为名新建日志！", "日志文件读取失败！", MessageBoxButton.OK, MessageBoxImage.Warning);
                    int idot = fileName.LastIndexOf('.');
                    string namedot = fileName.Substring(idot);
                    string sta = DateTime.Now.ToString(" HH" + " " + "mm" + " " + "ss");
                    // sta begins with a space, so at 14:07:09 a file X.xls becomes X 14 07 09.xls,
                    // and the original file is left untouched.
                    fileName = fileName.Substring(0, idot) + sta + namedot;
                    if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                    {
                        workbook = new XSSFWorkbook();
                    }
                    else if (fileName.IndexOf(".xls") > 0) // 2003版本
                    {
                        workbook = new HSSFWorkbook();
                    }
                }
                // The read stream is closed here in both the parsed and the fallback case, before
                // the workbook is written to the possibly renamed path.
                file.Close();
            }
            else
            {
                if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                {
                    workbook = new XSSFWorkbook();
                }
                else if (fileName.IndexOf(".xls") > 0) // 2003版本
                {
                    workbook = new HSSFWorkbook();
                }
            }

            try
            {
                // Only a sheet with no rows gets the header, so running CheckFile on every
                // Update_Log call never adds a second header row.
                ISheet sheet = workbook.GetSheet(table_English);
                if (sheet == null)
                {
                    sheet = workbook.CreateSheet(table_English);
                }

                int row_cout = sheet.PhysicalNumberOfRows;
                if (row_cout == 0)
                {
                    // 表头样式只在新建表头时创建一次，样式数有上限
                    ICellStyle style = workbook.CreateCellStyle();
                    IFont font = workbook.CreateFont();
                    font.Boldweight = short.MaxValue;
                    // FontHeight is in twentieths of a point, so 12 * 20 gives a 12-point font.
                    font.FontHeight = 12 * 20;
                    style.SetFont(font);
                    Add_Row(sheet, style, "本地日期", "本地时间", "模块", "类型", "键", "值");
                    // Widths are in 1/256 of a character: 15 characters each for date, time,
                    // module and type, 30 for key and 40 for value.
                    sheet.SetColumnWidth(0, 15 * 256);
                    sheet.SetColumnWidth(1, 15 * 256);
                    sheet.SetColumnWidth(2, 15 * 256);
                    sheet.SetColumnWidth(3, 15 * 256);
                    sheet.SetColumnWidth(4, 30 * 256);
                    sheet.SetColumnWidth(5, 40 * 256);
                    sheet.CreateFreezePane(0, 1);// 冻结首行
                }
                // The workbook is written back on every call, including when the header already
                // existed.
                using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    workbook.Write(fs);
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Appends one row after the existing ones, writing every value as text through ToString
        /// and giving every cell the style when one is passed. With rows numbered from 0 and no
        /// gaps, the physical row count is the next free index: a header plus 3 entries gives index
        /// 4.
        /// </summary>
        private void Add_Row(ISheet sheet, ICellStyle style, params object[] values)
        {
            if (values != null)
            {
                int rowIndex = sheet.PhysicalNumberOfRows;
                IRow row = sheet.CreateRow(rowIndex);
                for (int i = 0; i < values.Length; i++)
                {
                    row.CreateCell(i).SetCellValue(values[i].ToString());
                    if (style != null) row.Cells[i].CellStyle = style;
                }
            }
        }

        /// <summary>
        /// Does nothing for a null or empty serial number. Otherwise Init_Log prepares today's
        /// file, and the workbook is loaded and its read stream closed before the row is added, so
        /// the same path can then be opened for writing. Exceptions from loading through writing
        /// are caught and ignored.
        /// </summary>
        public void Update_Log(string MainSN, string mod, LogType type, object key, object value)
        {
            if (MainSN != null && MainSN.Length > 0)
            {
                Init_Log(MainSN);
                try
                {
                    IWorkbook workbook = null;
                    using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                            {
                                workbook = new XSSFWorkbook(file);
                            }
                            else if (fileName.IndexOf(".xls") > 0) // 2003版本
                            {
                                workbook = new HSSFWorkbook(file);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A file that cannot be parsed means this entry is not written.
                            return;
                        }
                    }
                    ISheet sheet = workbook.GetSheet(table_English);

                    DateTime d = DateTime.Now;
                    // Types not matched below are written under their enum name.
                    string str_type = type.ToString();
                    switch (type)
                    {
                        case LogType.Alarm:
                            str_type = "报警";
                            break;
                        case LogType.ClearAlarm:
                            str_type = "异常清除";
                            break;
                        case LogType.Setting:
                            str_type = "设置";
                            break;
                        case LogType.State_Feedback:
                            str_type = "状态反馈";
                            break;
                        case LogType.Warning:
                            str_type = "预警";
                            break;
                        default:
                            break;
                    }

                    // 同一颜色的样式只创建一次，之后复用，样式数有上限
                    ICellStyle style = null;
                    // Reuses the first existing solid-fill style with this type's color, so each
                    // color gets one style per workbook; the loop condition stops as soon as one
                    // is found.
                    for (int i = 0; i < workbook.NumCellStyles && style == null; i++)
                    {
                        ICellStyle s = workbook.GetCellStyleAt(i);
                        if (s.FillPattern == FillPattern.SolidForeground && s.FillForegroundColor == GetColor(type).Value)
                        {
                            style = s;
                        }
                    }
                    if (style == null)
                    {
                        style = workbook.CreateCellStyle();
                        style.FillForegroundColor = GetColor(type).Value;
                        style.FillPattern = FillPattern.SolidForeground;
                    }
                    // The columns follow the header written by CheckFile: date, time, module, type
                    // text, key and value.
                    Add_Row(sheet, style, d.ToString("yyyy/MM/dd"), d.ToString("HH:mm:ss"), mod, str_type, key, value);

                    using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        workbook.Write(fs);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Maps each of the five listed log types to an NPOI indexed color number used as the row
        /// fill; any other type gives null.
        /// </summary>
        private short? GetColor(LogType type)
        {
            short? cl = null;
            switch (type)
            {
                case LogType.Alarm:
                    cl = 10;
                    break;
                case LogType.Warning:
                    cl = 52;
                    break;
                case LogType.ClearAlarm:
                    cl = 24;
                    break;
                case LogType.Setting:
                    cl = 44;
                    break;
                case LogType.State_Feedback:
                    cl = 31;
                    break;

            }
            return cl;
        }

        //--抽入DataTable数据到Excel中
        /// <summary>
        /// 抽入DataTable数据到Excel.xls，Excel不能打开
        /// </summary>
        /// <param name="dt">需要生成Excel的DataTable数据流</param>
        /// <returns>true/false是否成功</returns>
        public static bool DataTableToExcel(DataTable dt,int rowNum)
        {
            // Only the first row of dt is written. A null or empty table, a declined overwrite and
            // any exception all give false.
            bool result = false;
            
                IWorkbook workbook=null;
                FileStream fs = null;
                IRow row = null;
                ISheet sheet = null;
                // row1 is the index after which the new row goes. A negative rowNum is clamped to
                // 0, so in the new-workbook case the data lands at row 1, under the header.
                int row1 = rowNum < 0 ? 0 : rowNum;

            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    int columnCount = dt.Columns.Count;

                    workbook = new HSSFWorkbook();

                    // A rowNum below 1 builds a fresh HSSF workbook whose header holds the column
                    // names. Otherwise the existing file is loaded and rows 0 to rowNum are
                    // searched for a duplicate.
                    if (rowNum < 1)
                    {
                        sheet = workbook.CreateSheet("Sheet0");
                        row = sheet.CreateRow(0);
                        for (int i = 0; i < columnCount; i++)
                        {
                            row.CreateCell(i).SetCellValue(dt.Columns[i].ColumnName);
                        }
                    }
                    else
                    {
                        // The file is loaded here and its stream closed on leaving the using
                        // block, before the final write opens the same path again.
                        using (fs = File.OpenRead(ExcelSYSpath))
                        {
                            if (ExcelSYSpath.IndexOf(".xlsx") > 0) // 2007版本
                            {
                                workbook = new XSSFWorkbook(fs);
                            }
                            else if (ExcelSYSpath.IndexOf(".xls") > 0) // 2003版本
                            {
                                workbook = new HSSFWorkbook(fs);
                            }
                            sheet = workbook.GetSheetAt(0);
                        }
                        // Column 1 of the first data row is the value compared against column 1 of
                        // the existing rows.
                        string sn = dt.Rows[0][1].ToString();

                        for (int i = 0; i < rowNum + 1; i++)
                        {
                            if (sheet.GetRow(i).GetCell(1).StringCellValue == sn)
                            {
                                if (MessageBox.Show("有一个重复的SN,是否要覆盖", "提示", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    // i - 1 makes the CreateRow(row1 + 1) below target row i,
                                    // replacing the match. For example, a match at row 4 gives
                                    // row1 = 3, and row 4 is recreated.
                                    row1 = i - 1;
                                    break;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    // With no duplicate, row1 equals rowNum. When rowNum is the sheet's last row
                    // index, as ExcelRowNum returns, the row goes just after it.
                    row = sheet.CreateRow(row1 + 1);
                    for (int j = 0; j < columnCount; j++)
                    {
                        row.CreateCell(j).SetCellValue(dt.Rows[0][j].ToString());
                    }
                    // result becomes true only after Write returns without throwing.
                    using (fs = File.OpenWrite(ExcelSYSpath))
                    {
                        workbook.Write(fs);
                        result = true;
                    }
                }
                return result;
            }

            catch (Exception ex)
            {
                if (fs!=null)
                {
                    fs.Close();
                }
                return false;
            }
        }
        //--获取Excel文件的行数
        public static int ExcelRowNum()
        {
            // Returns the zero-based LastRowNum of the first sheet in ExcelSYSpath, so a header
            // plus 5 data rows gives 5. It returns -1 when the file is missing, when the name
            // matches neither extension, or when reading fails.
            FileStream fs=null;
            IWorkbook workbook=null;
            ISheet sheet = null;
           
            if (!File.Exists(ExcelSYSpath))
            {
                return -1;
            }

            try
            {
                using (fs = File.OpenRead(ExcelSYSpath))
                {
                    if (ExcelSYSpath.IndexOf(".xlsx") > 0) // 2007版本
                    {
                        workbook = new XSSFWorkbook(fs);
                    }
                    else if (ExcelSYSpath.IndexOf(".xls") > 0) // 2003版本
                    {
                        workbook = new HSSFWorkbook(fs);
                    }
                    if (workbook == null)
                    {
                        return -1;
                    }
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return sheet.LastRowNum;
                    }
                }
            }
            catch (Exception e)
            {
                if (fs!=null)
                {
                    fs.Close();
                }
               
                
                // The message tells the user the workbook may be open in Excel and asks them to
                // close it.
                MessageBox.Show("读Excel行数函数出了问题，可能Excel处于打开状态，请关闭！");
                return -1;
            }


        }
    }
}
