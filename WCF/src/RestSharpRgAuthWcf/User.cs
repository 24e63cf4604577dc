namespace RestSharpRgAuthWcf
{
    /// <summary>
    /// Пользователь (компьютер), вошедший в систему
    /// </summary>
    public class User
    {
        /// <summary>
        /// MAC адрес
        /// </summary>
        public string Mac { get; set; } = "";
        /// <summary>
        /// Серийный номер процессора (ProcessorId)
        /// </summary>
        public string Sn_proc { get; set; } = "";
    }
}
