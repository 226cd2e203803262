/*
 * Reads a second-generation ID card through the Comm.IGuoTeng device calls and returns the
 * holder's details in a Hashtable. ReadCardId follows a fixed order: open the port, authenticate
 * the card, read its content, and only then pull each field through the private getters. Each
 * getter fills a 100-byte buffer from the device and decodes the returned byte count as GB2312
 * text. The port is closed on every exit path, success or failure, and every failure reaches the
 * caller as a plain Exception carrying only the message.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;

namespace FensaZa
{
    /// <summary>
    /// Holds no fields, so each ReadCardId call opens and closes its own port session.
    /// </summary>
    public class IDInterfaceInvoke
    {
        /// <summary>
        /// 读卡
        /// </summary>
        /// <param name="port">串口号</param>
        /// <param name="ht">返回信息</param>
        public string ReadCardId(string port, out Hashtable ht)
        {
            // Any exception inside, including the ones thrown below, is caught once more, the port
            // is closed again, and it is rethrown with only its message.
            try
            {
                Hashtable htResult = new Hashtable();

                // InitComm is given the mode number that ModeByHardface derives from the port
                // name, and 1 counts as success.
                int flag = Comm.IGuoTeng.InitComm(ModeByHardface(port));
                if (flag != 1)
                {
                    Comm.IGuoTeng.CloseComm();
                    throw new Exception("读卡初始化数据失败");
                }
                //检测是否有卡片并且卡片放置是否正常
                flag = Comm.IGuoTeng.Authenticate();
                // A result of 1 means a card is present and correctly placed; anything else ends
                // the read.
                if (flag == 1)
                {
                    byte[] photo = null;
                    // The getters below are called only after this returns 1, since they read what
                    // this call loaded.
                    int check = Comm.IGuoTeng.Read_Content(1);
                    if (check == 1)
                    { //缓存文件名
                        // The photo is expected as ZP.bmp in the process's current directory, not
                        // the executable's folder, so changing the working directory changes where
                        // it is looked for.
                        string fileName = Path.Combine(Environment.CurrentDirectory, "ZP.bmp");
                        if (!string.IsNullOrEmpty(fileName))
                        { //转化为字节流
                            // If the file is missing, ReadAllBytes throws, and the whole read
                            // fails through the catch below. Deleting the file afterwards stops a
                            // later read from returning this card's photo.
                            photo = File.ReadAllBytes(fileName);
                            //读取后删除图片
                            File.Delete(fileName);
                        }
                        // Only the exact text 男 maps to 1; any other value, including an empty
                        // string, maps to 0.
                        short sex = GetSex() == "男" ? Convert.ToInt16(1) : Convert.ToInt16(0);
                        htResult.Add("Name", GetName());
                        htResult.Add("Sex", sex);
                        htResult.Add("CertNo", GetPeopleIDCode());
                        DateTime birthday;
                        IFormatProvider ifp = new System.Globalization.CultureInfo("zh-CN", true);
                        // For example, 19800101 becomes 1 January 1980. The result is not checked,
                        // so an unparsable value stores DateTime.MinValue rather than failing.
                        DateTime.TryParseExact(GetPeopleBirthday(), "yyyyMMdd", ifp, System.Globalization.DateTimeStyles.None, out birthday);
                        htResult.Add("Birthday", birthday);
                        htResult.Add("Address", GetPeopleAddress());
                        htResult.Add("Photo", photo);
                        // The out parameter is set only on this path; the other paths throw
                        // instead.
                        ht = htResult;
                        Comm.IGuoTeng.CloseComm();
                        return "Success";
                    }
                    else
                    {
                        Comm.IGuoTeng.CloseComm();
                        throw new Exception("读卡失败");
                    }
                }
                else
                {
                    Comm.IGuoTeng.CloseComm();
                    throw new Exception("未放卡或卡片放置不正确");
                }
            }
            catch (Exception ex)
            {
                Comm.IGuoTeng.CloseComm();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 根据串口名称获取选择串口模式
        /// </summary>
        public int ModeByHardface(string port)
        {
            // The match is exact and case-sensitive, so com1 or COM5 falls to the default.
            switch (port)
            {
                case "COM1":
                    return 1;
                case "COM2":
                    return 2;
                case "COM3":
                    return 3;
                case "COM4":
                    return 4;
                // The default value is still passed to InitComm unchanged; whether it opens
                // anything depends on that call.
                default:
                    return 1001;
            }
        }

        #region 读取二代身份证信息相关方法
        /// <summary>
        /// 获取姓名
        /// </summary>
        private static string GetName()
        {
            byte[] data = null;
            data = new byte[100];
            // The returned value is used as the byte count of the name, so it must lie between 0
            // and 100 or the decode below throws.
            int length = Comm.IGuoTeng.GetPeopleName(data, 100);
            Encoding enc;
            enc = Encoding.GetEncoding("gb2312");
            // The char array is sized from the same byte range, so GB2312 double-byte characters
            // take one char each.
            char[] c = new Char[enc.GetCharCount(data, 0, length)];
            enc.GetChars(data, 0, length, c, 0);
            return new String(c);
        }

        /// <summary>
        /// 获取性别
        /// </summary>
        private static string GetSex()
        {
            byte[] data = null;
            data = new byte[100];
            int length = Comm.IGuoTeng.GetPeopleSex(data, 100);
            Encoding enc;
            enc = Encoding.GetEncoding("gb2312");
            char[] c = new Char[enc.GetCharCount(data, 0, length)];
            enc.GetChars(data, 0, length, c, 0);
            return new String(c);
        }

        /// <summary>
        /// Follows the same buffer and decode pattern as GetName, for the nation field.
        /// </summary>
        private static string GetPeopleNation()
        {
            byte[] data = null;
            data = new byte[100];
            int length = Comm.IGuoTeng.GetPeopleNation(data, 100);
            Encoding enc;
            enc = Encoding.GetEncoding("gb2312");
            char[] c = new Char[enc.GetCharCount(data, 0, length)];
            enc.GetChars(data, 0, length, c, 0);
            return new String(c);
        }

        /// <summary>
        /// Returns the raw text that ReadCardId parses as yyyyMMdd.
        /// </summary>
        private static string GetPeopleBirthday()
        {
            byte[] data = null;
            data = new byte[100];
            int length = Comm.IGuoTeng.GetPeopleBirthday(data, 100);
            Encoding enc;
            enc = Encoding.GetEncoding("gb2312");
            char[] c = new Char[enc.GetCharCount(data, 0, length)];
            enc.GetChars(data, 0, length, c, 0);
            return new String(c);
        }

        private static string GetPeopleAddress()
        {
            byte[] data = null;
            data = new byte[100];
            int length = Comm.IGuoTeng.GetPeopleAddress(data, 100);
            Encoding enc;
            enc = Encoding.GetEncoding("gb2312");
            char[] c = new Char[enc.GetCharCount(data, 0, length)];
            enc.GetChars(data, 0, length, c, 0);
            return new String(c);
        }

        private static string GetPeopleIDCode()
        {
            byte[] data = null;
            data = new byte[100];
            int length = Comm.IGuoTeng.GetPeopleIDCode(data, 100);
            Encoding enc;
            enc = Encoding.GetEncoding("gb2312");
            char[] c = new Char[enc.GetCharCount(data, 0, length)];
            enc.GetChars(data, 0, length, c, 0);
            return new String(c);
        }

        /// <summary>
        /// Follows the same pattern for the department field.
        /// </summary>
        private static string GetDepartment()
        {
            byte[] data = null;
            data = new byte[100];
            int length = Comm.IGuoTeng.GetDepartment(data, 100);
            Encoding enc;
            enc = Encoding.GetEncoding("gb2312");
            char[] c = new Char[enc.GetCharCount(data, 0, length)];
            enc.GetChars(data, 0, length, c, 0);
            return new String(c);
        }

        /// <summary>
        /// Same pattern for the start date, returned as undecoded text with no date parsing.
        /// </summary>
        private static string GetStartDate()
        {
            byte[] data = null;
            data = new byte[100];
            int length = Comm.IGuoTeng.GetStartDate(data, 100);
            Encoding enc;
            enc = Encoding.GetEncoding("gb2312");
            char[] c = new Char[enc.GetCharCount(data, 0, length)];
            enc.GetChars(data, 0, length, c, 0);
            return new String(c);
        }

        /// <summary>
        /// Same pattern for the end date, also returned as text.
        /// </summary>
        private static string GetEndDate()
        {
            byte[] data = null;
            data = new byte[100];
            int length = Comm.IGuoTeng.GetEndDate(data, 100);
            Encoding enc;
            enc = Encoding.GetEncoding("gb2312");
            char[] c = new Char[enc.GetCharCount(data, 0, length)];
            enc.GetChars(data, 0, length, c, 0);
            return new String(c);
        }
        #endregion
    }
}
