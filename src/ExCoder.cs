/*
 * Converts between text and bytes with one of four .NET encodings chosen at construction. It also
 * packs a file into a single buffer, or writes such a buffer's content back to disk. GetFileBytes
 * runs the file name through GetTextBytes and puts a five-byte header in front, holding an 'f'
 * marker, the name length and the size; SaveFile reads the name length from byte 1 to find where
 * the content starts. Failures are not thrown to the caller: the method shows a message box and
 * returns null, an empty string or nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace VelreNex
{
    public class ExCoder
    {
        /// <summary>
        /// 文本编码-解码格式,
        /// </summary>
        public enum EncodingMothod
        {
            Default,
            Unicode,
            UTF8,
            ASCII
        }

        /// <summary>
        /// Set once by the public constructor; the protected constructor leaves it at Default, the
        /// enum's zero value.
        /// </summary>
        private EncodingMothod encoding;
        /// <summary>
        /// ExCoder构造函数
        /// </summary>
        protected ExCoder() { }

        /// <summary>
        /// ExCoder构造函数
        /// </summary>
        public ExCoder(EncodingMothod pEncoding)
        {
            encoding = pEncoding;
        }

        /// <summary>
        /// 获取缓冲区的编码- 解码字符串
        /// </summary>
        public virtual string GetEncodingString(byte[] data, int iStart, int iSize)
        {

            // Only a value cast from outside the four members reaches the default branch, which
            // shows a message box and returns an empty string instead of throwing.
            switch (encoding)
            {
                case ExCoder.EncodingMothod.ASCII:
                    return Encoding.ASCII.GetString(data, iStart, iSize);
                case ExCoder.EncodingMothod.Default:
                    return Encoding.Default.GetString(data, iStart, iSize);
                case ExCoder.EncodingMothod.UTF8:
                    return Encoding.UTF8.GetString(data, iStart, iSize);
                case ExCoder.EncodingMothod.Unicode:
                    return Encoding.Unicode.GetString(data, iStart, iSize);
                default:
                    {
                        System.Windows.Forms.MessageBox.Show("未定义的编码格式!");
                        return "";
                    }
            }

        }
        /// <summary>
        /// 获取文本编码字节数组
        /// </summary>
        /// <param name="datagram"></param>
        /// <returns></returns>
        public virtual byte[] GetTextBytes(string datagram)
        {
            byte[] bsay;

            // Uses the same mapping as GetEncodingString, so bytes made here decode back with the
            // same instance; an undefined member returns null after a message.
            switch (encoding)
            {
                case ExCoder.EncodingMothod.Default:
                    bsay = Encoding.Default.GetBytes(datagram);
                    break;
                case ExCoder.EncodingMothod.Unicode:
                    bsay = Encoding.Unicode.GetBytes(datagram);
                    break;
                case ExCoder.EncodingMothod.UTF8:
                    bsay = Encoding.UTF8.GetBytes(datagram);
                    break;
                case ExCoder.EncodingMothod.ASCII:
                    bsay = Encoding.ASCII.GetBytes(datagram);
                    break;
                default:
                    {
                        System.Windows.Forms.MessageBox.Show("未定义的编码格式!");
                        return null;
                    }
            }
            return bsay;
        }

        /// <summary>
        /// 返回文件的字节
        /// 文件名规则: 
        /// 字节            内容
        /// 0		'f'-文件
        /// 1		文件名的长度
        /// 2		文件大小 high 16
        /// 3		文件大小 high 8
        /// 4		文件大小 high 0
        /// </summary>
        /// <param name="paFilePath"></param>
        /// <returns></returns>
        public virtual byte[] GetFileBytes(string paFilePath)
        {
            FileStream fs = null;
            try
            {
                if (File.Exists(paFilePath))
                {
                    string strFileName = Path.GetFileName(paFilePath);
                    byte[] nameBytes = GetTextBytes(strFileName);
                    fs = new FileStream(paFilePath, FileMode.Open, FileAccess.Read);
                    // Sized as header plus name plus content, so a 70000-byte file whose name
                    // encodes to 8 bytes gives a 70013-byte buffer.
                    byte[] fileBytes = new byte[fs.Length + 5 + nameBytes.Length];
                    fileBytes[0] = (byte)'f';
                    fileBytes[1] = (byte)nameBytes.Length;//文件名的长度
                    // Bytes 2 to 4 hold the size high byte first: for 70000, 70000/65536 = 1,
                    // 70000/256 = 273 whose low byte is 17, and 70000 % 256 = 112, since 1*65536 +
                    // 17*256 + 112 = 70000.
                    fileBytes[2] = (byte)(fs.Length / (256 * 256));//文件大小 high 16
                    fileBytes[3] = (byte)(fs.Length / 256);//文件大小 high 8
                    fileBytes[4] = (byte)(fs.Length % 256);//文件大小 high 0
                    // The name starts at offset 5 and the content follows at 5 + name length, the
                    // same offset SaveFile computes from byte 1.
                    nameBytes.CopyTo(fileBytes, 5);
                    fs.Read(fileBytes, 5 + nameBytes.Length, (int)fs.Length);
                    fs.Close();
                    return fileBytes;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("文件不存在!");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Closes the stream if it was opened before the failure, then reports the message
                // and returns null, as for a missing file.
                if (fs != null) fs.Close();
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="paFileName"></param>
        /// <param name="bytes"></param>
        public void SaveFile(string paFileName, byte[] bytes)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(paFileName, FileMode.Create);
                // Expects the buffer GetFileBytes builds: it skips the 5-byte header and the name,
                // then writes the rest, the content. The 24-bit size in bytes 2 to 4 is not used, as
                // it wraps from 16 MiB up. The file is created or truncated first.
                fs.Write(bytes, 5 + bytes[1], bytes.Length - 5 - bytes[1]);//保存文件内容
                fs.Flush();
                fs.Close();
            }
            catch (Exception ex)
            {
                // Nothing is returned, so apart from the message box the caller cannot tell a
                // failed save from a successful one.
                if (fs != null) fs.Close();
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
    }
}
