/*
 * Sends command frames over a serial link one at a time, with acknowledgement and resend. The
 * SendData overloads build each frame as two command bytes, one length byte and the payload, and
 * queue it. A background thread started by the constructor takes the oldest frame, hands it to
 * Data_send, and polls until the public command field equals the frame's first two bytes. Each 500
 * ms without that match it resends, and after the fourth resend it reports failure. Both events
 * need handlers before any frame is queued, because the worker invokes them directly.
 */
using DrateVan.ucAlarm;
using System;
using System.Threading;
using DrateVan.Common;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Resources;

namespace DrateVan.RS232Class
{
    public class RS232_send
    {
        public delegate void GetSendListLengths(int value);
        public delegate bool SerialPortWrite(byte[] value);
        public delegate void isSucceed(bool value);
        public int data = new int();
        public Thread RS232TimeOverThread;
        /// <summary>
        /// Scratch payload bytes, overwritten by every SendData call before the frame is built.
        /// </summary>
        private byte[] rs232_d;
        private byte[] rs232_c = new byte[2];
        /// <summary>
        /// Acknowledgement slot compared with the sent frame's first two bytes. It is replaced with
        /// zeros after each match so a stale value cannot acknowledge the next frame.
        /// </summary>
        public byte[] command = new byte[2];

        public int error_times = 0;
        /// <summary>
        /// When false, the worker stops waiting for the current frame without raising
        /// Rs232_isSucceed. That frame is already dequeued, so it is dropped.
        /// </summary>
        public bool isConnect = true;

        /// <summary>
        /// Static, so every instance shares this one lock.
        /// </summary>
        private static object objlock = new object();
        /// <summary>
        /// True while SendDataListAdd builds and adds a frame. Meanwhile the worker skips dequeuing
        /// and SendData refuses new frames.
        /// </summary>
        public bool ListWriteFlag = false;
        /// <summary>
        /// FIFO of complete frames waiting to be sent.
        /// </summary>
        private List<byte[]> SendRecvBuffer = new List<byte[]>();

        public event SerialPortWrite Data_send;
        public event isSucceed Rs232_isSucceed;

        public RS232_send()
        {
            // The thread loops forever; as a background thread it ends with the process.
            RS232TimeOverThread = new Thread(Rs232OT);
            RS232TimeOverThread.IsBackground = true;
            RS232TimeOverThread.Start();
        }
        private int Rs232Error(int arg)
        {
            return 1;
        }

        /// <summary>
        /// Returns true while the gap is at most 500 ms and false once it is over.
        /// </summary>
        public bool WithinTimeout(DateTime old_time, DateTime newTime)
        {
            {
                // A gap of exactly 500 ms still counts as within the timeout, and 501 ms does not.
                if ((newTime - old_time).TotalMilliseconds > 500)
                {
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// Worker loop: at most one frame is in flight, and the next one is taken only after the
        /// current one is acknowledged, fails, or isConnect goes false.
        /// </summary>
        private void Rs232OT()
        {
            byte[] command_tmp = new byte[2];
            while (true)
            {
                if(ListWriteFlag == false && SendRecvBuffer.Count > 0)
                {
                    byte[] temp = this.GetListFirstArray();
                    // Keep the command bytes so the acknowledgement check does not depend on the
                    // frame array.
                    command_tmp[0] = temp[0];
                    command_tmp[1] = temp[1];
                    Data_send(temp);
                    error_times = 0;
                    // Start the 500 ms window for the first transmission.
                    DateTime old_time = DateTime.Now;
                    while (true)
                    {
                        if (!isConnect)
                            break;
                        // Success only when both bytes match. For a frame starting 0x02,0x01,
                        // command must hold exactly {0x02,0x01}.
                        if (command[0] == command_tmp[0] && command[1] == command_tmp[1])
                        {
                            command = new byte[2];
                            error_times = 0;
                            Rs232_isSucceed(true);
                            break;
                        }
                        else
                        {
                            // The window restarts on each resend, so every copy gets its own 500
                            // ms.
                            if (!WithinTimeout(old_time, DateTime.Now))
                            {
                                old_time = DateTime.Now;
                                Data_send(temp);
                                // error_times counts the resends of this frame only.
                                error_times++;
                                // Trace: resends at about 0.5, 1.0, 1.5 and 2.0 s push error_times
                                // to 4, so failure comes after five transmissions. The fifth copy
                                // is not waited on.
                                if (error_times > 3)
                                {
                                    Rs232_isSucceed(false);
                                    // Shown from the worker thread, so the loop does not continue
                                    // until the box is dismissed.
                                    MessageBox.Show(Application.Current.Resources["m_Com_error"] as string);
                                    break;
                                }
                                    
                            }
                        
                        }
                    }
                }
                
                // This pause applies only between frames; the inner wait loop polls without
                // sleeping.
                Thread.Sleep(10);
            }
        }

        private void OnRS232TOThreadError()
        {
        }

        /// <summary>
        /// BitConverter gives the command in machine byte order; on little-endian hardware 0x0102
        /// becomes {0x02,0x01}. The string is encoded with Encoding.Default.
        /// </summary>
        public void SendData(ushort IntCommand, string StringData)
        {
            rs232_c = BitConverter.GetBytes(IntCommand);
            rs232_d = System.Text.Encoding.Default.GetBytes(StringData);
            // A frame arriving while another is being added is discarded after the message, not
            // queued.
            if (ListWriteFlag == true)
            {
                MessageBox.Show("正在写List");
                return;
            }
            SendDataListAdd(rs232_c, rs232_d); //为做重发准备
        }
        public void SendData(ushort IntCommand, byte[] ByteData)
        {
            rs232_c = BitConverter.GetBytes(IntCommand);
            rs232_d = ByteData;
            if (ListWriteFlag == true)
            {
                MessageBox.Show("正在写List");
                return;
            }
            SendDataListAdd(rs232_c, rs232_d);//为做重发准备
        }
        /// <summary>
        /// Payload is always two bytes here, so the length byte is 2.
        /// </summary>
        public void SendData(ushort IntCommand, ushort IntData)
        {
            rs232_c = BitConverter.GetBytes(IntCommand);
            rs232_d = BitConverter.GetBytes(IntData);
            if (ListWriteFlag == true)
            {
                MessageBox.Show("正在写List");
                return;
            }
            SendDataListAdd(rs232_c, rs232_d);//为做重发准备
        }
        /// <summary>
        /// Frame layout: [cmd0, cmd1, len, data...]. Example: command bytes {0x02,0x01} with data
        /// {0xAA,0xBB} give {0x02,0x01,0x02,0xAA,0xBB}.
        /// </summary>
        public void SendDataListAdd(byte[] ByteCommand, byte[] ByteData)
        {
            byte[] length = new byte[1];
            ListWriteFlag = true;
            // Only the low 8 bits of the payload length are stored; a 300-byte payload records 44,
            // although all 300 bytes are copied.
            length[0] = (byte)ByteData.Length;
            byte[] temp = new byte[ByteData.Length + 3];
            // ByteCommand must be exactly two bytes; a third byte would be overwritten by the
            // length at index 2.
            ByteCommand.CopyTo(temp, 0);
            length.CopyTo(temp, 2);
            ByteData.CopyTo(temp, 3);
            lock (objlock)
            {
                SendRecvBuffer.Add(temp);
            }
            ListWriteFlag = false;
        }
        /// <summary>
        /// Shares objlock with SendDataListAdd, so a removal never overlaps an add.
        /// </summary>
        public byte[] GetListFirstArray()
        {
            lock (objlock)
            {
                // Takes the oldest frame (FIFO), and throws if the list is empty.
                byte[] temp = SendRecvBuffer[0];
                SendRecvBuffer.RemoveAt(0);
                return temp;
            }
        }
    }
}
