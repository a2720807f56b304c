/*
 * Pairs a hostname with a last-action string. The constructor sets both once, and read-only
 * properties expose them, so the object cannot change after construction.
 */
namespace i4ClientCore
{
    public class ClientData
    {
        #region Declarations

        private readonly string hostname;
        private readonly string lastAction;

        #endregion


        #region Constructor

        public ClientData(string hostname, string lastAction)
        {
            this.hostname = hostname;
            this.lastAction = lastAction;
        }

        #endregion

        #region Properties

        public string Hostname
        {
            get { return hostname; }
        }

        public string LastAction
        {
            get { return lastAction; }
        }

        #endregion
    }
}
