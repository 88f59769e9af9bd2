using System.Windows.Forms;

namespace ZalleDor
{
    public static class telnetWorker
    {
        public static bool TelnetEnabled()
        {
            return false;
        }

        public static void StartDXSpottingFormInvisibly()
        {
        }

        public static void OpenTelnet()
        {
        }

        public static void CloseTelnet()
        {
        }
    }

    public static class ResizeDXSpotting
    {
        public static Form f;
        public static ListView c;

        public static void ResizeForDXSpotting()
        {
        }
    }

    public static class DXFiltering
    {
        [Saved] public static bool JumpToNextDXSpotOnEntry;
    }

    public static class Frequency
    {
    }

    public static class FrequencyDisplaySort
    {
    }

    public class RigInterface
    {
        public static RigInterface RFI = new RigInterface();
        public static bool PollingRig;

        public bool OpenPort()
        {
            return false;
        }

        public void ClosePort()
        {
        }
    }

    public static class CW
    {
        public static bool processingCWBuffer;
        public static bool keyboardSending;

        public static void StopSendingNow()
        {
        }
    }

    public static class Winkey
    {
        public static bool WinkeyOpen;

        public static void CloseWinkey()
        {
        }
    }

    public static class WebContestStatusUploader
    {
        public static string LabelScore1 = "", LabelScore2 = "", LabelScore3 = "", LabelScore4 = "";

        public static void LoadPreferences()
        {
        }
    }
}
