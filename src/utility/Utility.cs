/*
 * Static helpers for the serial tool: conversions between text, hex strings and bytes, filtering
 * of port names, a parity-label code and recognition of AT query commands. The text conversions
 * use Encoding.Default unless told otherwise, so their results depend on the system's code page.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace utility
{
    public class Utility
    {
        public static String getHexString(String data)
        {
            return BitConverter.ToString(Encoding.Default.GetBytes(data)).Replace("-", " ");
        }

        /// <summary>
        /// Removes every "00" pair and all spaces before decoding; for example, "41 00 42" becomes
        /// "4142" and then the bytes 0x41 0x42. A trailing odd digit is dropped.
        /// </summary>
        public static String getHexToString(String data)
        {
             data = data.Replace("00",String.Empty).Replace(" ",String.Empty);
             StringBuilder sb = new StringBuilder();

             byte[] bytes = new byte[data.Length / 2];
             for (int i = 0; i < data.Length / 2; i++) {
                 sb.Clear();
                 sb.Append(data.Substring(i * 2, 2));
                 bytes[i] = Convert.ToByte(sb.ToString(), 16);
             }

             return Encoding.Default.GetString(bytes);           
        }

        /// <summary>
        /// Spaces are optional: "0A1B" and "0A 1B" both give {0x0A, 0x1B}, while a pair that is not
        /// hex makes Convert.ToByte throw.
        /// </summary>
        public static byte[] getHexBytes(String data) {
            data = data.Replace(" ", String.Empty);
            StringBuilder sb = new StringBuilder();

            byte[] bytes = new byte[data.Length / 2];
            for (int i = 0; i < data.Length / 2; i++) {
                sb.Clear();
                sb.Append(data.Substring(i * 2, 2));
                bytes[i] = Convert.ToByte(sb.ToString(), 16);
            }
            return bytes; 
        }


        public static int getStringLength(String data)
        {
            return Encoding.Default.GetBytes(data).Length;
        }

        /// <summary>
        /// Returns the number of bytes that will be sent: the encoded text length, or the length of
        /// the prepared byte array in hex mode.
        /// </summary>
        public static int getSendDataLength(String data,byte[] bytes,bool isHexSend)
        {
            if (!isHexSend)
            {

                return Encoding.Default.GetBytes(data).Length;

            }
            else
            {
                return bytes.Length;
            }
        }

        /// <summary>
        /// The first pass counts the names to keep so the result can be allocated at its exact
        /// size, and the second pass copies them in their original order; only exact "COM1" and
        /// "COM2" are removed.
        /// </summary>
        public static String[] filtrationCom(String[] array) {
            if (array.Length == 0) {
                return array;
            }
            int i = 0;
            for (int index = 0; index < array.Length; index++) {
                if (!array[index].Equals("COM1") && 
                    !array[index].Equals("COM2")) {
                    i++;
                }
            }
            String[] newArray = new String[i];

            if (i == 0) {
                return newArray;
            }

            int newIndex = 0;
            for (int index = 0; index < array.Length; index++){
                if (!array[index].Equals("COM1") &&
                    !array[index].Equals("COM2")) {
                    newArray[newIndex] = array[index];
                    newIndex++;
                }
               
            }

            return newArray;
        }

        /// <summary>
        /// Maps the parity label to a code: odd gives 1, even gives 2, anything else gives 0.
        /// </summary>
        public static string getCrc(String crc) {
            switch (crc) { 
                case "奇校验":
                    return "1";
                case "偶校验":
                    return "2";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Each byte gets a leading space, so {0x0A, 0xFF} gives " 0A FF".
        /// </summary>
        public static string byteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += " " + bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        private static String bytesToString(byte[] bytes,bool isUTF) {
            string returnStr = "";
            if (bytes != null)
            {
                if (isUTF)
                {
                    returnStr = Encoding.GetEncoding("UTF-8").GetString(bytes);
                }
                else
                {
                   returnStr = Encoding.GetEncoding("GBK").GetString(bytes);
                }
            }
            return returnStr;
        }

        /// <summary>
        /// Removes zero bytes anywhere in the array, not only at the end, before decoding.
        /// </summary>
        public static String getBytesToStringTrim(byte[] bytes, bool isUTF)
        {
            List<byte> list = new List<byte>();

            list.AddRange(bytes);

            list.RemoveAll(delegate(byte b) { 
                return b == 0; 
            });

            return bytesToString(list.ToArray(),isUTF);
        }

        /// <summary>
        /// True only when the trimmed text equals one of the five listed commands exactly;
        /// "AT+NAME" matches, but "AT+NAMEabc" does not.
        /// </summary>
        public static bool isAtInquire(String at) {
            if (at == null) {
                return false;
            }
            if (at.Equals("")) {
                return false;
            }

            String[] array = {"AT+BNAME=?","AT+NAME=?","AT+RX","AT+NAME","AT+WSTA"};

            bool isCheck = false;

            foreach(String checkData in array){
                isCheck = isCheck || (at.Trim().Equals(checkData));
                if (isCheck) {
                    return true;
                }
            }

            return isCheck;
        }

    }
}
