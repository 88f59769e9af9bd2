#region Using directives

using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NAQP;

#endregion

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
            DisplayLogo();
        }

        #region Start and window

        // Form1.2.cs reads the flag unqualified, without Form1.cs's using static of Variables.
        private bool LoadingForm1
        {
            get { return Variables.LoadingForm1; }
            set { Variables.LoadingForm1 = value; }
        }

        private void endToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void fileTimer_Tick(object sender, EventArgs e)
        {
            UpdateClocks();
            CountOperatingTime();
            ReloadIfLogChanged();
        }

        private void tmrOnStartAfterLoad_Tick(object sender, EventArgs e)
        {
            tmrOnStartAfterLoad.Enabled = false;
            txtEntryCall.Focus();
        }

        private void UpdateClocks()
        {
            // LogTheContact stamps each contact with this label.
            lblTimeUTC.Text = DateTime.UtcNow.ToString("HHmm");
        }

        private bool PreLogCheck()
        {
            string call = txtEntryCall.Text.Trim().ToUpper();
            if (call.Length == 0)
            {
                lblDialogue.Text = "Please enter a call sign before logging the contact.";
                return false;
            }
            if (!Variables.AllowDuplicates)
            {
                string mode = Radio.PH_CWorDig(txtEntryMode.TextLength > 0 ? txtEntryMode.Text : Variables.currentMode);
                bool dupe;
                lock (QSOList.QSOlist)
                {
                    dupe = QSOList.QSOlist.Any(q => q.fldCall == call && q.fldBand == Variables.currentBand && Radio.PH_CWorDig(q.fldMode) == mode);
                }
                if (dupe)
                {
                    System.Media.SystemSounds.Beep.Play();
                    lblDialogue.Text = call + " is a dupe on " + Variables.currentBand + " meters " + mode + ".  It was not logged.  To log it anyway, check Settings > Allow Duplicates.";
                    return false;
                }
            }
            return true;
        }

        private void AssignLabelsAndEventsOnLoad()
        {
            foreach (Control c in Controls)
            {
                if (c is TextBox && c.Name.StartsWith("txtEntry"))
                {
                    c.Enter += TextEntryGenericEnterEvent;
                    c.Leave += TextEntryGenericLeaveEvent;
                }
            }
        }

        private void SetToolTips()
        {
            ToolTip tip = new ToolTip(components);
            tip.SetToolTip(txtEntryCall, "Call sign of the station worked.  Enter logs the contact, space moves to the next box.");
            tip.SetToolTip(txtEntrySpcNum, "State, province or country.  A country name is completed once it is unique.");
            tip.SetToolTip(btnOpTime, "Starts or stops counting operating time.");
            tip.SetToolTip(lstCountryWorked, "NA DX multipliers worked on the current band.");
        }

        private void ResizeCleanup()
        {
            // The lists reach down to the bottom of the window, whatever its scale.
            listView1.Height = ClientSize.Height - listView1.Top - 10;
            labelSectionBottom.Top = ClientSize.Height - labelSectionBottom.Height - 10;
        }

        private void PopulateExchangeLabels()
        {
            // The RST boxes are shown only while RST is recorded, and left out of the tab order
            // when leaping over them.
            foreach (Control c in new Control[] { txtEntryRSTS, txtEntryRSTR, lblEntryRSTS, lblEntryRSTR })
            {
                c.Visible = Variables.RecordRST;
                c.TabStop = !Variables.LeapOverRSTFields && c is TextBox;
            }
        }

        private void SettingsToggle_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            item.Checked = !item.Checked;
            if (item == allowDuplicatesToolStripMenuItem) { Variables.AllowDuplicates = item.Checked; }
            if (item == listPreviousContactsToolStripMenuItem)
            {
                Variables.ListPreviousMatchesOnCallTab = item.Checked;
                MainWorker.ListCallsInMainList(this, listView1, -1);
            }
            if (item == recordRSTToolStripMenuItem)
            {
                Variables.RecordRST = item.Checked;
                leapOverRSTFieldToolStripMenuItem.Enabled = item.Checked;
            }
            if (item == leapOverRSTFieldToolStripMenuItem) { Variables.LeapOverRSTFields = item.Checked; }
            if (item == jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem) { DXFiltering.JumpToNextDXSpotOnEntry = item.Checked; }
            if (item == spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem) { Variables.SpotStationsOnEntry = item.Checked; }
            PopulateExchangeLabels();
        }

        private void mnuBandCheckOnStartup()
        {
            foreach (ToolStripMenuItem item in bandToolStripMenuItem.DropDownItems)
            {
                item.Checked = item.Text == Variables.currentBand;
            }
            lblBand.Text = Variables.currentBand + " m";
        }

        private void mnuModeCheckOnStartup()
        {
            foreach (ToolStripMenuItem item in modeToolStripMenuItem.DropDownItems)
            {
                item.Checked = item.Text == Variables.currentMode;
            }
            lblMode.Text = Variables.currentMode;
        }

        private void mnuBand_Click(object sender, EventArgs e)
        {
            Variables.currentBand = ((ToolStripMenuItem)sender).Text;
            mnuBandCheckOnStartup();
            UpdateMultiplierListsOnLoad();
            ColorSectionsWorkedOnLoad();
            txtEntryCall.Focus();
        }

        private void mnuMode_Click(object sender, EventArgs e)
        {
            Variables.currentMode = ((ToolStripMenuItem)sender).Text;
            mnuModeCheckOnStartup();
            txtEntryCall.Focus();
        }

        private void RefreshFromLog()
        {
            UpdateMultiplierListsOnLoad();
            ColorSectionsWorkedOnLoad();
            UpdateScoreLabels();
            MainWorker.ListCallsInMainList(this, listView1, -1);
        }

        private void mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (RefusedOnTCPClient() || MessageBox.Show("The log in " + MainWorker.userPathFile + " is backed up and then emptied for a new contest.  Continue?", "Start a New Contest", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            fileTimer.Enabled = false;
            Backup.PrimaryBackup();
            MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            AccessDatabaseManager.CloseMDBConnection();
            RefreshFromLog();
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
            TellTCPClientsAboutFileChange();
            fileTimer.Enabled = true;
        }

        #endregion

        #region Multipliers and score

        // The section boxes by name, the sections worked as "band SPC", and the points.
        private System.Collections.Generic.Dictionary<string, Label> sectionLabels;
        private readonly System.Collections.Generic.HashSet<string> sectionsWorked = new System.Collections.Generic.HashSet<string>();
        private int scorePoints;

        // Saved, so the total runs on over restarts.
        [Saved] public static double OperatingSeconds;

        private void PopulaterMasterSectionList()
        {
            // The free area left of the NA DX list, under its caption.
            int top = lblDXList.Bottom + 2;
            sectionLabels = frmStateProvMap.Boxes(this, new Rectangle(lvDXSpot.Left, top, lstCountryWorked.Left - lvDXSpot.Left - 3, labelSectionBottom.Top - top));
        }

        private void ColorSectionsWorkedOnLoad()
        {
            // Every path that reloads the log comes here, so the score is counted again too.
            sectionsWorked.Clear();
            scorePoints = 0;
            lock (QSOList.QSOlist)
            {
                foreach (VariablesQSORecord q in QSOList.QSOlist) { UpdateScoreTotals(q); }
            }
            foreach (var l in sectionLabels)
            {
                l.Value.BackColor = sectionsWorked.Contains(Variables.currentBand + " " + l.Key) ? frmStateProvMap.Worked : lblDXList.BackColor;
            }
        }

        private void ColorSectionsWorkedSingle(string spc)
        {
            Label l;
            if (sectionLabels.TryGetValue(spc.ToUpper(), out l)) { l.BackColor = frmStateProvMap.Worked; }
        }

        private void UpdateScoreTotals(VariablesQSORecord qso)
        {
            // One point a contact; a section once a band.
            scorePoints++;
            if (OtherMultiplierLists.Sections.Contains(qso.fldSPCNum.ToUpper())) { sectionsWorked.Add(qso.fldBand + " " + qso.fldSPCNum.ToUpper()); }
        }

        private void UpdateScoreLabels()
        {
            int mults = sectionsWorked.Count + OtherMultiplierLists.Count;
            label10.Text = QSOList.QSOlist.Count + " Contacts";
            label11.Text = mults + " Mults";
            label12.Text = scorePoints + " Points";
            lblScorePoints.Text = "Score: " + scorePoints * mults;
            // LogTheContact logs this text as the serial sent.
            lblSerialNext.Text = (QSOList.QSOlist.Count + 1).ToString();
        }

        private void UpdateTotalOperatingTime()
        {
            // A second line under the button's own text, which its click sets.
            TimeSpan t = TimeSpan.FromSeconds(OperatingSeconds);
            btnOpTime.Text = btnOpTime.Text.Split('\n')[0] + "\nOp time " + (int)t.TotalHours + t.ToString(@"\:mm\:ss");
        }

        private void CountOperatingTime()
        {
            if (TrackOperatingTime) { OperatingSeconds += fileTimer.Interval / 1000.0; }
            UpdateTotalOperatingTime();
        }

        #endregion

        #region Entry fields

        private void txtEntryCall_Leave(object sender, EventArgs e)
        {
            string call = txtEntryCall.Text.Trim().ToUpper();
            if (call.Length == 0) { return; }
            // A DX country also becomes the SPC, through the country box's TextChanged.
            string[] country = Lookups.LookupCountry(call);
            txtEntryCountryWorked.Text = country == null ? "" : country[0];
            txtEntryContinent.Text = country == null ? "" : country[1];
            txtEntryPrefix.Text = Lookups.CallPrefix(call);
            string[] known;
            if (HistoryFile.Calls.TryGetValue(call, out known))
            {
                if (txtEntryNameR.TextLength == 0) { txtEntryNameR.Text = known[0]; }
                if (txtEntrySpcNum.TextLength == 0) { txtEntrySpcNum.Text = known[1]; }
            }
            if (Variables.FillFieldsWhenTabbingFromCall) { FillFieldsWhenTabbingFromCallField(); }
            if (Variables.ListPreviousMatchesOnCallTab) { MainWorker.ListCallsInMainList(this, listView1, -1); }
        }

        private void CheckClass()
        {
            // A class is the number of transmitters and a category letter, A to F.
            if (!System.Text.RegularExpressions.Regex.IsMatch(txtEntryClass.Text, "^[1-9][0-9]?[A-F]$"))
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "The class " + txtEntryClass.Text + " is not valid.  A class is the number of transmitters followed by a letter from A to F, e.g. 2A.";
            }
        }

        #endregion

        #region Persistence

        // The log's stamp file time at the last look.
        private DateTime logStamp;

        // The saved colors: the form, its caption labels and, when asked, the entry boxes.
        private void AssignColors(bool textBoxes)
        {
            BackColor = Variables.FormColor;
            // The entry boxes' captions have no colors of their own: they take the form's.
            ForeColor = Variables.FormForeColor;
            foreach (Control c in Controls)
            {
                if (c is Label && !c.Name.StartsWith("lblEntry")) { c.BackColor = Variables.LabelBackColor; c.ForeColor = Variables.LabelForeColor; }
                if (c is TextBox && textBoxes) { c.BackColor = Variables.TextBoxBackColor; c.ForeColor = Variables.TextBoxForeColor; }
            }
        }

        // The saved fonts: the lists', the entry boxes', the score's (FormFont), the captions'.
        private void UpdateCustomizedColorsAndFonts()
        {
            listView1.Font = Variables.MainListFont;
            lvDXSpot.Font = Variables.DXListFont;
            foreach (Control c in Controls)
            {
                if (c is TextBox) { c.Font = Variables.TextBoxFont; }
                if (c is Label && !c.Name.StartsWith("lblEntry")) { c.Font = c == lblScorePoints ? Variables.FormFont : Variables.LabelFont; }
            }
        }

        // Picks up what another copy sharing the log file did: contacts it added, or a log it
        // rebuilt (sort, new contest), which its stamp file tells.
        private void ReloadIfLogChanged()
        {
            // Our own save is under way, or a TCP client's log is the server's.
            if (accessingDatabase || backgroundWorker1.IsBusy || (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)) { return; }
            DateTime stamp = File.GetLastWriteTimeUtc(MainWorker.userPathFile + ".stamp");
            bool rebuilt = logStamp != default(DateTime) && stamp != logStamp;
            int count = QSOList.QSOlist.Count;
            try
            {
                if (rebuilt) { MainWorker.OpenLogFile(MainWorker.userPathFile); }
                else { MainWorker.UpdateLogFile(MainWorker.userPathFile); }
                logStamp = stamp;
            }
            catch
            {
                // The other copy is rebuilding the file right now: the next tick reads it.
            }
            AccessDatabaseManager.CloseMDBConnection();
            if (rebuilt || QSOList.QSOlist.Count != count)
            {
                RefreshFromLog();
            }
        }

        #endregion

        #region Network logging, band status and chat

        private bool tcpLogReceived;

        private void SubscribeNetworkBandAndChat(NetworkBandAndChat network)
        {
            // The server's own contact is listed at once, before the contact limit counts it.
            network.Received = (message, own) =>
            {
                if (InvokeRequired) { BeginInvoke(new Action(() => NetworkMessage(message, own))); }
                else { NetworkMessage(message, own); }
            };
            try
            {
                if (NetworkLogging.TCPNetworkLogging || NetworkBandAndChat.NetworkFunctionsEnabled) { network.StartService(NetworkLogging.TCPNetworkClient); }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Network");
            }
        }

        // On the UI thread. The server passes a client's message on to all stations, itself too,
        // so all take contacts in one order and number them alike.
        private void NetworkMessage(string message, bool own)
        {
            bool client = NetworkLogging.TCPNetworkClient;
            string type = NetworkLogging.Tag(message, "TRANSACTION"), data = NetworkLogging.Tag(message, "XMLDATA");
            if (!client && type == "REQUEST")
            {
                TellTCPClientsAboutFileChange();
                return;
            }
            if (!client && !own)
            {
                NetworkLogging.NBaC.SendFromServerToClients(message);
                return;
            }
            if (type == "CHAT")
            {
                NetworkLogging.formNetworkDisplay.ShowChat(NetworkLogging.Tag(message, "FROM"), data);
                return;
            }
            if (type == "LOG" && client)
            {
                // Asked for, or the server rebuilt it.
                QSOList.QSOlist.Clear();
                MainWorker.LastLoadedPrimaryKeyNumberIncrement = 0;
                tcpLogReceived = true;
                lblDialogue.Text = "Log received from " + NetworkBandAndChat.ServerName + ".";
            }
            else if (type != "ADD")
            {
                return;
            }
            foreach (VariablesQSORecord qso in NetworkLogging.ReadStringRecords(data))
            {
                if (type == "ADD")
                {
                    // Only the server stores contacts.
                    qso.fldPrimaryKey = MainWorker.LastLoadedPrimaryKeyNumberIncrement + 1;
                    if (!client) { MainWorker.AddRecord(qso, 0); }
                    NetworkLogging.TCPEntryVerified |= own || qso.fldStation == NetworkBandAndChat.thisClientName;
                }
                MainWorker.LastLoadedPrimaryKeyNumberIncrement = qso.fldPrimaryKey;
                QSOList.QSOlist.Add(qso);
                NetworkLogging.formNetworkDisplay.ShowContact(qso);
            }
            RefreshFromLog();
        }

        private void TellTCPClientsAboutFileChange()
        {
            if (NetworkLogging.TCPNetworkLogging)
            {
                NetworkLogging.NBaC.SendFromServerToClients(NetworkLogging.Message("LOG", string.Concat(QSOList.QSOlist.Select(NetworkLogging.CreateStringRecord))));
            }
        }

        private void tmrTCPCheckRequest_Tick(object sender, EventArgs e)
        {
            // A client asks for the whole log until it has it, again after each lost link.
            if (!NetworkLogging.NBaC.Connected)
            {
                tcpLogReceived = false;
                lblDialogue.Text = "Waiting for the server " + NetworkBandAndChat.ServerName + ":" + NetworkBandAndChat.ServerPort + (NetworkLogging.TCPEntryVerified ? "" : "; the last contact goes then");
            }
            else if (!tcpLogReceived)
            {
                NetworkLogging.NBaC.SendFromClientToServer(NetworkLogging.Message("REQUEST", ""));
            }
        }

        private void bandStatusAndChatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each station's band from its last contact.
            QSOList.QSOlist.ForEach(NetworkLogging.formNetworkDisplay.ShowContact);
            NetworkLogging.formNetworkDisplay.Show();
        }

        #endregion

        #region DX spotting, radio and CW

        private void SubscribeRigInterface(RigInterface rig)
        {
            rig.FrequencyPolled = khz => BeginInvoke(new Action(() => ShowRigFrequency(khz)));
        }

        private string rigKhz;

        // The box follows the radio (a spot jumped to stays until it moves), and the contest band.
        private void ShowRigFrequency(string khz)
        {
            if (khz != rigKhz || txtEntryFrequency.TextLength == 0) { txtEntryFrequency.Text = rigKhz = khz; }
            string band = Frequency.BandOfFrequency(khz);
            if (band.Length > 0 && band != Variables.currentBand)
            {
                mnuBand_Click(bandToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == band), EventArgs.Empty);
            }
        }

        private void SubscribeCWSendingComplete()
        {
            CW.SendingComplete = () => BeginInvoke(new Action(() => lblSmallDialogue.Visible = false));
        }

        #endregion
    }
}
