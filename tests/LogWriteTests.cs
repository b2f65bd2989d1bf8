/*
 * Tests that LogWrite.logWrite sends each entry on the LogSend token with the main-board module,
 * the given type and key, and the payload decoded by its value type.
 */
using DrateVan.Common;
using DrateVan.ucLogger;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using Xunit;

namespace DrateVan.Tests
{
    public class LogWriteTests
    {
        [Fact]
        public void LogWrite_DecodesPayloadAndSendsItOnLogSend()
        {
            List<LogData> received = new List<LogData>();
            object recipient = new object();
            Messenger.Default.Register<LogData>(recipient, "LogSend", received.Add);
            try
            {
                LogWrite.logWrite("频率", new byte[] { 0x34, 0x12 }, LogType.Setting, logValueType.isInt);
                LogWrite.logWrite("报警记录", new byte[] { 0x0A, 0xFF }, LogType.Alarm, logValueType.isHexArray);
            }
            finally
            {
                // Unregistering in finally keeps later messages on the shared default messenger
                // out of this list.
                Messenger.Default.Unregister(recipient);
            }

            Assert.Equal(2, received.Count);
            Assert.Equal(ModuleNum.MainBoard, received[0].moduleNum);
            Assert.Equal(LogType.Setting, received[0].LogType);
            Assert.Equal("频率", received[0].key);
            // Bytes 0x34, 0x12 read low byte first give 0x1234, which is 4660.
            Assert.Equal("4660", received[0].Value);
            Assert.Equal(LogType.Alarm, received[1].LogType);
            Assert.Equal("报警记录", received[1].key);
            // With isHexArray, the bytes come out as dashed hex.
            Assert.Equal("0A-FF", received[1].Value);
        }
    }
}
