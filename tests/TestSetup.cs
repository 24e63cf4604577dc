using System;
using System.IO;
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
    }
}
