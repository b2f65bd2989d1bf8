/*
 * Builds log entries and broadcasts them on the MVVM Light messenger under the "LogSend" token.
 */
using DrateVan.Common;
using System;
using System.Text;

namespace DrateVan.ucLogger
{
    public class LogWrite
    {

        /// <summary>  
        /// 发送Log数据  
        /// </summary>  
        public static void SendLog(DrateVan.Common.ModuleNum _moduleNum, DrateVan.Common.LogType _LogType, string _key, string _Value)
        {
            LogData LogData = new LogData();

            LogData.moduleNum = _moduleNum;

            LogData.LogType = _LogType;

            LogData.key = _key;

            LogData.Value = _Value;

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(LogData, "LogSend");
        }

        /// <summary>
        /// Converts received bytes to text according to valueType and logs every entry as
        /// MainBoard. Bool reads byte 0, and int reads two bytes in machine order, so {0x10,0x27}
        /// gives 10000 on little-endian PCs. Hex gives text such as "0A-FF", and any other
        /// valueType sends nothing.
        /// </summary>
        public static void logWrite(string key, byte[] ReceiveByteData, DrateVan.Common.LogType logOptType, logValueType valueType )
        {
            switch (valueType)
            {
                case logValueType.isBool:
                    SendLog(ModuleNum.MainBoard, logOptType, key, BitConverter.ToBoolean(ReceiveByteData, 0).ToString());
                    break;
                case logValueType.isInt:
                    SendLog(ModuleNum.MainBoard, logOptType, key, BitConverter.ToUInt16(ReceiveByteData, 0).ToString());
                    break;
                case logValueType.isString:
                    SendLog(ModuleNum.MainBoard, logOptType, key, Encoding.Default.GetString(ReceiveByteData));
                    break;
                case logValueType.isHexArray:
                    SendLog(ModuleNum.MainBoard, logOptType, key,BitConverter.ToString(ReceiveByteData));
               
                    break;
            }
        }
    }
}
