/*
 * Lazily created shared hub that passes a server access result and a server disconnect notice to
 * the subscribers of its two events. ServerAccess and ServerDisconnect each raise one event and do
 * nothing when no handler is attached.
 */
namespace BraviBex.Model
{
    public class ServerEvents
    {
        private static ServerEvents instance;

        public static ServerEvents getInstance()
        {
            if (instance == null)
            {
                instance = new ServerEvents();
            }

            return instance;
        }

        public event OnRequestServerAccess RequestServerAccess;

        public event OnDisconnectServer DisconnectServer;

        public void ServerAccess(bool accessResult)
        {
            RequestServerAccess?.Invoke(accessResult);
        }

        public void ServerDisconnect()
        {
            DisconnectServer?.Invoke();
        }

        public delegate void OnRequestServerAccess(bool accessResult);

        public delegate void OnDisconnectServer();
    }
}
