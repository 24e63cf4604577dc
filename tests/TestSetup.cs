using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Общие статические объекты (база, синглтоны) - тесты по очереди
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestFolder
    {
        /// <summary>
        /// Новая пустая папка для файлов теста
        /// </summary>
        public static string Create()
        {
            string path = Path.Combine(Path.GetTempPath(), "rg-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Waits up to 10 s until a server listens on the loopback port (up) or no longer does
        /// </summary>
        public static void WaitForPort(int port, bool up)
        {
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) if (up) return; }
                catch (SocketException) { if (!up) return; }
                Thread.Sleep(100);
            }
        }
    }
}
