/*
 * Hosts the laser control window and owns its single serial link. It restores the port, baud rate,
 * language and window geometry from Config\default.conf at start-up and writes them back on exit.
 * Opening the port starts a background parse thread and a 500 ms timer that polls for the status
 * package, and outgoing payloads are wrapped as 0x24, payload, 0x2A before they are written.
 * Incoming bytes gather in receiveBuffer on the serial event thread, and either the 1024-byte rule
 * or the 20 ms check timer raises receive_thread_flag once the data ends with 0x2A. The handler
 * thread then snapshots and clears the buffer, splits it into frames and publishes each one as an
 * RS232Data message under the "RS232Receive" token, while Rs232_isSucceed results enable or
 * disable the rest of the window.
 */
using DrateVan.RS232Class;
using DrateVan.ucControl;
using DrateVan.ucMonitor;
using DrateVan.ucSystem;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls;
using System.Threading;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.IO.Ports;
using System.Text;


namespace DrateVan
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 命令字

        /// <summary>
        /// Command codes passed to mode_send.SendData: AutoSendDataTimer_Tick polls the status
        /// code, the system code is requested once after the port opens, and the alarm code goes
        /// out when the alarm tab is clicked or the language changes.
        /// </summary>
        public const ushort C_R_StatusPackage = 0x51;       // 激光器状态包
        public const ushort C_R_SystemPackage = 0x50;       // 系统控制信息包
        public const ushort C_ReadAlarmRecord = 0x52;       // 讀取報警記錄
        #endregion

        /// <summary>
        /// Its initial object is never locked, because ReceivedDataHandler swaps in receiveBuffer
        /// before its first lock.
        /// </summary>
        private static object objlock = new object();
        #region comport
        /// <summary>
        /// 波特率
        /// </summary>
        public string baudRate = "115200";                          // 默认波特率为115200
        /// <summary>
        /// 语言
        /// </summary>
        private ResourceDictionary langRd;
        /// <summary>
        /// Buffer size in bytes at which DataReceived schedules parsing at once, provided the last
        /// byte is the 0x2A frame tail; smaller batches wait for the check timer.
        /// </summary>
        private const int THRESH_VALUE = 1024;
        /// <summary>
        /// Check timer interval in milliseconds; InitCheckTimer builds a 20 ms TimeSpan from it.
        /// </summary>
        private const int TIMEOUT = 20;

        /// <summary>
        /// Base name of the dictionary loaded from language\&lt;name&gt;.xaml; it is written to the
        /// config on exit, and the value "en_us" also selects the English user manual.
        /// </summary>
        public static string langName = "DefaultLanguage";

        /// <summary>
        /// 配置
        /// </summary>
        private Configuration config = Configuration.Read("Config\\default.conf");

        /// <summary>
        /// Recreated on each successful OpenPort and aborted in ClosePort; it runs
        /// ReceivedDataHandler as a background thread.
        /// </summary>
        private Thread dataHandler;
        //接收处理线程开启标志位
        private bool receive_thread_flag = false;

        /// <summary>
        /// 接收缓冲区
        /// </summary>
        private List<byte> receiveBuffer = new List<byte>();
        List<byte> receiveBuffer1 = new List<byte>();
        /// <summary>
        /// 端口实例
        /// </summary>
        private SerialPort serialPort = new SerialPort();
        /// <summary>
        /// 端口状态机计时器
        /// </summary>
        private DispatcherTimer checkTimer = new DispatcherTimer();
        /// <summary>
        /// 数据自动发送计时器
        /// </summary>
        /// 
        public static DispatcherTimer autoSendDataTimer = new DispatcherTimer();    // 数据定时发送
        #endregion

        #region 创建的MVVM对象、使用的变量

        /// <summary>
        /// 串口的信息RS232类
        /// </summary>
        public static RS232_send mode_send = new RS232_send();
        /// <summary>
        /// Created in the constructor after InitCore, so it is still null while the start-up steps
        /// in InitCore run.
        /// </summary>
        public ucControlViewModel controlViewModel;
        private ucSystemViewModel systemViewModel;

        /// <summary>
        /// Last state applied by ViewIsable; it starts false, so an initial ViewIsable(false) sends
        /// nothing and leaves the view as it is.
        /// </summary>
        private bool isEnableflag;

        #endregion
        /// <summary>
        /// 初始化核心功能
        /// </summary>
        private void InitCore()
        {
            // FindPorts runs before LoadConfig so the combo box already lists ports when the saved
            // port name is written into its Text; InitSerialPort comes last to hook DataReceived
            // and the check timer.
            FindPorts();
            LoadConfig();
            InitAutoSendDataTimer();
            InitSerialPort();
        }

        /// <summary>
        /// 弹框
        /// </summary>
        /// <param name="message"></param>
        private void Alert(string message)
        {
            Action action = () =>
            {
                MessageBox.Show(message);
            };

            // On the UI thread the box is shown synchronously; from the serial or parse thread it
            // is queued with BeginInvoke, so the caller does not wait for the user to dismiss it.
            if (Dispatcher.CheckAccess())
            {
                action();
                return;
            }

            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig()
        {
            // Builds a new Configuration holding only these keys, which mirror what LoadConfig
            // reads back.
            Configuration config = new Configuration();

            AddBaudRate(config);

            config.Add("RS232Number", portsComboBox.Text);
            config.Add("language", langName);
            
            // Size and position are stored even when the window is maximized, and LoadConfig
            // restores both the flag and these bounds.
            config.Add("maxmized", WindowState == WindowState.Maximized);
            config.Add("windowWidth", this.Width);
            config.Add("windowHeight", this.Height);
            config.Add("windowLeft", this.Left);
            config.Add("windowTop", this.Top);

            Configuration.Save(config, "Config\\default.conf");
        }

        /// <summary>
        /// 添加波特率
        /// </summary>
        /// <param name="conf"></param>
        private void AddBaudRate(Configuration conf)
        {
            conf.Add("baudRate", baudRate);
        }

        /// <summary>
        /// Returns false and keeps the field defaults when the file cannot be read; otherwise it
        /// restores baud rate, port, language and window bounds and returns true. A failed
        /// dictionary load is reported but does not stop the remaining steps.
        /// </summary>
        private bool LoadConfig()
        {
            Configuration conf = Configuration.Read("Config\\default.conf");

            if (conf == null)
            {
                return false;
            }

            // The baud string is parsed only when the port opens; GetSelectedBaudRate falls back
            // to 115200 if it is not a number.
            baudRate = conf.GetString("baudRate");                           // 波特。
            portsComboBox.Text = conf.GetString("RS232Number");
            langName = conf.GetString("language");

            ResourceDictionary dict = null;
            try
            {
                dict = Application.LoadComponent(new Uri("language\\" + langName + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch (Exception ex)
            {
                Alert("ERROR5" + ex.Message);
            }
            if (dict != null)
            {
                // WPF searches merged dictionaries starting from the last one added, so this
                // dictionary's keys override any dictionary merged earlier.
                Application.Current.Resources.MergedDictionaries.Add(dict);
            }

            if (conf.GetBool("maxmized"))
            {
                WindowState = WindowState.Maximized;
            }

            Width = conf.GetDouble("windowWidth");
            Height = conf.GetDouble("windowHeight");
            Top = conf.GetDouble("windowTop");
            Left = conf.GetDouble("windowLeft");

            return true;
        }

        #region 方法

        /// <summary>
        /// 开关串口按钮单击响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openClosePortButton_Click(object sender, RoutedEventArgs e)
        {
            if (serialPort.IsOpen)
            {
                // Only a successful close resets the button label; on failure the error has
                // already been alerted.
                if (ClosePort())
                {
                    openClosePortButton.Content = FindResource("m_open");
                }
            }
            else
            {
                // On a successful open the language dictionary is reloaded, the system page is
                // locked, the system package is requested once, and status polling starts every
                // 500 ms.
                if (OpenPort())

                {
                    //切换语言
                    ucMonitorViewModel.LaserType = 0;
                    // LaserType was set to 0 on the line above, so the dictionary for langName is
                    // the one loaded here.
                    if (ucMonitorViewModel.LaserType == 0)
                    {
                        langRd = Application.LoadComponent(new Uri("language\\" + langName + ".xaml", UriKind.Relative)) as ResourceDictionary;
                    }
                    else if (langName == "en_us")
                    {
                        langRd = Application.LoadComponent(new Uri("language\\EN_Q.xaml", UriKind.Relative)) as ResourceDictionary;
                    }
                    else
                    {
                        langRd = Application.LoadComponent(new Uri("language\\CH_Q.xaml", UriKind.Relative)) as ResourceDictionary;
                    }

                    Application.Current.Resources.MergedDictionaries.Add(langRd);
                    // The system page is disabled and ucSystem.key_flag is cleared on every
                    // connect.
                    systemViewModel.SYSA_IS_Enabled = false;
                    systemViewModel.SYS_IS_Enabled = false;
                    ucSystem.key_flag = false;
                    openClosePortButton.Content = FindResource("m_close");
                    // A single system-package request goes out immediately; after that, only the
                    // status package is polled by the 500 ms timer.
                    mode_send.SendData(C_R_SystemPackage, 1);
                    StartAutoSendDataTimer(500);
                }
            }
        }

        /// <summary>
        /// 搜索串口按钮单击响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void findPortButton_Click(object sender, RoutedEventArgs e)
        {
            FindPorts();
        }


        /// <summary>
        /// 自动发送数据的计时器超时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoSendDataTimer_Tick(object sender, EventArgs e)
        {
            // Runs on the UI thread at the interval set by StartAutoSendDataTimer and only issues
            // the request; replies arrive through the receive path.
            mode_send.SendData(C_R_StatusPackage, 1);
        }

        /// <summary>
        /// 窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Choosing No sets e.Cancel so the window stays open; Yes saves the configuration,
            // switches the laser controls off and ends the process.
            if (MessageBox.Show("确定是退出吗？Are you sure you want to exit the application?", "询问 Inquiry", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {

                SaveConfig();

                e.Cancel = false;

                // The view-model flags are reset before the shutdown frames go out.
                controlViewModel.ControlSelect = true;
                controlViewModel.ControlMO = false;
                controlViewModel.MOInsideControl = false;
                // SerialPortWrite wraps each array into 0x24 … 0x2A, and the three frames are
                // spaced 50 ms apart; if the port is closed, each write shows a message box
                // instead of sending.
                byte[] SetLaser_P1_Int = {
                    0x09, 0x00, 0x02, 0x00,0x00};
                byte[] SetLaser_P2_Int = {
                    0x0A, 0x00, 0x02, 0x00,0x00};
                byte[] SetLaser_INT_EXT = {
                    0x16, 0x00, 0x02, 0x00,0x00};



                SerialPortWrite(SetLaser_P1_Int);               // 关闭 P1_INT 电源
                Thread.Sleep(50);
                SerialPortWrite(SetLaser_P2_Int);               // 关闭 P2_INT 电源
                Thread.Sleep(50);
                SerialPortWrite(SetLaser_INT_EXT);              // 关闭 选择器
                Thread.Sleep(50);
                // The inside/outside control command is sent only when InsideSelectEN is set,
                // using the value InternalExternalSwitch returns.
                if (controlViewModel.InsideSelectEN)
                {
                    mode_send.SendData(ucControlViewModel.C_InsideControl, controlViewModel.InternalExternalSwitch());   // 内控外控  
                }
                Thread.Sleep(100);

                // Environment.Exit ends the process at once, with its background threads.
                Environment.Exit(0);

            }
            else
            e.Cancel = true;

        }

        /// <summary>
        /// 串口数据接收响应，当接收缓冲区够读取一条msg时才进行处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {

             // SerialPort raises this on a thread-pool thread rather than the UI thread, so each
             // access to receiveBuffer is made under its lock.
             SerialPort sp = sender as SerialPort;
            if (sp != null)
            {
                int count = sp.BytesToRead;
                byte[] data = new byte[count];
                // Read may return fewer bytes than BytesToRead reported, so the array is trimmed
                // to the real count; for example, 12 requested and 8 read leaves 8.
                Array.Resize(ref data, sp.Read(data, 0, count));

                // Bytes are appended here and removed in bulk by ReceivedDataHandler under the
                // same lock (objlock is receiveBuffer there).
                lock (receiveBuffer)
                {
                    receiveBuffer.AddRange(data);

                    // 已收到数据量为1024，启动接收协议处理
                    if (receiveBuffer.Count >= THRESH_VALUE && receiveBuffer[receiveBuffer.Count - 1] == 0x2A)
                    {
                        //修改接收完一帧处理数据
                        receive_thread_flag = true;
                    }
                    else //继续接收，无法取得线程资源
                    {
                        // Otherwise the 20 ms check timer decides; a buffer of 1024 bytes or more
                        // that does not end in 0x2A is left to grow until a later chunk ends with
                        // the tail.
                        StartCheckTimer();
                    }
                }
            }

        }

        /// <summary>
        /// 轮询计时器超时响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so each arming fires once; DataReceived arms it again on
            // the next chunk.
            StopCheckTimer();

            lock (receiveBuffer)
            {
                // This covers batches of 1 to 1023 bytes that end in the 0x2A tail; an empty
                // buffer, or one still waiting for its tail, stays as it is.
                if (receiveBuffer.Count < THRESH_VALUE && receiveBuffer.Count > 0 && receiveBuffer[receiveBuffer.Count - 1] == 0x2A)
                {
                    receive_thread_flag = true;
                }
            }

        }

        /// <summary>
        /// 接收数据处理线程
        /// </summary>
        private void ReceivedDataHandler()
        {
            // Polls receive_thread_flag every 10 ms on the background thread; when it is set, the
            // thread copies and clears receiveBuffer under the lock and parses the copy, so the
            // serial thread can keep appending while frames are decoded.
            List<byte> recvBuffer;
            objlock = receiveBuffer;
            
            while (true)
            {
                if (receive_thread_flag)
                {
                    // The flag is cleared before the snapshot, so data that arrives and is flagged
                    // during parsing triggers another pass.
                    receive_thread_flag = false;

                    lock (objlock)
                    {
                        recvBuffer = new List<byte>(receiveBuffer);
                        receiveBuffer.Clear();
                    }

                    // The state machine below expects 0x24, two command bytes, one length byte,
                    // that many data bytes, then the 0x2A tail. State 0 hunts for 0x24, state 1
                    // collects the command, state 2 waits for the length and state 3 collects
                    // data; bytes between frames, such as the tail, are skipped in state 0.
                    List<byte> listSaveData = new List<byte>();                         // 保存解析数组 1
                    List<byte> listData = new List<byte>();                             // 保存解析数组 2
                    byte[] cmd;
                    byte[] byteData;
                    int byte_num = 0;                   // 数据长度
                    int check_num_1 = 0;                // 判决长度，用于定时器结束后，数据直接放进去
                    RS232Data msg = new RS232Data();                                    // 发送消息

                    // There is nothing to parse when the snapshot is empty.
                    if (recvBuffer.Count == 0)
                    {
                        continue;
                    }
                    // buf_count belongs to the UI thread, so the byte count of this batch is set
                    // through Dispatcher.Invoke.
                    Dispatcher.Invoke(() =>
                    {
                        buf_count.Text = recvBuffer.Count.ToString();            // 发送缓存显示
                    });
                    // Parse state and the partial lists are local to this pass and start empty for
                    // each batch.
                    int num = 0; int clear_num = 0; int clear_num_1 = 0;
                    foreach (byte data in recvBuffer)
                    {
                        // A 0x24 starts a frame only in state 0, so 0x24 bytes inside command or
                        // data fields are taken as data.
                        if (data == 0x24 && check_num_1 == 0)
                        {
                            check_num_1 = 1;

                        }
                        if (check_num_1 == 1)                           // 协议包头
                        {
                            // The 0x24 itself is count 1 and is dropped, and counts 2 and 3 are
                            // the command bytes. At count 3 the state moves to 2 in the same
                            // iteration, so the second command byte also counts as the first step
                            // of state 2.
                            clear_num++;
                            if (clear_num > 1)
                            {
                                listSaveData.Add(data);
                            }
                            if (clear_num == 3)
                            {
                                check_num_1 = 2;
                                clear_num = 0;
                            }

                        }

                        if (check_num_1 == 2)               // 数据长度
                        {
                            clear_num_1++;
                            // Count 2 of state 2 is therefore the byte right after the command:
                            // the length, from 0 to 255. State 3 then starts in this same
                            // iteration with num = 1 on the length byte.
                            if (clear_num_1 == 2)
                            {
                                byte_num = data;
                                check_num_1 = 3;
                                clear_num_1 = 0;
                            }

                        }
                        if (check_num_1 == 3)
                        {
                            num++;
                            if (num > 1)
                            {
                                listData.Add(data);
                            }
                            // num reaches byte_num + 1 after byte_num data bytes. Trace: 24 51 00
                            // 02 AB CD 2A gives command bytes 51 00, length 2 and data AB CD, and
                            // the trailing 2A is skipped in state 0. A length of 0 completes on
                            // the length byte with empty data.
                            if (num == (byte_num + 1))
                            {
                                check_num_1 = 0;
                                cmd = listSaveData.ToArray();

                                byteData = listData.ToArray();
                                listSaveData.Clear();
                                listData.Clear();
                                // BitConverter.ToUInt16 reads the two command bytes in machine
                                // byte order, which is little-endian on usual PCs, so 51 00
                                // becomes 0x0051, which is C_R_StatusPackage.
                                msg.IntCommand = BitConverter.ToUInt16(cmd, 0);
                                msg.ByteData = byteData;
                                mode_send.command = cmd;
                                // Each frame is published from this background thread, so
                                // subscribers that touch the UI must marshal to the dispatcher
                                // themselves.
                                Messenger.Default.Send<RS232Data>(msg, "RS232Receive");
                                num = 0;

                            }
                        }
                    }
                }
                else
                {
                    Thread.Sleep(10);
                }


            }

        }

        #endregion

        #region Method
        /// <summary>
        /// 初始化串口
        /// </summary>
        private void InitSerialPort()
        {
            // 处理接收事件
            serialPort.DataReceived += SerialPort_DataReceived;
            // Reads and writes time out after 2 s; SerialPortWrite catches a write timeout and
            // reports it.
            serialPort.ReadTimeout = 2000;
            serialPort.WriteTimeout = 2000;

            //初始化状态机计时器
            InitCheckTimer();
        }

        /// <summary>
        /// 查找端口
        /// </summary>
        private void FindPorts()
        {
            // With no port names found, the combo box is disabled and the user is asked to search
            // again.
            portsComboBox.ItemsSource = SerialPort.GetPortNames();
            if (portsComboBox.Items.Count > 0)
            {
                portsComboBox.IsEnabled = true;
            }
            else
            {
                portsComboBox.IsEnabled = false;
                Alert("Oops，没有查找到可用端口；您可以点击“查找”按钮手动查找。");
            }
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        private bool OpenPort()
        {
            // Port settings are applied from the current UI and config before Open. On success,
            // stale bytes in both driver buffers are discarded and a new handler thread is
            // started; any failure is alerted and false is returned.
            bool ok = false;
            ConfigurePort();
            try
            {
                serialPort.Open();
                mode_send.isConnect = true;
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
                ok = true;
                dataHandler = new Thread(ReceivedDataHandler);
                dataHandler.IsBackground = true;
                dataHandler.Start();
            }
            catch (Exception ex)
            {
                Alert("ERROR0" + ex.Message);
            }

            return ok;
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        /// <returns></returns>
        private bool ClosePort()
        {
            // Stops polling and marks the link down before closing, then turns the status text red
            // and disables the view; the UI step goes through Dispatcher.Invoke so this works from
            // any thread.
            bool ok = false;
            try
            {
                StopAutoSendDataTimer();
                mode_send.isConnect = false;
                Dispatcher.Invoke(() =>
                {
                    //软件启动和断开时，切换成英文版
                    rs232_state.Text = FindResource("m_serial")as string;
                    rs232_state.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);

                });
                ViewIsable(false);
                Thread.Sleep(300);
                serialPort.Close();
                ok = true;
                // The handler thread is aborted only after the port has closed; the next OpenPort
                // creates a new one.
                dataHandler.Abort();
            }
            catch (Exception ex)
            {
                Alert("ERROR1" + ex.Message);
            }
            return ok;
        }

        /// <summary>
        /// 配置串口
        /// </summary>
        private void ConfigurePort()
        {
            // Framing is fixed at 8 data bits, no parity and one stop bit; only the port name and
            // baud rate vary.
            serialPort.PortName = GetSelectedPortName();
            serialPort.BaudRate = GetSelectedBaudRate();
            serialPort.Parity = Parity.None;
            serialPort.DataBits = 8;
            serialPort.StopBits = StopBits.One;
            serialPort.Encoding = Encoding.Default;
        }

        /// <summary>
        /// 获取选择的端口名
        /// </summary>
        /// <returns></returns>
        private string GetSelectedPortName()
        {
            return portsComboBox.Text;
        }

        /// <summary>
        /// 获取选择的波特率
        /// </summary>
        /// <returns></returns>
        private int GetSelectedBaudRate()
        {
            int baud;
            // Falls back to 115200 when the stored text is missing or not an integer, for example
            // null or "abc".
            if (!int.TryParse(baudRate, out baud))
            {
                baud = 115200;
            }
            return baud;
        }

        //// 写數據——协议包格式：包头+指令数据+包尾即如：$**...**
        public bool SerialPortWrite(byte[] textData)
        {
            // Wraps a payload as 0x24 + payload + 0x2A: a 5-byte array such as 09 00 02 00 00
            // becomes the 7 bytes 24 09 00 02 00 00 2A, which go out through the two-argument
            // overload.
            int num = textData.Length + 2;
            byte[] head = { 0x24 };
            byte[] end = { 0x2A };
            byte[] head_cmd_value = new byte[num];
            head.CopyTo(head_cmd_value, 0);
            textData.CopyTo(head_cmd_value, 1);
            end.CopyTo(head_cmd_value, num - 1);
            SerialPortWrite(head_cmd_value, false);
            return false;
        }

        /// <summary>
        /// 串口写入命令
        /// </summary>
        /// <param name="textData">文本数据</param>
        private bool SerialPortWrite(byte[] textData, bool reportEnable)
        {

            if (serialPort == null)
            {
                return false;
            }

            // With a closed port the user is alerted and nothing is sent.
            if (!serialPort.IsOpen)
            {
                Alert("The serial port is closed and cannot send data.");
                return false;
            }

            // Write exceptions, including the 2 s timeout, are alerted the same way, and false is
            // returned.
            try
            {
                serialPort.Write(textData, 0, textData.Length);
            }
            catch (Exception ex)
            {
                Alert("ERROR4" + ex.Message);
                return false;
            }
            return true;
        }
       
        /// <summary>
        /// 初始化检测计时器
        /// </summary>
        private void InitCheckTimer()
        {
            // The timer starts disabled and is armed only from DataReceived.
            checkTimer.Interval = new TimeSpan(0, 0, 0, 0, TIMEOUT);
            checkTimer.IsEnabled = false;
            checkTimer.Tick += CheckTimer_Tick;
        }

        /// <summary>
        /// 开始检测计时器
        /// </summary>
        private void StartCheckTimer()
        {
            checkTimer.IsEnabled = true;
            checkTimer.Start();
        }

        /// <summary>
        /// 终止检测计时器
        /// </summary>
        private void StopCheckTimer()
        {
            checkTimer.IsEnabled = false;
            checkTimer.Stop();
        }

        /// <summary>
        /// 初始化监控计时器
        /// </summary>
        private void InitAutoSendDataTimer()
        {
            // The Tick handler is attached once here; StartAutoSendDataTimer sets the interval
            // each time it is called.
            autoSendDataTimer.IsEnabled = false;
            autoSendDataTimer.Tick += AutoSendDataTimer_Tick;
        }

        /// <summary>
        /// 开始监控计时器
        /// </summary>
        /// <param name="interval">间隔</param>
        public static void StartAutoSendDataTimer(int interval)
        {
            
            // Being static, this can be called without a window reference; the interval is in
            // milliseconds, so 500 sends a status request twice a second.
            autoSendDataTimer.IsEnabled = true;
            autoSendDataTimer.Interval = TimeSpan.FromMilliseconds(interval);
            autoSendDataTimer.Start();

        }

        /// <summary>
        /// 终止监控计时器
        /// </summary>
        public static void StopAutoSendDataTimer()
        {
            autoSendDataTimer.IsEnabled = false;
            autoSendDataTimer.Stop();
        }

        #endregion

        /// <summary>
        /// 构造函数，初始化界面
        /// </summary>
        public MainWindow()
        {


            // 初始化页面
            InitializeComponent();

            // 核心功能做初始化
            InitCore();

            // 发送命令
            mode_send.Data_send += SerialPortWrite;
            // Rs232_Succend enables the window when mode_send reports true and closes the port
            // when it reports false.
            mode_send.Rs232_isSucceed += Rs232_Succend;


            // The view models are created after InitCore, and systemViewModel is built with
            // controlViewModel passed in.
            controlViewModel = new ucControlViewModel();
            systemViewModel = new ucSystemViewModel(controlViewModel);
            ucControl.DataContext = controlViewModel;
            ucSystem.DataContext = systemViewModel;
        }

        private void ViewIsable(bool isEnable)
        {
            // Acts only on a change of state, so repeated calls with the same value send no
            // message and touch no UI; the new value is broadcast under the "isClosedRs232" token
            // for the other views.
            if (isEnableflag != isEnable)
            {
                isEnableflag = isEnable;
                //界面上其他视图是否可用
                Messenger.Default.Send(isEnable, "isClosedRs232");
                Dispatcher.Invoke(() =>
                {
                    mainView.IsEnabled = isEnable;
                });
            }
        }
        private void Rs232_Succend(bool value)
        {
            ViewIsable(value);
            // True turns the status green and shows the close label; false closes the port and, if
            // that succeeds, resets the button to the open label.
            if (value)
            {
                Dispatcher.Invoke(()=> 
                {
                    rs232_state.Text = FindResource("m_serial_n") as string;
                    openClosePortButton.Content = FindResource("m_close_serial") as string;
                    rs232_state.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
                });
            }
            else
            {
                if (ClosePort())
                {
                    Dispatcher.Invoke(() =>
                    {
                        openClosePortButton.Content = FindResource("m_open_serial")as string;
                    });


                }
            }
        }

        //Tab中的按钮，点击后开始读取最近报警记录
        private void TabItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The current alarm table is cleared before the request so replies are not added after
            // old rows.
            if (alarmRecord.table.Rows.Count > 0)
            {
                alarmRecord.table.Rows.Clear();
            }
            mode_send.SendData(C_ReadAlarmRecord, 1);
        }
        //打开用户手册
        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The manual files are looked up beside the executing assembly; "en_us" opens the
            // English PDF and any other language opens the Chinese one, while errors such as a
            // missing file are shown in a message box.
            string ENFile = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\GUI User Manual_EN.pdf";
            string CNFile = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\GUI User Manual_CN.pdf";
            try
            {
                if (langName == "en_us")
                {
                    System.Diagnostics.Process.Start(ENFile);
                }
                else
                {
                    System.Diagnostics.Process.Start(CNFile);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }

        private void ChangeLang_Click(object sender, RoutedEventArgs e)
        {
            // The clicked MenuItem's Name becomes langName, so menu item names must match file
            // names under language\ and are saved to the config on exit. A nonzero LaserType picks
            // EN_Q or CH_Q instead; the new dictionary is added on top of earlier ones, and then
            // the alarm records are requested again.
            MenuItem menuItem = e.OriginalSource as MenuItem;
            ResourceDictionary dict = null;
            langName = menuItem.Name;
            try
            {
                if (ucMonitorViewModel.LaserType == 0)
                {
                    dict = Application.LoadComponent(new Uri("language\\" + langName + ".xaml", UriKind.Relative)) as ResourceDictionary;
                }
                else if (langName == "en_us")
                {
                    dict = Application.LoadComponent(new Uri("language\\EN_Q.xaml", UriKind.Relative)) as ResourceDictionary;
                }
                else
                {
                    dict = Application.LoadComponent(new Uri("language\\CH_Q.xaml", UriKind.Relative)) as ResourceDictionary;
                }

            }
            catch (Exception ex)
            {
                Alert("ERROR5" + ex.Message);
            }
            if (dict != null)
            {
                Application.Current.Resources.MergedDictionaries.Add(dict);
            }
            TabItem_MouseUp(null,null);
        }
    }
}
