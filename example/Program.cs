/*
 * Reads a card at the port named by the first argument, prints the returned status, then prints
 * every field in the returned table.
 */
using System;
using System.Collections;

namespace FensaZa.Example
{
    /// <summary>
    /// 示例：从给定端口读卡，打印结果及读到的各项信息
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Hashtable ht;
            Console.WriteLine(new IDInterfaceInvoke().ReadCardId(args[0], out ht));
            foreach (DictionaryEntry entry in ht)
            {
                // A byte array, such as the photo, is printed only by its length.
                byte[] photo = entry.Value as byte[];
                Console.WriteLine("{0}: {1}", entry.Key, photo != null ? photo.Length + " 字节" : entry.Value);
            }
        }
    }
}
