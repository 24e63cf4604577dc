/*
 * Scans a log file step by step for lines that hold a marker. Each call reads the whole file,
 * checks the lines from startIndex on, keeps the last match in Message and sets Index to the line
 * count, so the next call passes Index back and sees only new lines.
 */
using System.IO;
using System.Threading.Tasks;

namespace UtilityUC
{
    public class LogResult
    {
        public bool Result { get; set; }
        public string Message { get; set; } = "";
        /// <summary>
        /// Номер строки, с которой продолжать чтение
        /// </summary>
        public int Index { get; set; }
    }

    public static class LogRead
    {
        /// <summary>
        /// Последняя строка с marker, начиная со строки startIndex
        /// </summary>
        public static Task<LogResult> ReadLineAll(string file, string marker, int startIndex)
        {
            var result = new LogResult { Index = startIndex };
            if (!File.Exists(file)) return Task.FromResult(result);
            string[] lines = File.ReadAllLines(file);
            for (int i = startIndex; i < lines.Length; i++)
            {
                if (lines[i].Contains(marker))
                {
                    result.Result = true;
                    result.Message = lines[i];
                }
            }
            result.Index = lines.Length;
            return Task.FromResult(result);
        }
    }
}
