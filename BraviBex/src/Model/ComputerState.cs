/*
 * Holds one settable session token string.
 */
namespace BraviBex.Model
{
    public class ComputerState
    {
        public string SessionToken { get; set; }

    }
}
