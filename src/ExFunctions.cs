/*
 * Holds UI-side helpers: turning typed hexadecimal text into bytes and bytes back into spaced hex,
 * switching characters between half-width and full-width, and simple checks for digits and dotted
 * IPv4 addresses. ConvertToHexBytes relies on StringFormatting, which calls SBCToDBC, so
 * full-width input and line breaks are normalised before the hex digits are checked. Instances
 * hold no state; GetInstance hands out one shared object, though the public constructor allows
 * more.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace VelreNex
{
    public class ExFunctions
    {
        /// <summary>
        /// Created on the first GetInstance call and kept for the rest of the process.
        /// </summary>
        private static ExFunctions exFunctions;
        public static ExFunctions GetInstance()
        {
            if (exFunctions == null) exFunctions = new ExFunctions();
            return exFunctions;
        }

        /// <summary>
        /// 延时
        /// </summary>
        /// <param name="iValue"></param>
        public void ApplicationDelayMs(int iValue)
        {
            int iNow = 0;
            iNow = Environment.TickCount;
            // Waits by polling the tick count while pumping window messages, so the UI stays
            // responsive and event handlers can run during the delay.
            while (Environment.TickCount - iNow < iValue)
            {
                Application.DoEvents();
            }
        }
        /// <summary>
        /// 输入的字符串显示的16进制数据转为字节
        /// </summary>
        /// <param name="StringInput"></param>
        /// <returns></returns>
        public byte[] ConvertToHexBytes(string StringInput)
        {
            string TempString = StringFormatting(StringInput);
            string StrCheck = TempString;
            for (int i = 0; i < StrCheck.Length; i++)
            {
                // Accepts only 0-9 (48-57), a-f (97-102) and A-F (65-70); any other character
                // shows a message and yields an empty array.
                if (((StrCheck[i] < 48) || (StrCheck[i] > 57)) && ((StrCheck[i] < 97) || (StrCheck[i] > 102)) && ((StrCheck[i] < 65) || (StrCheck[i] > 70)))
                {
                    MessageBox.Show("输入的十六进制数错!");
                    return new byte[0];
                }
            }
            // The length is floored, so an odd trailing digit is dropped: "0A 1b" becomes "0A1b"
            // and then {0x0A, 0x1B}, while "ABC" gives only {0xAB}.
            byte[] hexBytes = new byte[TempString.Length / 2];
            for (int j = 0; j < hexBytes.Length; j++)
            {
                hexBytes[j] = Convert.ToByte(Convert.ToUInt32(TempString.Substring(0, 2), 16));
                TempString = TempString.Substring(2, TempString.Length - 2);
            }

            return hexBytes;
        }

        /// <summary>
        /// 将字节转为字符串显示
        /// </summary>
        /// <param name="bytesInput"></param>
        /// <param name="iLength"></param>
        /// <returns></returns>
        public string ConvertToHexString(byte[] bytesInput, int iLength)
        {
            int j = 0;
            string StringOutput = "";
            foreach (byte bInput in bytesInput)
            {
                // The count rises before the check, so at least one byte is written even when
                // iLength is zero or negative; {0x0A, 0xFF} with iLength 1 gives "0A ".
                j++;
                StringOutput += string.Format("{0:X2} ", bInput);
                if (j >= iLength)
                {
                    break;
                }
            }
            return StringOutput;
        }

        /// <summary>
        /// 半角转全角
        /// </summary>
        /// <param name="StringInput">要转换的字符串</param>
        /// <returns>全角字符串</returns>
        public string DBCToSBC(string StringInput)
        {
            char[] c = StringInput.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 32)
                {
                    c[i] = (char)12288;
                    continue;
                }
                // Every other character below 127 is shifted by 65248 into the full-width block,
                // so 'A' (65) becomes 65313.
                if (c[i] < 127)
                    c[i] = (char)(c[i] + 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// 16进制字符串输入转为数据输入
        /// </summary>
        /// <param name="StringInput"></param>
        /// <returns></returns>
        public string HexStringToBytes(ref string StringInput)
        {
            string tmpString = "";
            string str = "";
            while (StringInput.Length > 0)
            {
                // Each character is parsed as a decimal number, so only digits pass and anything
                // else throws; the ref input is consumed, so "123" returns "123" and leaves the
                // caller's string empty.
                tmpString = Convert.ToString(Convert.ToUInt32(StringInput.Substring(0, 1)));
                StringInput = StringInput.Substring(1, StringInput.Length - 1);
                str += tmpString;
            }
            return str;
        }

        /// <summary>
        /// 验证是否为IP
        /// </summary>
        /// <param name="stringIP"></param>
        /// <returns></returns>
        public bool IsIPAddress(string stringIP)
        {

            //building the pattern for ip address  
            string pattern = "^((2[0-4]" + @"\d|25[0-5]|[01]?\d\d?)\.){3}" + @"(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            //check if pattern match  
            return Regex.IsMatch(stringIP, pattern);

        }

        /// <summary>
        /// 是数值
        /// </summary>
        /// <param name="StringInput"></param>
        /// <returns></returns>
        public bool IsNum(string StringInput)
        {
            // Empty input returns true; signs, decimal points and non-ASCII digits return false.
            for (int i = 0; i < StringInput.Length; i++)
            {
                if ((StringInput[i] < '0') || (StringInput[i] > '9'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///  全角转半角
        /// </summary>
        /// <param name="StringInput">要转换的字符串</param>
        /// <returns>半角字符串</returns>
        public string SBCToDBC(string StringInput)
        {
            char[] c = StringInput.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                // Only 65281-65374, the full-width forms of '!' to '~', are shifted back by 65248.
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// 格式化串数据
        /// </summary>
        /// <param name="StringInput"></param>
        /// <returns></returns>
        public string StringFormatting(string StringInput)
        {
            // Full-width spaces become ordinary spaces first, so they are removed along with the
            // rest: "0A\r\n1B" becomes "0A1B".
            return SBCToDBC(StringInput).Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ').Replace('\v', ' ').Replace('\b', ' ').Replace(" ", "");
        }
        /// <summary>
        /// ExFunctions
        /// </summary>
        public ExFunctions()
        {
        }
    }
}
