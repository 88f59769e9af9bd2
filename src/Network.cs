using System.Windows.Forms;

namespace ZalleDor
{
    public class NetworkBandAndChat
    {
        [Saved] public static bool NetworkFunctionsEnabled;
        [Saved] public static string ServerName = "";
        [Saved] public static string thisClientName = System.Net.Dns.GetHostName();

        public void SendFromServerToClients(string message)
        {
        }

        public void SendFromClientToServer(string message)
        {
        }

        public void StopService()
        {
        }
    }

    public static class NetworkLogging
    {
        [Saved] public static bool TCPNetworkLogging;
        [Saved] public static bool TCPNetworkClient;
        public static bool TCPEntryVerified;
        public static NetworkBandAndChat NBaC = new NetworkBandAndChat();
        public static frmNetworkDisplay formNetworkDisplay = new frmNetworkDisplay();

        public static string CreateStringRecord(VariablesQSORecord qso)
        {
            return null;
        }
    }

    public class frmNetworkDisplay : Form
    {
    }
}
