/*
 * Checks how ModeByHardface maps port names. There is one case for each COM name, and two fallback
 * cases: a non-COM name and the empty string.
 */
using Xunit;

namespace FensaZa.Tests
{
    public class ModeByHardfaceTests
    {
        /// <summary>
        /// COM1至COM4对应端口1至4，其他名称对应第一个USB口1001
        /// </summary>
        [Theory]
        [InlineData("COM1", 1)]
        [InlineData("COM2", 2)]
        [InlineData("COM3", 3)]
        [InlineData("COM4", 4)]
        [InlineData("USB", 1001)]
        [InlineData("", 1001)]
        public void MapsPortNameToReaderPort(string port, int expected)
        {
            Assert.Equal(expected, new IDInterfaceInvoke().ModeByHardface(port));
        }
    }
}
