namespace SolveNex
{
    /// <summary>
    /// Режим экрана пользователя (profiles/USER/MONITOR.json)
    /// </summary>
    public class MyResolution
    {
        public int x { get; set; }
        public int y { get; set; }
        public int color { get; set; }
        public int refrech { get; set; }
        /// <summary>
        /// Масштаб в процентах (100, 125, 150, 175)
        /// </summary>
        public int dpi { get; set; }
    }

    /// <summary>
    /// Скорость мыши пользователя (profiles/USER/speed.json)
    /// </summary>
    public class MyMous
    {
        public int speed { get; set; }
    }

    public class ResultWorck
    {
        public bool result { get; set; }
        public string error { get; set; }
    }
}
