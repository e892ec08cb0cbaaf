// Stand-in for the maker's MSMQHandler library: a message queue is a folder named after the queue
// under the web application's run/queues, and each message written to it is a file there.
using System;
using System.IO;
using System.Web.Hosting;

namespace MSMQHandler
{
    public enum MessageFormat
    {
        Byte
    }

    public class OrdrEQueuewriter
    {
        private readonly string strFolder;

        /// <summary>The queue is the last part of the path ("FormatName:DIRECT=TCP:host\private$\name" is queue "name").</summary>
        public OrdrEQueuewriter(string strQueuePath, MessageFormat format, int iPriority)
        {
            string strName = strQueuePath.Substring(strQueuePath.LastIndexOfAny(new[] { '\\', '/', ':' }) + 1);
            strFolder = Path.Combine(HostingEnvironment.MapPath("~/run/queues"), strName);
        }

        /// <summary>Writes the message as the next file of the queue's folder.</summary>
        public void WriteMessage(byte[] arrMessage)
        {
            Directory.CreateDirectory(strFolder);
            File.WriteAllBytes(Path.Combine(strFolder, DateTime.Now.ToString("yyyyMMddHHmmssfffffff") + "-" + Guid.NewGuid().ToString("N") + ".msg"), arrMessage);
        }
    }
}
