/*
 * Holds one ComputerList and, through a thread-pool timer, checks the stored computers once a
 * minute. For each computer in game_run it advances the disconnect counter and clears the session
 * once the counter passes 5. It relays list reloads, access results and beep requests to
 * subscribers through events. Raising any of these events with no subscriber does nothing.
 */
using System.Threading;

namespace BraviBex.Model
{
    public class LocalUpdateManager
    {
        public string Token { get; set; } = string.Empty;

        public ComputerList ComputerList = new ComputerList();

        private Timer _timerAskComputer;

        private static LocalUpdateManager instance;

        public bool IsAccessControl = false;

        public LocalUpdateManager()
        {
            // A due time of 0 runs the first check at once, then every 60000 ms. The callback runs
            // on a pool thread, so handlers of ChangeComputersList receive it there and must move
            // any UI work to the UI thread.
            _timerAskComputer = new Timer(CheckRunComputer, null, 0, 60000);
        }

        /// <summary>
        /// Creates the instance on the first call. The constructor is public, though, and every
        /// instance starts its own timer.
        /// </summary>
        public static LocalUpdateManager getInstance()
        {
            if (instance == null)
            {
                instance = new LocalUpdateManager();
            }

            return instance;
        }

        public event OnReloadList ChangeComputersList;

        public event OnAccessResult AccessResult;

        public event OnPlaySound PlaySound;

        public void ReloadComputersList()
        {
            ChangeComputersList?.Invoke();
        }

        public void SendAccessResult(string mac, bool access)
        {
            AccessResult?.Invoke(mac, access);
        }

        public void SoundABeep()
        {
            PlaySound?.Invoke();
        }

        private void CheckRunComputer(object state)
        {
            var computers = ComputerList.GetComputerList();
            foreach (Computer computer in computers)
            {
                if (computer.Status == ComputerStatus.game_run)
                {
                    System.Console.WriteLine("check status: " + computer.Name + " - " + computer.DisconnectTimer);
                    computer.AddDisconnectTick();
                    if (computer.DisconnectTimer > 5)
                    {
                        computer.ClearSession();
                    }
                }
            }
            ReloadComputersList();
        }

        public delegate void OnReloadList();

        public delegate void OnAccessResult(string mac, bool access);

        public delegate void OnPlaySound();
    }
}
