/*
 * Mirrors a device's control settings in bindable properties, sends the user's changes to the
 * device, and updates itself from the device's replies. Commands from the view reach
 * onLaserSysCommandExecuted as strings, which become SendData writes through the RS232_send shared
 * with MainWindow. Messages on the "RS232Receive" token go to RS232_Data_processing, which either
 * decodes a read reply into properties or logs a write code sent back by the device, using the
 * payload kept in ReceiveByteData. The edit-enable flags are not stored on their own terms but
 * recomputed inside the setters of the inside-control, lock and isPaEn properties. The "isPAon"
 * and "isClosedRs232" messages drive the PA state and the reset to defaults.
 */
using GalaSoft.MvvmLight.Messaging;
using DrateVan.ucSystem;
using DrateVan.ucMonitor;
using DrateVan.Common;
using DrateVan.Common.Converters;
using DrateVan.RS232Class;
using DrateVan.ucLogger;
using Telerik.Windows.Controls;
using System;
using System.Text;
using System.Windows.Input;

namespace DrateVan.ucControl
{
    public class ucControlViewModel : ViewModelBase
    {
        #region 成员

        private const ushort C_R_LEDstatus = 56;

        /// <summary>
        /// The C_ codes used below are passed to SendData as write codes, and when the same code
        /// comes back in a received IntCommand the dispatcher only logs it. The C_R_ codes are
        /// never sent; they are only compared against received IntCommand values.
        /// </summary>
        public const ushort C_ControlSelect = 22;
        public const ushort C_SetPowerPercent = 1;
        public const ushort C_SetFrequence = 2;
        public const ushort C_SetPulseWidth = 3;

        public const ushort C_ControInsideMo = 26;

        public const ushort C_RedEN = 11;
        public const ushort C_LaserEmission = 9;
        public const ushort C_EnableMO = 10;

        public const ushort C_InsideControl = 8;
        public const ushort C_DefFreq = 6;
        public const ushort C_DefPulseWidth = 5;
        public const ushort C_DefSim1 = 4;
        public const ushort C_lockPower = 23;
        public const ushort C_redPower = 24;
        public const ushort C_lockArray = 25;
        public const ushort C_ExtFrePin9Pin23 = 7;

        public const ushort C_FunContinuous = 19;
        public const ushort C_R_PowerPercent = 57;
        public const ushort C_R_InsideControl = 54;
        public const ushort C_R_DefFreq = 52;
        public const ushort C_R_DefPulseWidth = 51;
        public const ushort C_R_DefSim1 = 50;
        public const ushort C_R_lockPower = 71;
        public const ushort C_R_redPower = 72;
        public const ushort C_R_lockArray = 73;
        public const ushort C_R_ExtFrePin9Pin23 = 53;
        public const ushort C_R_FunContinuous = 69;
        public const ushort C_FormulaFactorA = 101;
        public const ushort C_FormulaFactorB = 102;

        private bool _ControlSelect;
        public bool ControlSelect
        {
            get { return _ControlSelect; }
            set
            {
                if (value != _ControlSelect)
                {
                    _ControlSelect = value;
                    this.OnPropertyChanged(() => ControlSelect);
                }
            }
        }
        private string _PowerWalt;
        public string PowerWalt
        {
            get { return _PowerWalt; }
            set
            {
                if (value != _PowerWalt)
                {
                    _PowerWalt = value;
                    this.OnPropertyChanged(() => PowerWalt);
                }
            }
        }
        /// <summary>
        /// Holds the text form of the unsigned 16-bit value in a C_R_PowerPercent reply; nothing
        /// here parses it back to a number.
        /// </summary>
        private string _PowerPercent;
        public string PowerPercent
        {
            get { return _PowerPercent; }
            set
            {
                if (value != _PowerPercent)
                {
                    _PowerPercent = value;
                    this.OnPropertyChanged(() => PowerPercent);
                }
            }
        }

        /// <summary>
        /// Kept in step with SetPowerBit by PercentToBit and BitToPercent, so whichever of the two
        /// was sent last also updates the other.
        /// </summary>
        private ushort _SetPowerPercent;
        public ushort SetPowerPercent
        {
            get { return _SetPowerPercent; }
            set
            {
                if (value != _SetPowerPercent)
                {
                    _SetPowerPercent = value;
                    this.OnPropertyChanged(() => SetPowerPercent);
                }
            }
        }
        private ushort _SetPowerBit;
        public ushort SetPowerBit
        {
            get { return _SetPowerBit; }
            set
            {
                if (value != _SetPowerBit)
                {
                    _SetPowerBit = value;
                    this.OnPropertyChanged(() => SetPowerBit);
                }
            }
        }
        private ushort _SetFrequence;
        public ushort SetFrequence
        {
            get { return _SetFrequence; }
            set
            {
                if (value != _SetFrequence)
                {
                    _SetFrequence = value;
                    this.OnPropertyChanged(() => SetFrequence);
                }
            }
        }

        private ushort _SetPulseWidth;
        public ushort SetPulseWidth
        {
            get { return _SetPulseWidth; }
            set
            {
                if (value != _SetPulseWidth)
                {
                    _SetPulseWidth = value;
                    this.OnPropertyChanged(() => SetPulseWidth);
                }
            }
        }

        private bool _RedEN;
        public bool RedEN
        {
            get { return _RedEN; }
            set
            {
                if (value != _RedEN)
                {
                    _RedEN = value;
                    this.OnPropertyChanged(() => RedEN);
                }
            }
        }

        private bool _LaserEmission;
        public bool LaserEmission
        {
            get { return _LaserEmission; }
            set
            {
                if (value != _LaserEmission)
                {
                    _LaserEmission = value;
                    this.OnPropertyChanged(() => LaserEmission);
                }
            }
        }

        private bool _CustomPW;
        public bool CustomPW
        {
            get { return _CustomPW; }
            set
            {
                if (value != _CustomPW)
                {
                    _CustomPW = value;
                    this.OnPropertyChanged(() => CustomPW);
                }
            }
        }

        private bool _ControlMO;
        public bool ControlMO
        {
            get { return _ControlMO; }
            set
            {
                if (value != _ControlMO)
                {
                    _ControlMO = value;
                    this.OnPropertyChanged(() => ControlMO);
                }
            }
        }

        private bool _InsideControlMO;
        public bool InsideControlMO
        {
            get { return _InsideControlMO; }
            set
            {
                if (value != _InsideControlMO)
                {
                    _InsideControlMO = value;
                    this.OnPropertyChanged(() => InsideControlMO);
                }
            }
        }

        private bool _EnableMO;
        public bool EnableMO
        {
            get { return _EnableMO; }
            set
            {
                if (value != _EnableMO)
                {
                    _EnableMO = value;
                    this.OnPropertyChanged(() => EnableMO);
                }
            }
        }


        private ushort _PulseWidthA;
        public ushort PulseWidthA
        {
            get { return _PulseWidthA; }
            set
            {
                if (value != _PulseWidthA)
                {
                    _PulseWidthA = value;
                    this.OnPropertyChanged(() => PulseWidthA);
                }
            }
        }
        private ushort _PulseWidthB;
        public ushort PulseWidthB
        {
            get { return _PulseWidthB; }
            set
            {
                if (value != _PulseWidthB)
                {
                    _PulseWidthB = value;
                    this.OnPropertyChanged(() => PulseWidthB);
                }
            }
        }
        private ushort _PulseWidthC;
        public ushort PulseWidthC
        {
            get { return _PulseWidthC; }
            set
            {
                if (value != _PulseWidthC)
                {
                    _PulseWidthC = value;
                    this.OnPropertyChanged(() => PulseWidthC);
                }
            }
        }


        /// <summary>
        /// Power editing needs inside control and no power lock, and ignores the PA state. This
        /// setter and the BoollockPower setter each recompute the flag, so the result is the same
        /// whichever one changes last.
        /// </summary>
        private bool _PowerInsideControl;
        public bool PowerInsideControl
        {
            get { return _PowerInsideControl; }
            set
            {
                if (value != _PowerInsideControl)
                {
                    _PowerInsideControl = value;
                    if (BoollockPower == false)    //功率不锁定，是否内控
                        isPowerEditEnable = value;
                    else
                    {
                        isPowerEditEnable = false;
                    }
                    this.OnPropertyChanged(() => PowerInsideControl);
                }
            }
        }

        private bool _isPowerEditEnable;
        public bool isPowerEditEnable
        {
            get { return _isPowerEditEnable; }
            set
            {
                if (value != _isPowerEditEnable)
                {
                    _isPowerEditEnable = value;
                    this.OnPropertyChanged(() => isPowerEditEnable);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        private bool _BTNPowerEditEnable;
        public bool BTNPowerEditEnable
        {
            get { return _BTNPowerEditEnable; }
            set
            {
                if (value != _BTNPowerEditEnable)
                {
                    _BTNPowerEditEnable = value;
                }
                this.OnPropertyChanged(() => BTNPowerEditEnable);
            }
        }

        private bool _isFreqEditEnable;
        public bool isFreqEditEnable
        {
            get { return _isFreqEditEnable; }
            set
            {
                if (value != _isFreqEditEnable)
                {
                    _isFreqEditEnable = value;
                    this.OnPropertyChanged(() => isFreqEditEnable);
                }
            }
        }

        private bool _isPulseEditEnable;
        public bool isPulseEditEnable
        {
            get { return _isPulseEditEnable; }
            set
            {
                if (value != _isPulseEditEnable)
                {
                    _isPulseEditEnable = value;
                    this.OnPropertyChanged(() => isPulseEditEnable);
                }
            }
        }

        /// <summary>
        /// Frequency edits are allowed only when frequency is under inside control, not locked and
        /// the PA is off. This rule is kept together with BoollockFreq and isPaEn.
        /// </summary>
        private bool _FreqInsideControl;
        public bool FreqInsideControl
        {
            get { return _FreqInsideControl; }
            set
            {
                if (value != _FreqInsideControl)
                {
                    _FreqInsideControl = value;
                    if (BoollockFreq == false && isPaEn)    //频率不锁定，PA未开，是否内控
                    {
                        isFreqEditEnable = value;
                    }
                    else
                    {
                        isFreqEditEnable = false;
                    }
                    this.OnPropertyChanged(() => FreqInsideControl);
                }
            }
        }

        /// <summary>
        /// Pulse-width editing follows inside control and the PA state, since there is no
        /// pulse-width lock.
        /// </summary>
        private bool _PWInsideControl;
        public bool PWInsideControl
        {
            get { return _PWInsideControl; }
            set
            {
                if (value != _PWInsideControl)
                {
                    _PWInsideControl = value;
                    // This reads the property, which already holds value, so the flag ends up as
                    // value && isPaEn. For example, value true with isPaEn false leaves editing
                    // off.
                    if (PWInsideControl && isPaEn)    //脉宽内控，PA未开
                    {
                        isPulseEditEnable = value;
                    }
                    else
                    {
                        isPulseEditEnable = false;
                    }
                    this.OnPropertyChanged(() => PWInsideControl);
                }
            }
        }

        private bool _PAInsideControl;
        public bool PAInsideControl
        {
            get { return _PAInsideControl; }
            set
            {
                if (value != _PAInsideControl)
                {
                    _PAInsideControl = value;
                    this.OnPropertyChanged(() => PAInsideControl);
                }
            }
        }

        private bool _MOInsideControl;
        public bool MOInsideControl
        {
            get { return _MOInsideControl; }
            set
            {
                if (value != _MOInsideControl)
                {
                    _MOInsideControl = value;
                    this.OnPropertyChanged(() => MOInsideControl);
                }
            }
        }

        private ushort _DefFreq;
        public ushort DefFreq
        {
            get { return _DefFreq; }
            set
            {
                if (value != _DefFreq)
                {
                    _DefFreq = value;
                    this.OnPropertyChanged(() => DefFreq);
                }
            }
        }

        private ushort _DefPulseWidth;
        public ushort DefPulseWidth
        {
            get { return _DefPulseWidth; }
            set
            {
                if (value != _DefPulseWidth)
                {
                    _DefPulseWidth = value;
                    this.OnPropertyChanged(() => DefPulseWidth);
                }
            }
        }

        private ushort _DefSim1;
        public ushort DefSim1
        {
            get { return _DefSim1; }
            set
            {
                if (value != _DefSim1)
                {
                    _DefSim1 = value;
                    this.OnPropertyChanged(() => DefSim1);
                }
            }
        }

        private ushort _lockPower;
        public ushort lockPower
        {
            get { return _lockPower; }
            set
            {
                if (value != _lockPower)
                {
                    _lockPower = value;
                    this.OnPropertyChanged(() => lockPower);
                }
            }
        }
        private ushort _redPower;
        public ushort redPower
        {
            get { return _redPower; }
            set
            {
                if (value != _redPower)
                {
                    _redPower = value;
                    this.OnPropertyChanged(() => redPower);
                }
            }
        }
        private bool _ExtFre;
        public bool ExtFre
        {
            get { return _ExtFre; }
            set
            {
                if (value != _ExtFre)
                {
                    _ExtFre = value;
                    this.OnPropertyChanged(() => ExtFre);
                }
            }
        }
        private bool _DB25Pin9;
        public bool DB25Pin9
        {
            get { return _DB25Pin9; }
            set
            {
                if (value != _DB25Pin9)
                {
                    _DB25Pin9 = value;
                    this.OnPropertyChanged(() => DB25Pin9);
                }
            }
        }
        private bool _DB25Pin23;
        public bool DB25Pin23
        {
            get { return _DB25Pin23; }
            set
            {
                if (value != _DB25Pin23)
                {
                    _DB25Pin23 = value;
                    this.OnPropertyChanged(() => DB25Pin23);
                }
            }
        }
        private bool _AlarmRed;
        public bool AlarmRed
        {
            get { return _AlarmRed; }
            set
            {
                if (value != _AlarmRed)
                {
                    _AlarmRed = value;
                    this.OnPropertyChanged(() => AlarmRed);
                }
            }
        }
        private bool _BoollockFreq;
        /// <summary>
        /// Locking overrides inside control: with the lock on, editing is off whatever the control
        /// mode. With the PA on, editing is off as well.
        /// </summary>
        public bool BoollockFreq
        {
            get { return _BoollockFreq; }
            set
            {
                if (value != _BoollockFreq)
                {
                    _BoollockFreq = value;
                    // With inside control and isPaEn both true, editing becomes the inverse of the
                    // lock: lock true gives false and lock false gives true. Otherwise editing
                    // stays off.
                    if (FreqInsideControl && isPaEn)    //频率是否内控，PA未开
                    {
                        isFreqEditEnable = !value;
                    }
                    else
                    {
                        isFreqEditEnable = false;
                    }
                    this.OnPropertyChanged(() => BoollockFreq);
                }
            }
        }
        private bool _BoollockPower;
        public bool BoollockPower
        {
            get { return _BoollockPower; }
            set
            {
                if (value != _BoollockPower)
                {
                    _BoollockPower = value;
                    // Power editing is the inverse of the lock only under inside control. Without
                    // it, editing is off whatever the lock says.
                    if (PowerInsideControl)    //功率是否内控
                    {
                        isPowerEditEnable = !value;
                    }
                    else
                    {
                        isPowerEditEnable = false;
                    }
                    this.OnPropertyChanged(() => BoollockPower);
                }
            }
        }

        private bool _InsideSelectEN;
        public bool InsideSelectEN
        {
            get { return _InsideSelectEN; }
            set
            {
                if (value != _InsideSelectEN)
                {
                    _InsideSelectEN = value;
                    this.OnPropertyChanged(() => InsideSelectEN);
                }
            }
        }
        private bool _FunContinuous;
        public bool FunContinuous
        {
            get { return _FunContinuous; }
            set
            {
                if (value != _FunContinuous)
                {
                    _FunContinuous = value;
                    this.OnPropertyChanged(() => FunContinuous);
                }
            }
        }
        private bool _StrengModel;
        public bool StrengModel
        {
            get { return _StrengModel; }
            set
            {
                if (value != _StrengModel)
                {
                    _StrengModel = value;
                    this.OnPropertyChanged(() => StrengModel);
                }
            }
        }

        private bool _isShowStrengModel;
        public bool isShowStrengModel
        {
            get { return _isShowStrengModel; }
            set
            {
                if (value != _isShowStrengModel)
                {
                    _isShowStrengModel = value;
                    this.OnPropertyChanged(() => isShowStrengModel);
                }
            }
        }

        private bool _isPaEn;
        public bool isPaEn
        {
            get { return _isPaEn; }
            set
            {
                if (value != _isPaEn)
                {
                    _isPaEn = value;
                    // When isPaEn turns true, the flags are only raised if their other conditions
                    // hold. They need no lowering in that branch, because while isPaEn was false
                    // every path left them false.
                    if (isPaEn)
                    {
                        //定频模式---1、内控--2、频率不锁定--3、频率启用
                        if (FreqInsideControl == true && BoollockFreq == false)
                        {
                            isFreqEditEnable = true;
                        }
                        //脉宽模式---1、内控--2、脉宽启用
                        if (PWInsideControl)
                        {
                            isPulseEditEnable = true;
                        }
                    }
                    else
                    {
                        isFreqEditEnable = false;
                        isPulseEditEnable = false;
                    }
                    this.OnPropertyChanged(() => isPaEn);
                }
            }
        }

        private bool _isMOCheck;
        public bool isMOCheck
        {
            // The getter returns the negation of what was last assigned. Assigning true makes
            // bindings read false, and the setter compares against the stored value, not the
            // negated one.
            get { return !_isMOCheck; }
            set
            {
                if (value != _isMOCheck)
                {
                    _isMOCheck = value;
                    this.OnPropertyChanged(() => isMOCheck);
                }
            }
        }
        private bool _isguicontrol;
        public bool isguicontrol
        {
            // Inverted in the same way as isMOCheck: assigning true makes the getter return false.
            get { return !_isguicontrol; }
            set
            {
                if (value != _isguicontrol)
                {
                    _isguicontrol = value;
                    this.OnPropertyChanged(() => isguicontrol);
                }
            }
        }
        private bool _FreExtEnable;
        public bool FreExtEnable
        {
            get { return _FreExtEnable; }
            set
            {
                // The incoming value is ignored unless McuVersion matches one of two exact
                // strings, the first only when LaserType is 1. In that case the stored value is
                // its inverse, so the dispatcher's assignment of true yields false. Otherwise the
                // stored value is always true. PropertyChanged fires on every set.
                if ((ucMonitorViewModel.LaserType == 1 && ucSystemViewModel.McuVersion == "20200416") || (ucSystemViewModel.McuVersion == "20200702"))
                {
                    _FreExtEnable = !value;
                }
                else
                {
                    _FreExtEnable = true;
                }
                this.OnPropertyChanged(() => FreExtEnable);
            }
        }


        private ushort _PreferredWay;
        public ushort PreferredWay
        {
            get { return _PreferredWay; }
            set
            {
                if (value != _PreferredWay)
                {
                    _PreferredWay = value;
                    this.OnPropertyChanged(() => PreferredWay);
                }
            }
        }


        /// <summary>
        /// Filled only from the payload of received code 63.
        /// </summary>
        private string _sn;

        public string Sn
        {
            get { return _sn; }
            set
            {
                if (value != _sn)
                {
                    _sn = value;
                    this.OnPropertyChanged(() => Sn);
                }
            }
        }

        #endregion

        #region COMMend
        public ICommand LaserSysCommand { get; set; }
        #endregion

        /// <summary>
        /// Taken from MainWindow.mode_send in the constructor; every write in this class goes
        /// through this one instance.
        /// </summary>
        private RS232_send mode_send;
        public static bool Laser_En = false;
        /// <summary>
        /// Holds the payload of the message being dispatched, so the log helpers can read it. It is
        /// overwritten by each new message.
        /// </summary>
        private byte[] ReceiveByteData;

        #region 初始化

        /// <summary>
        /// Sets the same defaults that IsClosedRs232 restores, then subscribes to Messenger. The
        /// setters do not send anything, so assigning before mode_send is read is harmless.
        /// </summary>
        public ucControlViewModel()
        {
            //检查复位时重置设备相对高一的对象属性值
            SetPowerPercent = 0;
            SetFrequence = 50;
            SetPulseWidth = 200;

            //设置为内部控制
            InsideSelectEN = true;
            InsideControlMO = false;
            ControlMO = false;
            // MainWindow.mode_send must already be assigned when this view model is built, or
            // every later SendData call fails on null.
            mode_send = MainWindow.mode_send;
            isPaEn = true;
            ControlSelect = true;
            AlarmRed = true;

            GC.Collect();


            LaserSysCommand = new DelegateCommand(onLaserSysCommandExecuted);
            // The tokens must match the ones the senders use; a message sent on any other token
            // never reaches these handlers.
            Messenger.Default.Register<RS232Data>(this, "RS232Receive", RS232_Data_processing);
            Messenger.Default.Register<bool>(this, "isPAon", IsPaOn);
            Messenger.Default.Register<bool>(this, "isClosedRs232", IsClosedRs232);
        }

        //串口是否连接成功
        public void IsClosedRs232(bool obj)
        {

            // Only false triggers work: the view state returns to the constructor's defaults and
            // the off states are written to the device. True is ignored.
            if (!obj)
            {
                SetPowerPercent = 0;
                SetFrequence = 50;
                SetPulseWidth = 200;
                isMOCheck = false;
                LaserEmission = false;
                EnableMO = false;
                ControlSelect = true;
                ControlMO = false;
                MOInsideControl = false;
                isguicontrol = false;

                mode_send.SendData(C_LaserEmission, Convert.ToUInt16(LaserEmission));
                // Blocks the calling thread for 100 ms between writes, so the four writes go out
                // spaced apart and in this order.
                System.Threading.Thread.Sleep(100);
                mode_send.SendData(C_EnableMO, Convert.ToUInt16(EnableMO));
                System.Threading.Thread.Sleep(100);
                mode_send.SendData(C_ControlSelect, 0);
                System.Threading.Thread.Sleep(100);
                // This is checked before InsideSelectEN is forced true, so the inside-control bits
                // are only sent if the panel was already in the free mode.
                if (InsideSelectEN)
                {
                    mode_send.SendData(C_InsideControl, InternalExternalSwitch());
                }
                InsideSelectEN = true;
            }
        }

        private void IsPaOn(bool obj)
        {
            // isPaEn is the inverse of the message, so it is true while the PA is reported off,
            // which is when frequency and pulse-width editing may be enabled.
            isPaEn = !obj;
        }
        #endregion

        #region 数据处理

        private void RS232_Data_processing(RS232Data obj)
        {
            int key = obj.IntCommand;
            byte[] byteData = obj.ByteData;
            // Must be stored before the switch, because logWrite and the other log helpers read
            // this field instead of taking the payload as an argument.
            ReceiveByteData = byteData;

            // Runs for every received message, whatever its code, re-evaluating FreExtEnable
            // against the current McuVersion.
            FreExtEnable = true;

            switch (key)
            {
                #region Function code
                case C_R_PowerPercent:
                    // BitConverter.ToUInt16 reads the first two bytes in the machine's byte order
                    // and throws if the payload is shorter than two bytes.
                    PowerPercent = BitConverter.ToUInt16(byteData, 0).ToString();
                    break;
                case C_R_InsideControl:
                    ReadInsideControl(byteData);
                    break;
                case C_R_DefFreq:
                    DefFreq = BitConverter.ToUInt16(byteData, 0);
                    break;
                case C_R_DefPulseWidth:
                    DefPulseWidth = BitConverter.ToUInt16(byteData, 0);
                    break;
                case C_R_DefSim1:
                    DefSim1 = BitConverter.ToUInt16(byteData, 0);
                    break;
                case C_R_ExtFrePin9Pin23:
                    ReadExtFrePin9Pin23(byteData);
                    break;
                #endregion
                #region write code
                case C_ControlSelect:
                    logWrite("GUI控制？", false);
                    break;
                case C_SetPowerPercent:
                    logWrite("功率", true);
                    break;
                case C_SetFrequence:
                    logWrite("频率", true);
                    break;
                case C_SetPulseWidth:
                    logWrite("脉宽", true);
                    break;
                case C_RedEN:
                    logWrite("红光？", false);
                    // This tests the local RedEN, not the echoed byte. It only clears
                    // LaserEmission and EnableMO in the view and sends nothing to the device.
                    if (RedEN)
                    {
                        LaserEmission = EnableMO = false;
                    }
                    break;
                case C_LaserEmission:
                    logWrite("PA？", false);
                    break;
                case C_EnableMO:
                    logWrite("MO？", false);
                    break;
                case C_InsideControl:
                    logWriteInsideControl("内外控？");
                    break;
                case C_DefFreq:
                    logWrite("锁定频率", true);
                    break;
                case C_DefPulseWidth:
                    logWrite("默认脉宽", true);
                    break;
                case C_DefSim1:
                    logWrite("Simmer", true);
                    break;
                case C_lockPower:
                    logWrite("锁定功率", true);
                    break;
                case C_redPower:
                    logWrite("红光功率", true);
                    break;
                case C_lockArray:
                    logWriteLockArray("锁定频率/脉宽");
                    break;
                case C_ExtFrePin9Pin23:
                    logWriteExtFrePin9Pin23("ExtFrePin9Pin23");
                    break;
                #endregion
                // Stores the first two payload bytes as an unsigned number; no named constant is
                // defined for this code.
                case 40:
                    PreferredWay = BitConverter.ToUInt16(byteData, 0);
                    break;
                #region read code
                case C_R_lockPower:
                    // Undoes PercentToBit, since 2048 / 50 = 40.96, so 4096 reads back as 100. The
                    // result is rounded, so the truncated count that PercentToBit sent for 10
                    // (409) reads back as 10, not 9.
                    lockPower = (ushort)Math.Round(BitConverter.ToUInt16(byteData, 0) / 40.96);
                    break;
                case C_R_redPower:
                    redPower = BitConverter.ToUInt16(byteData, 0);
                    break;
                case C_R_lockArray:
                    ReadLockArray(byteData);
                    break;

                #endregion
                case 63:
                    // Decodes the whole payload with the platform default encoding, so any padding
                    // bytes become part of Sn.
                    Sn = Encoding.Default.GetString(byteData);
                    break;
                case 105:
                    // Any message with this code shows the control, whatever the payload; nothing
                    // in this class sets it back to false.
                    isShowStrengModel = true;
                    break;
                default:
                    break;
            }
        }

        private void ReadLockArray(byte[] byteData)
        {
            // Index 0 is the frequency lock and index 1 the power lock. Each setter recomputes its
            // edit flag as it is assigned.
            bool[] MAddr = ByteBoolConverter.getBooleanArray(byteData);
            BoollockFreq = MAddr[0];
            BoollockPower = MAddr[1];
        }

        //记录操作流水

        private void logWriteLockArray(string v)
        {
            // Decodes the same flags as ReadLockArray, but from the stored payload, and turns them
            // into text for the log.
            bool[] MAddr = ByteBoolConverter.getBooleanArray(ReceiveByteData);
            string sq = MAddr[0] ? "锁定频率," : "频率不锁定,";
            string dw = MAddr[1] ? "锁定功率," : "功率不锁定,";
            string s = sq + dw;
            LogWrite.SendLog(ModuleNum.MainBoard, LogType.Setting, v, s);
        }

        private void logWrite(string key, bool isInt16)
        {
            // With isInt16 false, the value is the first byte read as a boolean, so any nonzero
            // byte logs as True.
            if (isInt16)
            {
                LogWrite.SendLog(ModuleNum.MainBoard, LogType.Setting, key, BitConverter.ToUInt16(ReceiveByteData, 0).ToString());
            }
            else
            {
                LogWrite.SendLog(ModuleNum.MainBoard, LogType.Setting, key, BitConverter.ToBoolean(ReceiveByteData, 0).ToString());
            }
        }
        private void logWriteInsideControl(string key)
        {
            // Indexes 0 to 4 match the order ReadInsideControl uses: MO, PA, pulse width,
            // frequency, power.
            bool[] MAddr = ByteBoolConverter.getBooleanArray(ReceiveByteData);
            string mo = MAddr[0] ? "MO内," : "MO外,";
            string pa = MAddr[1] ? "PA内," : "PA外,";
            string mk = MAddr[2] ? "脉宽内," : "脉宽外,";
            string pl = MAddr[3] ? "频率内," : "频率外,";
            string gl = MAddr[4] ? "功率内," : "功率外,";
            string s = mo + pa + mk + pl + gl;
            LogWrite.SendLog(ModuleNum.MainBoard, LogType.Setting, key, s);
        }

        private void logWriteExtFrePin9Pin23(string key)
        {
            // Indexes 0 to 3 and 5 match ReadExtFrePin9Pin23. Index 4 is not written to the log
            // text.
            bool[] MAddr = ByteBoolConverter.getBooleanArray(ReceiveByteData);

            string s1 = MAddr[0] ? "Pin9启用," : "Pin9禁用,";
            string s2 = MAddr[1] ? "Pin23启用," : "Pin23禁用,";
            string s3 = MAddr[2] ? "外部频率," : "内部频率,";
            string s4 = MAddr[3] ? "风扇调速," : "风扇不调速,";
            string s6 = MAddr[5] ? "性能模式打开," : "性能模式关闭,";
            string s = s1 + s2 + s3 + s4 + s6;
            LogWrite.SendLog(ModuleNum.MainBoard, LogType.Setting, key, s);
        }


        #endregion

        #region data analysis Revise the page

        private void ReadExtFrePin9Pin23(byte[] value)
        {
            // Needs at least six flags from getBooleanArray; index 5 is read as StrengModel.
            bool[] MAddr = ByteBoolConverter.getBooleanArray(value);
            DB25Pin9 = MAddr[0];
            DB25Pin23 = MAddr[1];
            ExtFre = MAddr[2];
            FunContinuous = MAddr[3];
            AlarmRed = MAddr[4];
            StrengModel = MAddr[5];
        }

        private void ReadInsideControl(byte[] value)
        {
            // The order matters for the edit flags: the PW, frequency and power setters each
            // recompute their flag from the lock and PA state as they stand at that moment.
            bool[] MAddr = ByteBoolConverter.getBooleanArray(value);
            MOInsideControl = MAddr[0];
            PAInsideControl = MAddr[1];
            PWInsideControl = MAddr[2];
            FreqInsideControl = MAddr[3];
            PowerInsideControl = MAddr[4];
        }
        #endregion

        #region 页面操作

        private void onLaserSysCommandExecuted(object obj)
        {
            // The command parameter must be one of the strings below; any other string matches no
            // case and does nothing, and a null parameter throws here.
            string op = obj.ToString();

            switch (op)
            {
                case "ControlSelectGUI":
                    // Ignored while ControlMO is on. Otherwise it writes 1 to C_ControlSelect and
                    // leaves the free mode, which InsideSelectEN false marks.
                    if (!ControlMO)
                    {
                        mode_send.SendData(C_ControlSelect, 1);
                        isMOCheck = true;
                        InsideSelectEN = false;
                        InsideControlMO = false;
                        MOInsideControl = true;

                        // {255, 255} turns every flag on, so all five controls become
                        // inside-controlled in the view. Nothing is sent to the device for this.
                        ReadInsideControl(new byte[] { 255, 255 });
                    }
                    break;
                case "ControlSelectFreedom":
                    {
                        // Writes 0 and restores the free mode. isMOCheck false makes its getter
                        // read true again.
                        mode_send.SendData(C_ControlSelect, 0);
                        isMOCheck = false;
                        InsideSelectEN = true;
                        InsideControlMO = false;
                    }
                    break;


                case "SetPowerPercent":
                    // The percentage is converted to a count before sending; PercentToBit also
                    // updates SetPowerBit to match.
                    mode_send.SendData(C_SetPowerPercent, PercentToBit(SetPowerPercent));
                    break;
                case "SetPowerBit":
                    // The raw count is sent as it is, then shown back as a percentage. For
                    // example, 2048 displays as 50.
                    mode_send.SendData(C_SetPowerPercent, SetPowerBit);
                    BitToPercent();
                    break;
                case "SetFrequence":
                    mode_send.SendData(C_SetFrequence, SetFrequence);
                    break;
                case "SetPulseWidth":
                    mode_send.SendData(C_SetPulseWidth, SetPulseWidth);
                    break;
                case "RedEN":
                    mode_send.SendData(C_RedEN, Convert.ToUInt16(RedEN));
                    break;
                case "LaserEmission":
                    // When ControlMO is off, isControlMO first writes EnableMO with the same
                    // state, so the MO write goes out before the PA write.
                    isControlMO(LaserEmission);
                    mode_send.SendData(C_LaserEmission, Convert.ToUInt16(LaserEmission));
                    break;
                case "ControlMO":
                    if (ControlMO)
                    {
                        // While ControlMO is on, EnableMO follows the current LaserEmission and MO
                        // becomes inside-controlled.
                        EnableMO = LaserEmission;
                        MOInsideControl = true;
                        InsideControlMO = false;
                        isguicontrol = true;
                    }
                    else
                    {
                        InsideControlMO = false;
                        MOInsideControl = false;
                        isguicontrol = false;
                    }
                    // In the GUI mode (InsideSelectEN false), MO stays inside-controlled and
                    // nothing is sent. In the free mode, the whole inside-control word is written.
                    if (InsideSelectEN == false)
                    {
                        MOInsideControl = true;
                    }
                    else
                    {
                        mode_send.SendData(C_InsideControl, InternalExternalSwitch());    //MO激光控制台内外
                    }
                    break;
                case "EnableMO":
                    mode_send.SendData(C_EnableMO, Convert.ToUInt16(EnableMO));
                    break;

                case "InsideControl":
                    mode_send.SendData(C_InsideControl, InternalExternalSwitch());
                    break;

                case "DefFreq":
                    mode_send.SendData(C_DefFreq, DefFreq);
                    break;
                case "DefPulseWidth":
                    mode_send.SendData(C_DefPulseWidth, DefPulseWidth);
                    break;
                case "DefSim1":
                    mode_send.SendData(C_DefSim1, DefSim1);
                    break;
                case "ExtFrePin9Pin23":
                    mode_send.SendData(C_ExtFrePin9Pin23, ExtFrePin9Pin23());
                    break;

                case "BoolLockArray":
                    mode_send.SendData(C_lockArray, SendLockArray());
                    break;
                case "LockPower":
                    // PercentToBit also overwrites SetPowerBit, so sending the power lock changes
                    // the count shown for the power setting.
                    mode_send.SendData(C_lockPower, PercentToBit(lockPower));
                    break;
                case "RedPower":
                    mode_send.SendData(C_redPower, redPower);
                    break;
            }
        }
        #endregion

        #region 小工具
        /// <summary>
        /// 锁定频率/功率
        /// </summary>
        /// <returns></returns>
        private byte[] SendLockArray()
        {
            // The flags are listed in the reverse of the order ReadLockArray takes them from a
            // reply; keep both orders matched when adding a flag.
            bool[] bArray = {
                BoollockPower,
                BoollockFreq
            };

            return ByteBoolConverter.getByteArray(bArray);
        }
        private byte[] ExtFrePin9Pin23()
        {
            // Reverse of the read order in ReadExtFrePin9Pin23, in the same way as SendLockArray.
            bool[] bArray = new bool[]{
                StrengModel,
                AlarmRed,
                FunContinuous,
                ExtFre,
                DB25Pin23,
                DB25Pin9
            };

            return ByteBoolConverter.getByteArray(bArray);
        }

        public byte[] InternalExternalSwitch()
        {
            // Reverse of the order ReadInsideControl reads: power first here, MO first there.
            bool[] bArray = new bool[]{
                PowerInsideControl,    //设定功率方式里面是否被内外控制
                FreqInsideControl,    //调节PRF方式里面进行内外控制
                PWInsideControl,      //调节PW方式里面是否被内外控制
                PAInsideControl,
                MOInsideControl
            };

            return ByteBoolConverter.getByteArray(bArray);
        }


        private void isControlMO(bool pa)
        {
            // Only when MO is not under separate control does the PA state also drive MO.
            if (!this.ControlMO)
            {
                mode_send.SendData(C_EnableMO, Convert.ToUInt16(pa));
            }
        }
        private ushort PercentToBit(ushort iValue)
        {
            // The product is computed as an int, then truncated. For example, 50 gives 2048, 100
            // gives 4096, and 10 gives 20480 / 50 = 409.6, stored as 409. The cast keeps only the
            // low 16 bits, so inputs must stay below 1600.
            ushort Bit_t = (ushort)(iValue * 2048 / 50);
            SetPowerBit = Bit_t;
            return Bit_t;
        }

        private void BitToPercent()
        {
            // Integer division floors: 4096 gives 100, but 409 gives 20450 / 2048 = 9.98, stored
            // as 9, so a round trip through PercentToBit can lose one percent.
            SetPowerPercent = (ushort)(SetPowerBit * 50 / 2048);
        }
        #endregion

    }
}
