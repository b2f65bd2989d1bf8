/*
 * Keeps the monitor view's bound state in step with the laser controller over the serial link.
 * Frames arrive through the MvvmLight messenger under the "RS232Receive" token.
 * RS232_Data_processing keeps the payload in ReceiveByteData and routes it by command number to
 * helpers that split it into flags, counts or values and set properties. Messages under "key_en"
 * choose which control groups are enabled, using the static LaserType that the analog status
 * frames set. LaserAlarmCommand sends the alarm enable mask or a reset through the shared
 * RS232_send, and the echoes of those two commands are written to the log.
 */
#define DEBUG

using System;
using System.Windows;
using System.Windows.Input;

using DrateVan.RS232Class;
using DrateVan.Common.Converters;
using DrateVan.Common;
using DrateVan.ucControl;
using DrateVan.ucLogger;

using GalaSoft.MvvmLight.Messaging;


namespace DrateVan.ucMonitor
{
    /// <summary>
    /// Each instance registers itself with the default messenger in its constructor, so each one
    /// receives and handles every frame on its own.
    /// </summary>
    public class ucMonitorViewModel : Telerik.Windows.Controls.ViewModelBase
    {
        #region Fileds
        /// <summary>
        /// Command numbers of incoming status frames. RS232_Data_processing compares the frame's
        /// IntCommand against them, together with the two outgoing numbers below and the literal
        /// 103.
        /// </summary>
        const ushort C_R_LEDstatus = 56;  //LED状态
        const ushort C_R_Frequence = 59; //重复频率
        const ushort C_R_PulseWidth = 58;  //脉冲宽度
        const ushort C_R_AnlogSignalStatusM1 = 60; //工作状态指示
        const ushort C_R_AlarmLEDm1 = 64;   //警告缸灯
        const ushort C_R_AlarmTimesM1 = 66;   //报警次数
        const ushort C_R_AlarmEnM1 = 65;  //总报警使能
        /// <summary>
        /// Outgoing command numbers. RS232_Data_processing also handles their echoes, which give
        /// the log entries for these two commands.
        /// </summary>
        public const ushort C_AlarmEnable1 = 0x000F;   //设置总报警使能值
        public const ushort C_AlarmReset = 0x0010;//报警复位
        #endregion

        #region Properites
        private bool _PALED;
        /// <summary>
        /// The Laser_En update sits inside the change check, so repeated frames with the same PA
        /// state do not write it again.
        /// </summary>
        public bool PALED
        {
            get { return _PALED; }
            set
            {
                if (value != _PALED)
                {
                    _PALED = value;
                    // Laser_En follows the PA lamp: true when the PA turns on.
                    if (value)
                        ucControlViewModel.Laser_En = true;
                    else
                        ucControlViewModel.Laser_En = false;
                    this.OnPropertyChanged(() => PALED);
                }
            }
        }

        private bool _MOLED;
        public bool MOLED
        {
            get { return _MOLED; }
            set
            {
                if (value != _MOLED)
                {
                    _MOLED = value;
                    this.OnPropertyChanged(() => MOLED);
                }
            }
        }

        private bool _D7;
        public bool D7
        {
            get { return _D7; }
            set
            {
                if (value != _D7)
                {
                    _D7 = value;
                    this.OnPropertyChanged(() => D7);
                }
            }
        }

        private bool _D6;
        public bool D6
        {
            get { return _D6; }
            set
            {
                if (value != _D6)
                {
                    _D6 = value;
                    this.OnPropertyChanged(() => D6);
                }
            }
        }

        private bool _D5;
        public bool D5
        {
            get { return _D5; }
            set
            {
                if (value != _D5)
                {
                    _D5 = value;
                    this.OnPropertyChanged(() => D5);
                }
            }
        }

        private bool _D4;
        public bool D4
        {
            get { return _D4; }
            set
            {
                if (value != _D4)
                {
                    _D4 = value;
                    this.OnPropertyChanged(() => D4);
                }
            }
        }

        private bool _D3;
        public bool D3
        {
            get { return _D3; }
            set
            {
                if (value != _D3)
                {
                    _D3 = value;
                    this.OnPropertyChanged(() => D3);
                }
            }
        }

        private bool _D2;
        public bool D2
        {
            get { return _D2; }
            set
            {
                if (value != _D2)
                {
                    _D2 = value;
                    this.OnPropertyChanged(() => D2);
                }
            }
        }

        private bool _D1;
        public bool D1
        {
            get { return _D1; }
            set
            {
                if (value != _D1)
                {
                    _D1 = value;
                    this.OnPropertyChanged(() => D1);
                }
            }
        }

        private bool _D0;
        public bool D0
        {
            get { return _D0; }
            set
            {
                if (value != _D0)
                {
                    _D0 = value;
                    this.OnPropertyChanged(() => D0);
                }
            }
        }

        /// <summary>
        /// Set from flag 2 of the LED status frame; EnableLED takes flag 3.
        /// </summary>
        private bool _RedLED;
        public bool RedLED
        {
            get { return _RedLED; }
            set
            {
                if (value != _RedLED)
                {
                    _RedLED = value;
                    this.OnPropertyChanged(() => RedLED);
                }
            }
        }

        private bool _EnableLED;
        public bool EnableLED
        {
            get { return _EnableLED; }
            set
            {
                if (value != _EnableLED)
                {
                    _EnableLED = value;
                    this.OnPropertyChanged(() => EnableLED);
                }
            }
        }

        private string _Frequence;
        public string Frequence
        {
            get { return _Frequence; }
            set
            {
                // Like every property here, the setter compares first and raises a change notice
                // only on a real change, so repeated identical frames cause no view update.
                if (value != _Frequence)
                {
                    _Frequence = value;
                    this.OnPropertyChanged(() => Frequence);
                }
            }
        }

        private string _PulseWidth;
        public string PulseWidth
        {
            get { return _PulseWidth; }
            set
            {
                if (value != _PulseWidth)
                {
                    _PulseWidth = value;
                    this.OnPropertyChanged(() => PulseWidth);
                }
            }
        }

        /// <summary>
        /// BoardTemp, OpticalTemp, TECTemp and PowCurrent hold the first four values of the analog
        /// status frame, widened from ushort to int. TECTemp also decides LaserType.
        /// </summary>
        private int _BoardTemp;
        public int BoardTemp
        {
            get { return _BoardTemp; }
            set
            {
                if (value != _BoardTemp)
                {
                    _BoardTemp = value;
                    this.OnPropertyChanged(() => BoardTemp);
                }
            }
        }

        private int _OpticalTemp;
        public int OpticalTemp
        {
            get { return _OpticalTemp; }
            set
            {
                if (value != _OpticalTemp)
                {
                    _OpticalTemp = value;
                    this.OnPropertyChanged(() => OpticalTemp);
                }
            }
        }

        private int _TECTemp;
        public int TECTemp
        {
            get { return _TECTemp; }
            set
            {
                if (value != _TECTemp)
                {
                    _TECTemp = value;
                    this.OnPropertyChanged(() => TECTemp);
                }
            }
        }

        private int _PowCurrent;
        public int PowCurrent
        {
            get { return _PowCurrent; }
            set
            {
                if (value != _PowCurrent)
                {
                    _PowCurrent = value;
                    this.OnPropertyChanged(() => PowCurrent);
                }
            }
        }


        /// <summary>
        /// Each alarm has three bound properties: a lamp flag from the alarm status frame, a count
        /// as text from the alarm times frame, and an enable flag that is read from the alarm
        /// enable frame and sent back by the AlarmEN command.
        /// </summary>
        private bool _BoardTempOTLED;
        public bool BoardTempOTLED
        {
            get { return _BoardTempOTLED; }
            set
            {
                if (value != _BoardTempOTLED)
                {
                    _BoardTempOTLED = value;
                    this.OnPropertyChanged(() => BoardTempOTLED);
                }
            }
        }


        private string _BoardTempOTTimes;
        public string BoardTempOTTimes
        {
            get { return _BoardTempOTTimes; }
            set
            {
                if (value != _BoardTempOTTimes)
                {
                    _BoardTempOTTimes = value;
                    this.OnPropertyChanged(() => BoardTempOTTimes);
                }
            }
        }


        private bool _BoardTempOTEnable;
        public bool BoardTempOTEnable
        {
            get { return _BoardTempOTEnable; }
            set
            {
                if (value != _BoardTempOTEnable)
                {
                    _BoardTempOTEnable = value;
                    this.OnPropertyChanged(() => BoardTempOTEnable);
                }
            }
        }


        private bool _BoardTempLTLED;
        public bool BoardTempLTLED
        {
            get { return _BoardTempLTLED; }
            set
            {
                if (value != _BoardTempLTLED)
                {
                    _BoardTempLTLED = value;
                    this.OnPropertyChanged(() => BoardTempLTLED);
                }
            }
        }


        private string _BoardTempLTTimes;
        public string BoardTempLTTimes
        {
            get { return _BoardTempLTTimes; }
            set
            {
                if (value != _BoardTempLTTimes)
                {
                    _BoardTempLTTimes = value;
                    this.OnPropertyChanged(() => BoardTempLTTimes);
                }
            }
        }


        private bool _BoardTempLTEnable;
        public bool BoardTempLTEnable
        {
            get { return _BoardTempLTEnable; }
            set
            {
                if (value != _BoardTempLTEnable)
                {
                    _BoardTempLTEnable = value;
                    this.OnPropertyChanged(() => BoardTempLTEnable);
                }
            }
        }


        private bool _OpticalTempOTLED;
        public bool OpticalTempOTLED
        {
            get { return _OpticalTempOTLED; }
            set
            {
                if (value != _OpticalTempOTLED)
                {
                    _OpticalTempOTLED = value;
                    this.OnPropertyChanged(() => OpticalTempOTLED);
                }
            }
        }


        private string _OpticalTempOTTimes;
        public string OpticalTempOTTimes
        {
            get { return _OpticalTempOTTimes; }
            set
            {
                if (value != _OpticalTempOTTimes)
                {
                    _OpticalTempOTTimes = value;
                    this.OnPropertyChanged(() => OpticalTempOTTimes);
                }
            }
        }


        private bool _OpticalTempOTEnable;
        public bool OpticalTempOTEnable
        {
            get { return _OpticalTempOTEnable; }
            set
            {
                if (value != _OpticalTempOTEnable)
                {
                    _OpticalTempOTEnable = value;
                    this.OnPropertyChanged(() => OpticalTempOTEnable);
                }
            }
        }

        /// <summary>
        /// TEC_IS_Enabled, SYS_IS_Enabled and SYSA_IS_Enabled are set only by ShowReceiveInfo, from
        /// the "key_en" message.
        /// </summary>
        private bool tec_is_enabled;

        public bool TEC_IS_Enabled
        {
            get { return tec_is_enabled; }
            set {
                if (value != tec_is_enabled) {
                    tec_is_enabled = value;
                    OnPropertyChanged(()=>TEC_IS_Enabled);
                }
            }
        }

        private bool sys_is_enabled;

        public bool SYS_IS_Enabled
        {
            get { return sys_is_enabled; }
            set {
                if (value != sys_is_enabled) {
                    sys_is_enabled = value;
                    OnPropertyChanged(()=>SYS_IS_Enabled);
                }
            }
        }
        private bool sysa_is_enable;

        public bool SYSA_IS_Enabled
        {
            get { return sysa_is_enable; }
            set {
                if (value != sysa_is_enable)
                {
                    sysa_is_enable = value;
                    OnPropertyChanged(() => SYSA_IS_Enabled);
                }
            }
        }

        private bool _OpticalTempLTLED;
        public bool OpticalTempLTLED
        {
            get { return _OpticalTempLTLED; }
            set
            {
                if (value != _OpticalTempLTLED)
                {
                    _OpticalTempLTLED = value;
                    this.OnPropertyChanged(() => OpticalTempLTLED);
                }
            }
        }


        private string _OpticalTempLTTimes;
        public string OpticalTempLTTimes
        {
            get { return _OpticalTempLTTimes; }
            set
            {
                if (value != _OpticalTempLTTimes)
                {
                    _OpticalTempLTTimes = value;
                    this.OnPropertyChanged(() => OpticalTempLTTimes);
                }
            }
        }


        private bool _OpticalTempLTEnable;
        public bool OpticalTempLTEnable
        {
            get { return _OpticalTempLTEnable; }
            set
            {
                if (value != _OpticalTempLTEnable)
                {
                    _OpticalTempLTEnable = value;
                    this.OnPropertyChanged(() => OpticalTempLTEnable);
                }
            }
        }


        private bool _PreCurrentLowLED;
        public bool PreCurrentLowLED
        {
            get { return _PreCurrentLowLED; }
            set
            {
                if (value != _PreCurrentLowLED)
                {
                    _PreCurrentLowLED = value;
                    this.OnPropertyChanged(() => PreCurrentLowLED);
                }
            }
        }


        private string _PreCurrentLowTimes;
        public string PreCurrentLowTimes
        {
            get { return _PreCurrentLowTimes; }
            set
            {
                if (value != _PreCurrentLowTimes)
                {
                    _PreCurrentLowTimes = value;
                    this.OnPropertyChanged(() => PreCurrentLowTimes);
                }
            }
        }


        private bool _PreCurrentLowEnable;
        public bool PreCurrentLowEnable
        {
            get { return _PreCurrentLowEnable; }
            set
            {
                if (value != _PreCurrentLowEnable)
                {
                    _PreCurrentLowEnable = value;
                    this.OnPropertyChanged(() => PreCurrentLowEnable);
                }
            }
        }


        private bool _PowerSpullyLowLED;
        public bool PowerSpullyLowLED
        {
            get { return _PowerSpullyLowLED; }
            set
            {
                if (value != _PowerSpullyLowLED)
                {
                    _PowerSpullyLowLED = value;
                    this.OnPropertyChanged(() => PowerSpullyLowLED);
                }
            }
        }


        private string _PowerSpullyLowTimes;
        public string PowerSpullyLowTimes
        {
            get { return _PowerSpullyLowTimes; }
            set
            {
                if (value != _PowerSpullyLowTimes)
                {
                    _PowerSpullyLowTimes = value;
                    this.OnPropertyChanged(() => PowerSpullyLowTimes);
                }
            }
        }


        private bool _PowerSpullyLowEnable;
        public bool PowerSpullyLowEnable
        {
            get { return _PowerSpullyLowEnable; }
            set
            {
                if (value != _PowerSpullyLowEnable)
                {
                    _PowerSpullyLowEnable = value;
                    this.OnPropertyChanged(() => PowerSpullyLowEnable);
                }
            }
        }


        private bool _SeedPulseLoseLED;
        public bool SeedPulseLoseLED
        {
            get { return _SeedPulseLoseLED; }
            set
            {
                if (value != _SeedPulseLoseLED)
                {
                    _SeedPulseLoseLED = value;
                    this.OnPropertyChanged(() => SeedPulseLoseLED);
                }
            }
        }


        private string _SeedPulseLoseTimes;
        public string SeedPulseLoseTimes
        {
            get { return _SeedPulseLoseTimes; }
            set
            {
                if (value != _SeedPulseLoseTimes)
                {
                    _SeedPulseLoseTimes = value;
                    this.OnPropertyChanged(() => SeedPulseLoseTimes);
                }
            }
        }


        private bool _SeedPulseLoseEnable;
        public bool SeedPulseLoseEnable
        {
            get { return _SeedPulseLoseEnable; }
            set
            {
                if (value != _SeedPulseLoseEnable)
                {
                    _SeedPulseLoseEnable = value;
                    this.OnPropertyChanged(() => SeedPulseLoseEnable);
                }
            }
        }


        private bool _SeedTECLED;
        public bool SeedTECLED
        {
            get { return _SeedTECLED; }
            set
            {
                if (value != _SeedTECLED)
                {
                    _SeedTECLED = value;
                    this.OnPropertyChanged(() => SeedTECLED);
                }
            }
        }


        private string _SeedTECTimes;
        public string SeedTECTimes
        {
            get { return _SeedTECTimes; }
            set
            {
                if (value != _SeedTECTimes)
                {
                    _SeedTECTimes = value;
                    this.OnPropertyChanged(() => SeedTECTimes);
                }
            }
        }


        private bool _SeedTECEnable;
        public bool SeedTECEnable
        {
            get { return _SeedTECEnable; }
            set
            {
                if (value != _SeedTECEnable)
                {
                    _SeedTECEnable = value;
                    this.OnPropertyChanged(() => SeedTECEnable);
                }
            }
        }

        /// <summary>
        /// Decimal text of the first two bytes of command 103 with " W" appended. For example,
        /// bytes 0x0A,0x00 give "10 W" on a little-endian machine.
        /// </summary>
        private string _FeedbackPower;
        public string FeedbackPower
        {
            get { return _FeedbackPower; }
            set
            {
                if (value != _FeedbackPower)
                {
                    _FeedbackPower = value;
                    this.OnPropertyChanged(() => FeedbackPower);
                }
            }
        }




        #endregion
        #region 命令定义
        /// <summary>
        /// Invoked from the view with a command parameter whose text selects the action.
        /// onLaserAlarmCommandExecuted lists the accepted values.
        /// </summary>
        public System.Windows.Input.ICommand LaserAlarmCommand { get; set; }

        #endregion
        #region 构造函数
        public ucMonitorViewModel()
        {
            // The reference is read once here, so MainWindow.mode_send must be set before this
            // control is created. Later changes to the MainWindow field are not seen.
            mode_send = MainWindow.mode_send;
            this.LaserAlarmCommand = new Telerik.Windows.Controls.DelegateCommand(onLaserAlarmCommandExecuted);
            GC.Collect();
            // Registration uses this instance as recipient. Frames and key_en values sent before
            // this point are not received.
            Messenger.Default.Register<RS232Data>(this, "RS232Receive", RS232_Data_processing);
            Messenger.Default.Register<int>(this, "key_en", ShowReceiveInfo);
        }
        #endregion
        /// <summary>
        /// Maps the key_en level to enabled control groups. A value of 2 enables SYSA only, and 1
        /// or 3 enables SYSA and SYS. In both cases TEC is enabled unless LaserType is 1.
        /// </summary>
        private void ShowReceiveInfo(int obj)
        {
            if (obj == 2)
            {
                SYSA_IS_Enabled = true;
                SYS_IS_Enabled = false;
                TEC_IS_Enabled = false;
                // LaserType comes from the latest analog status frame. Before any such frame it is
                // 0, so TEC is enabled.
                if (LaserType == 1)
                {
                    TEC_IS_Enabled = false;
                }
                else {
                    TEC_IS_Enabled = true;
                }
            }
            else if (obj == 3 || obj == 1)
            {
                SYSA_IS_Enabled = true;
                SYS_IS_Enabled = true;
                if (LaserType == 1)
                {
                    TEC_IS_Enabled = false;
                }
                else {
                    TEC_IS_Enabled = true;
                }
            }
            else
            {
                // Any other value, for example 0, turns off SYS and SYSA and leaves TEC_IS_Enabled
                // as the last 1, 2 or 3 set it.
                SYS_IS_Enabled = false;
                SYSA_IS_Enabled = false;
            }
        }

        #region 事件
        /// <summary>
        /// Dispatches on the text of the command parameter. "AlarmEN" sends the eight enable flags
        /// as a packed payload and "AlarmReset" sends the value 1. Any other text does nothing.
        /// </summary>
        private void onLaserAlarmCommandExecuted(object obj)
        {
            String q = obj.ToString();
            switch (q)
            {
                // 报警使能
                case "AlarmEN":
                    // AlarmEnable() is evaluated when the command runs, so the payload is whatever
                    // the enable properties hold at that moment.
                    mode_send.SendData(C_AlarmEnable1, AlarmEnable());
                    break;
                case "AlarmReset":
                    mode_send.SendData(C_AlarmReset, 0x1);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Packs the eight enable flags into the payload for the alarm enable command. The order
        /// here is the reverse of the bit order AlarmLEDEn reads them back in, and it must stay
        /// matched to the converter's bit order.
        /// </summary>
        private byte[] AlarmEnable()
        {
            return ByteBoolConverter.getByteArray(new bool[]{
                BoardTempLTEnable,
                OpticalTempLTEnable,
                PowerSpullyLowEnable,
                SeedPulseLoseEnable,
                SeedTECEnable,
                PreCurrentLowEnable,
                BoardTempOTEnable,
                OpticalTempOTEnable
            });
        }



        #endregion
        #region 方法
        /// <summary>
        /// Runs for every frame sent under "RS232Receive". The command number picks one handler.
        /// Unknown numbers are ignored, but ReceiveByteData is still overwritten.
        /// </summary>
        private void RS232_Data_processing(RS232Data obj)
        {
            int command = obj.IntCommand;
            byte[] value = obj.ByteData;
            // Stored before the switch because LogWriteAlarm and LogWriteAlarmEnable read the
            // payload from this field rather than from a parameter. Moving it after the switch
            // would log the previous frame.
            ReceiveByteData = value;
            switch (command)
            {
                case C_R_LEDstatus:
                    LEDStatus(value);
                    break;
                case C_R_Frequence:
                    // BitConverter reads bytes 0 and 1 in the machine's byte order, which is
                    // little-endian on usual Windows hardware. For example, bytes 0xE8,0x03 give
                    // 1000 and the text "1000". A payload shorter than two bytes makes
                    // BitConverter throw.
                    Frequence = BitConverter.ToUInt16(value, 0).ToString();
                    break;
                case C_R_PulseWidth:
                    PulseWidth = BitConverter.ToUInt16(value, 0).ToString();
                    break;
                case C_R_AnlogSignalStatusM1:
                    AnlogSignalStatus(value, 0);
                    break;
                case C_R_AlarmLEDm1:
                    AlarmLEDstatus(value, 0);
                    // Logged after the lamps are updated. LogWriteAlarm reads ReceiveByteData,
                    // which holds this same payload.
                    LogWriteAlarm("报警");
                    break;
                case C_R_AlarmTimesM1:
                    AlarmLEDTimes(value, 0);
                    break;
                case C_R_AlarmEnM1:
                    AlarmLEDEn(value, 0);
                    break;
                // Echo of the outgoing alarm enable command. Its payload is logged as the new
                // mask, but the enable properties are not changed here; they change only when a
                // frame with command 65 arrives.
                case C_AlarmEnable1:
                    LogWriteAlarmEnable("报警屏蔽");
                    break;
                case C_AlarmReset:
                    // The reset echo payload is logged as a boolean setting.
                    LogWrite.logWrite("报警复位", value, LogType.Setting, logValueType.isBool);
                    break;
                // Command 103 has no named constant, so the number is matched here directly.
                case 103: //光放大器宽脉冲功率值
                    FeedbackPower = BitConverter.ToUInt16(value, 0).ToString() + " W";
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Writes one alarm entry that lists the true flags among the first six, each followed by a
        /// comma. For example, if flags 0 and 3 are set, the text is "传感器1报警,TEC报警,". Nothing is
        /// logged when the first payload byte is zero, even if later bytes hold set flags.
        /// </summary>
        private void LogWriteAlarm(string key)
        {
            if (ReceiveByteData[0] != 0)
            {
                bool[] logvalue = ByteBoolConverter.getBooleanArray(ReceiveByteData);
                String out1 = logvalue[0] ? "传感器1报警," : "";
                String out2 = logvalue[1] ? "传感器2报警," : "";
                String out3 = logvalue[2] ? "一级低报警," : "";
                String out4 = logvalue[3] ? "TEC报警," : "";
                String out5 = logvalue[4] ? "漏脉冲报警," : "";
                String out6 = logvalue[5] ? "电压低报警," : "";
                string outputlog = out1 + out2 + out3 + out4 + out5 + out6;
                LogWrite.SendLog(ModuleNum.MainBoard, LogType.Alarm, key, outputlog);
            }
        }

        // 写入报警使能log
        private void LogWriteAlarmEnable(string key)
        {
            // Unlike LogWriteAlarm, this always writes an entry. It names each of the first six
            // flags as masked when true and enabled when false.
            bool[] logvalue = ByteBoolConverter.getBooleanArray(ReceiveByteData);
            String out1 = logvalue[0] ? "传感器1屏蔽," : "传感器1启用,";
            String out2 = logvalue[1] ? "传感器2屏蔽," : "传感器2启用，";
            String out3 = logvalue[2] ? "一级低屏蔽," : "一级低启动,";
            String out4 = logvalue[3] ? "TEC报警屏蔽," : "TEC报警启用,";
            String out5 = logvalue[4] ? "漏脉冲屏蔽," : "漏脉冲启用,";
            String out6 = logvalue[5] ? "电压低屏蔽," : "电压低启用,";
            string outputlog = out1 + out2 + out3 + out4 + out5 + out6;
            LogWrite.SendLog(ModuleNum.MainBoard, LogType.Setting, key, outputlog);
        }
        /// <summary>
        /// Maps bit positions to the enable properties. Bit 0 is the optical over-temperature alarm
        /// and bit 7 is the board low-temperature alarm. The payload must give at least eight
        /// flags.
        /// </summary>
        private void AlarmLEDEn(byte[] value, int num)
        {
            // Setting these properties sends nothing back. The device gets a new mask only when
            // the AlarmEN command runs.
            bool[] AlarmEnable = ByteBoolConverter.getBooleanArray(value);
            OpticalTempOTEnable = AlarmEnable[0];
            BoardTempOTEnable = AlarmEnable[1];
            PreCurrentLowEnable = AlarmEnable[2];
            SeedTECEnable = AlarmEnable[3];
            SeedPulseLoseEnable = AlarmEnable[4];
            PowerSpullyLowEnable = AlarmEnable[5];
            OpticalTempLTEnable = AlarmEnable[6];
            BoardTempLTEnable = AlarmEnable[7];
        }
        /// <summary>
        /// Uses the same index-to-alarm order as AlarmLEDEn and AlarmLEDstatus, so index 0 is the
        /// optical over-temperature count and index 7 the board low-temperature count. The
        /// converter must return at least eight strings or the indexing throws.
        /// </summary>
        private void AlarmLEDTimes(byte[] value, int num)
        {
            string[] AlarmTimes = ByteBoolConverter.GetStringValue(value);
            OpticalTempOTTimes = AlarmTimes[0];
            BoardTempOTTimes = AlarmTimes[1];
            PreCurrentLowTimes = AlarmTimes[2];
            SeedTECTimes = AlarmTimes[3];
            SeedPulseLoseTimes = AlarmTimes[4];
            PowerSpullyLowTimes = AlarmTimes[5];
            OpticalTempLTTimes = AlarmTimes[6];
            BoardTempLTTimes = AlarmTimes[7];
        }
        /// <summary>
        /// Sets the eight alarm lamps in the shared index order. It writes no log itself; the
        /// caller logs afterwards.
        /// </summary>
        private void AlarmLEDstatus(byte[] value, int num)
        {
            bool[] AlarmLed = ByteBoolConverter.getBooleanArray(value);
            OpticalTempOTLED = AlarmLed[0];
            BoardTempOTLED = AlarmLed[1];
            PreCurrentLowLED = AlarmLed[2];
            SeedTECLED = AlarmLed[3];
            SeedPulseLoseLED = AlarmLed[4];
            PowerSpullyLowLED = AlarmLed[5];
            OpticalTempLTLED = AlarmLed[6];
            BoardTempLTLED = AlarmLed[7];
        }
        /// <summary>
        /// Takes the first four 16-bit values as the board, optical and TEC temperatures and the
        /// current, then chooses LaserType and the language resources from the TEC value. A
        /// resource dictionary is loaded on every analog status frame, even when the choice has not
        /// changed.
        /// </summary>
        private void AnlogSignalStatus(byte[] value, int num)
        {
            ushort[] intvalue = ByteBoolConverter.GetIntValue(value);
            ResourceDictionary myResourceDictionary = null;
            BoardTemp = intvalue[0];
            OpticalTemp = intvalue[1];
            TECTemp = intvalue[2];
            PowCurrent = intvalue[3];
            // TECTemp comes from a ushort, so it cannot be negative and the test is true only for
            // 0. Zero gives LaserType 1 and the EN_Q or CH_Q dictionary. Any nonzero value gives
            // LaserType 0 and the en_us or DefaultLanguage dictionary.
            if (TECTemp < 1)
            {
                LaserType = 1;
                // Only the exact text "en_us" picks the English file. Any other language name
                // picks CH_Q or DefaultLanguage.
                if (MainWindow.langName == "en_us")
                {
                    myResourceDictionary = Application.LoadComponent(new Uri("language\\EN_Q.xaml", UriKind.Relative)) as ResourceDictionary;
                }
                else
                {
                    myResourceDictionary = Application.LoadComponent(new Uri("language\\CH_Q.xaml", UriKind.Relative)) as ResourceDictionary;
                }
            }
            else
            {
                LaserType = 0;
                if (MainWindow.langName == "en_us")
                {
                    myResourceDictionary = Application.LoadComponent(new Uri("language\\en_us.xaml", UriKind.Relative)) as ResourceDictionary;
                }
                else
                {
                    myResourceDictionary = Application.LoadComponent(new Uri("language\\DefaultLanguage.xaml", UriKind.Relative)) as ResourceDictionary;
                }
            }
            // The dictionary added by the previous analog status frame is replaced, so only one
            // stays merged. Lookups are resolved against the last merged dictionary first, so the
            // newest one takes effect.
            Application.Current.Resources.MergedDictionaries.Remove(langDictionary);
            // Keeping the reference lets the next frame remove exactly this instance.
            // langDictionary starts null, so the first frame has no earlier dictionary to take
            // out.
            langDictionary = myResourceDictionary;
            Application.Current.Resources.MergedDictionaries.Add(myResourceDictionary);

        }
        /// <summary>
        /// Needs at least twelve flags from the converter. Flags 0 to 3 go to the PA, MO, red and
        /// enable lamps, and flags 4 to 11 go to D7 down to D0.
        /// </summary>
        private void LEDStatus(byte[] value)
        {
            bool[] AlarmLed = ByteBoolConverter.getBooleanArray(value);
            PALED = AlarmLed[0];
            MOLED = AlarmLed[1];
            RedLED = AlarmLed[2];
            EnableLED = AlarmLed[3];
            D7 = AlarmLed[4];
            D6 = AlarmLed[5];
            D5 = AlarmLed[6];
            D4 = AlarmLed[7];
            D3 = AlarmLed[8];
            D2 = AlarmLed[9];
            D1 = AlarmLed[10];
            D0 = AlarmLed[11];

            // isPAon mirrors the last PA state sent out, so "isPAon" is broadcast only on a
            // change. It starts false, so the first frame with the PA off sends nothing and the
            // first with it on sends true.
            if (this.isPAon != PALED)
            {
                this.isPAon = PALED;
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Boolean>(PALED, "isPAon");
            }

        }

        private bool isPAon;
        /// <summary>
        /// The language dictionary this view model last merged into the application resources.
        /// </summary>
        private ResourceDictionary langDictionary;
        #endregion
        /// <summary>
        /// Sender taken from MainWindow in the constructor. Only onLaserAlarmCommandExecuted uses
        /// it.
        /// </summary>
        RS232_send mode_send;
        /// <summary>
        /// Static, so every instance shares one value. It is 1 when the last analog status frame
        /// had TECTemp 0, and 0 otherwise. ShowReceiveInfo reads it.
        /// </summary>
        public static short LaserType;
        /// <summary>
        /// Payload of the most recent frame of any command. The two log helpers read it.
        /// </summary>
        private byte[] ReceiveByteData;
    }
}
