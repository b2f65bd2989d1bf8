/*
 * Plain holder pairing an integer command with its byte payload.
 */
using DrateVan.Common;
using System.Windows;

namespace DrateVan.RS232Class
{
    public class RS232Data
    {
        public int IntCommand;
        public byte[] ByteData;
    }
}
