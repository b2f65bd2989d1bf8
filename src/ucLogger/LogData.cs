/*
 * Holds one log entry: source module, log type, key and value text.
 */
using DrateVan.Common;

namespace DrateVan.ucLogger
{
    public class LogData
    {

        public DrateVan.Common.ModuleNum moduleNum;

        public DrateVan.Common.LogType LogType;

        public string key;

        public string Value;
    }
}
