/*
 * Runs ReadCardId end to end against the reader stub. Each test writes card files into its own
 * temporary folder, reads through port USB or COM1, and checks either the returned Hashtable or
 * the exception message. xUnit builds a new instance for every test, so the constructor and
 * Dispose create and remove that folder around each test.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;

namespace FensaZa.Tests
{
    /// <summary>
    /// 通过读卡器替身 stubs/termb.c 读卡，每个测试在自己的卡片文件夹中放卡
    /// </summary>
    public class ReadCardIdTests : IDisposable
    {
        /// <summary>
        /// The GUID name keeps the folders of different tests apart.
        /// </summary>
        private readonly string card = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ReadCardIdTests()
        {
            Directory.CreateDirectory(card);
            // This is set before any read so the stub looks in this test's folder.
            Environment.SetEnvironmentVariable("TERMB_CARD", card);
        }

        public void Dispose()
        {
            Directory.Delete(card, true);
        }

        /// <summary>
        /// 把卡片内容写入 wz.txt（GB2312）
        /// </summary>
        private void PutCard(params string[] lines)
        {
            // Each field goes on its own line, and the trailing newline ends the last field too.
            File.WriteAllText(Path.Combine(card, "wz.txt"), string.Join("\n", lines) + "\n", Encoding.GetEncoding("gb2312"));
        }

        private static Hashtable Read(string port)
        {
            Hashtable ht;
            // Read returns only when the status is Success, so a failed read shows up as an
            // assertion error here.
            Assert.Equal("Success", new IDInterfaceInvoke().ReadCardId(port, out ht));
            return ht;
        }

        [Fact]
        public void ReadsEveryFieldAndPhotoFromCard()
        {
            byte[] photo = { 0x42, 0x4D, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(card, "zp.bmp"), photo);
            // The nine lines are name, sex, nation, birthday, address, ID code, department, start
            // date and end date.
            PutCard("张三", "男", "汉", "19800517", "北京市东城区一号", "110101198005170011", "北京市公安局", "20100101", "20300101");

            Hashtable ht = Read("USB");

            Assert.Equal("张三", ht["Name"]);
            Assert.Equal((short)1, ht["Sex"]);
            Assert.Equal("110101198005170011", ht["CertNo"]);
            // The text 19800517 is parsed as year 1980, month 5, day 17.
            Assert.Equal(new DateTime(1980, 5, 17), ht["Birthday"]);
            Assert.Equal("北京市东城区一号", ht["Address"]);
            Assert.Equal(photo, ht["Photo"]);
            // The photo must come back without leaving ZP.bmp in the working directory.
            Assert.False(File.Exists(Path.Combine(Environment.CurrentDirectory, "ZP.bmp")));

            // A second card with 女 must give Sex 0, against 1 for 男.
            PutCard("李四", "女", "汉", "19900101", "上海市", "310101199001010022", "上海市公安局", "20100101", "20300101");
            Assert.Equal((short)0, Read("USB")["Sex"]);
        }

        [Fact]
        public void NoCardOnReaderFails()
        {
            Hashtable ht;
            // No wz.txt was written, so the reader finds no card.
            Exception ex = Assert.Throws<Exception>(() => new IDInterfaceInvoke().ReadCardId("USB", out ht));
            Assert.Equal("未放卡或卡片放置不正确", ex.Message);
        }

        [Fact]
        public void ReaderAtAnotherPortFails()
        {
            Hashtable ht;
            // COM1 maps to port 1, where the stub has no reader, so opening the port fails.
            Exception ex = Assert.Throws<Exception>(() => new IDInterfaceInvoke().ReadCardId("COM1", out ht));
            Assert.Equal("读卡初始化数据失败", ex.Message);
        }

        [Fact]
        public void UnreadableCardFails()
        {
            File.WriteAllBytes(Path.Combine(card, "zp.bmp"), new byte[] { 0x42, 0x4D });
            // With only three of the nine fields and a two-byte photo, the read itself fails.
            PutCard("张三", "男", "汉");
            Hashtable ht;
            Exception ex = Assert.Throws<Exception>(() => new IDInterfaceInvoke().ReadCardId("USB", out ht));
            Assert.Equal("读卡失败", ex.Message);
        }
    }
}
