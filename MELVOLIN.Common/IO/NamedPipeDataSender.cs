/*
 * Writes byte arrays to a named pipe as a client and reports the outcome as a bool instead of
 * throwing.
 */
using System;
using System.IO;
using System.IO.Pipes;

namespace MELVOLIN.Common.IO
{
    public class NamedPipeDataSender
    {
        public static bool Send(string name, params byte[][] datas)
        {
            return Send(name, -1, datas);
        }

        /// <summary>
        /// Returns false if the name is absent from the local pipe namespace, if Connect does not
        /// succeed within timeout milliseconds (-1 waits without limit), or if any write throws.
        /// Otherwise every buffer is written in order and true is returned.
        /// </summary>
        public static bool Send(string name, int timeout, params byte[][] datas)
        {
            try
            {
                //如果指定的管道不存在则返回false
                if (!File.Exists(String.Format(@"\\.\pipe\{0}", name)))
                {
                    return false;
                }

                using (var client = new NamedPipeClientStream(name))
                {
                    client.Connect(timeout);
                    foreach (var buffer in datas)
                    {
                        client.Write(buffer, 0, buffer.Length);
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
