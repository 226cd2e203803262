/*
 * Declares P/Invoke entry points into termb.dll for a second-generation ID card reader. The port,
 * card-check and read calls signal success by returning 1. Each field getter fills the caller's
 * byte array in place with GB2312 text and returns how many bytes it wrote, so the caller should
 * decode only that many bytes. The reader test files write nine fields in the same order as these
 * getters.
 */
using System.Runtime.InteropServices;

namespace Comm
{
    /// <summary>
    /// 二代身份证读卡器驱动 termb.dll 的调用封装
    /// </summary>
    public static class IGuoTeng
    {
        /// <summary>
        /// 打开端口，成功返回1
        /// </summary>
        [DllImport("termb.dll")]
        public static extern int InitComm(int port);

        /// <summary>
        /// 关闭端口，成功返回1
        /// </summary>
        [DllImport("termb.dll")]
        public static extern int CloseComm();

        /// <summary>
        /// 检测卡片，有卡且放置正常返回1
        /// </summary>
        [DllImport("termb.dll")]
        public static extern int Authenticate();

        /// <summary>
        /// 读卡，成功返回1
        /// </summary>
        [DllImport("termb.dll")]
        public static extern int Read_Content(int active);

        /// <summary>
        /// 以下各方法把对应字段的GB2312字节写入data，返回写入的字节数
        /// </summary>
        [DllImport("termb.dll")]
        public static extern int GetPeopleName(byte[] data, int len);

        [DllImport("termb.dll")]
        public static extern int GetPeopleSex(byte[] data, int len);

        [DllImport("termb.dll")]
        public static extern int GetPeopleNation(byte[] data, int len);

        /// <summary>
        /// The tests' card file holds the birthday as eight digits, such as 19800517.
        /// </summary>
        [DllImport("termb.dll")]
        public static extern int GetPeopleBirthday(byte[] data, int len);

        [DllImport("termb.dll")]
        public static extern int GetPeopleAddress(byte[] data, int len);

        /// <summary>
        /// The tests' card file holds an eighteen-character ID code here, such as
        /// 110101198005170011.
        /// </summary>
        [DllImport("termb.dll")]
        public static extern int GetPeopleIDCode(byte[] data, int len);

        [DllImport("termb.dll")]
        public static extern int GetDepartment(byte[] data, int len);

        /// <summary>
        /// The start and end dates are likewise eight digits in the tests, such as 20100101 and
        /// 20300101.
        /// </summary>
        [DllImport("termb.dll")]
        public static extern int GetStartDate(byte[] data, int len);

        [DllImport("termb.dll")]
        public static extern int GetEndDate(byte[] data, int len);
    }
}
