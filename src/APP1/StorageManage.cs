/*
 * Holds a copy of the window's settings. The setters take values from the form, writer saves them
 * all at once, and read loads them back for the getters. Until read finds a file, the getters
 * return the initial values: 9600, 8, 1, the no-parity text, false switches, module 0 and AT. read
 * matches each line by its position in writer's fixed order of ten lines, not by its name.
 */
using System;
using System.IO;
using System.Text;

namespace APP1
{
    /// <summary>
    /// Keeps the window's settings between runs in a plain settings file beside the program, one
    /// "name=value" line each. The send text comes last and takes the rest of the file, so it may
    /// hold several lines.
    /// </summary>
    class StorageManage
    {
        /// <summary>
        /// BaseDirectory is the program's folder, so the file lands beside the executable whatever
        /// the current directory is.
        /// </summary>
        private static readonly String filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setting.ini");

        private String baudRate = "9600";
        private String datLen = "8";
        private String stopLen = "1";
        /// <summary>
        /// Parity is kept as the text shown in the parity box, not as a Parity value.
        /// </summary>
        private String crcLen = "无校验";
        private bool rtsState;
        private bool hexShowState;
        private bool hexSendState;
        private bool newLineState;
        private String sendData = "AT";
        private int switchModule;

        public void setHwParam(String baudRate, String datLen, String stopLen, String crcLen)
        {
            this.baudRate = baudRate;
            this.datLen = datLen;
            this.stopLen = stopLen;
            this.crcLen = crcLen;
        }

        public void setSwitch(bool rtsState, bool hexShowState, bool hexSendState, bool newLineState)
        {
            this.rtsState = rtsState;
            this.hexShowState = hexShowState;
            this.hexSendState = hexSendState;
            this.newLineState = newLineState;
        }

        public void setSoftwareData(String sendData, int switchModule)
        {
            this.sendData = sendData;
            this.switchModule = switchModule;
        }

        /// <summary>
        /// Append(bool) writes True or False, which bool.Parse accepts back. The send text goes
        /// last with no trailing '\n', so its own line breaks survive the ten-way split in read.
        /// None of the first nine values may contain '\n', or every later line shifts by one
        /// position. WriteAllText replaces the whole file each time.
        /// </summary>
        public void writer()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("baudRate=").Append(baudRate).Append('\n');
            sb.Append("datLen=").Append(datLen).Append('\n');
            sb.Append("stopLen=").Append(stopLen).Append('\n');
            sb.Append("crcLen=").Append(crcLen).Append('\n');
            sb.Append("rts=").Append(rtsState).Append('\n');
            sb.Append("hexShow=").Append(hexShowState).Append('\n');
            sb.Append("hexSend=").Append(hexSendState).Append('\n');
            sb.Append("newLine=").Append(newLineState).Append('\n');
            sb.Append("module=").Append(switchModule).Append('\n');
            sb.Append("sendData=").Append(sendData);
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Without a settings file (the first start) the form's own defaults stay.
        /// </summary>
        public void read()
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            String[] lines = File.ReadAllText(filePath, Encoding.UTF8).Split(new char[] { '\n' }, 10);
            baudRate = value(lines[0]);
            datLen = value(lines[1]);
            stopLen = value(lines[2]);
            crcLen = value(lines[3]);
            rtsState = bool.Parse(value(lines[4]));
            hexShowState = bool.Parse(value(lines[5]));
            hexSendState = bool.Parse(value(lines[6]));
            newLineState = bool.Parse(value(lines[7]));
            switchModule = int.Parse(value(lines[8]));
            sendData = value(lines[9]);
        }

        /// <summary>
        /// Returns everything after the first '=', so only that one splits and sendData=AT+X=1
        /// gives AT+X=1. The name before '=' is never checked. A line without '=' gives IndexOf -1
        /// and so returns the whole line.
        /// </summary>
        private static String value(String line)
        {
            return line.Substring(line.IndexOf('=') + 1);
        }

        public String getBaudRate() { return baudRate; }

        public String getDatLen() { return datLen; }

        public String getStopLen() { return stopLen; }

        public String getCrcLen() { return crcLen; }

        public bool isCheckRtsState() { return rtsState; }

        public bool isHexShowState() { return hexShowState; }

        public bool isHexSendState() { return hexSendState; }

        public bool isNewLineState() { return newLineState; }

        public String getSendData() { return sendData; }

        public int getSwitchModule() { return switchModule; }
    }
}
