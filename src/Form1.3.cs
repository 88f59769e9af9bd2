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
            // The multipliers and sections shown are the new band's.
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

        private void mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("The log in " + MainWorker.userPathFile + " is backed up and then emptied for a new contest.  Continue?", "Start a New Contest", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            fileTimer.Enabled = false;
            Backup.PrimaryBackup();
            MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            AccessDatabaseManager.CloseMDBConnection();
            UpdateMultiplierListsOnLoad();
            ColorSectionsWorkedOnLoad();
            UpdateScoreLabels();
            MainWorker.ListCallsInMainList(this, listView1, -1);
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
            fileTimer.Enabled = true;
        }

        #endregion

        #region Multipliers and score

        private void PopulaterMasterSectionList()
        {
        }

        private void ColorSectionsWorkedOnLoad()
        {
        }

        private void ColorSectionsWorkedSingle(string spc)
        {
        }

        private void UpdateScoreTotals(VariablesQSORecord qso)
        {
        }

        private void UpdateScoreLabels()
        {
        }

        private void UpdateTotalOperatingTime()
        {
        }

        private void CountOperatingTime()
        {
        }

        #endregion

        #region Entry fields

        private void txtEntryCall_Leave(object sender, EventArgs e)
        {
        }

        private void CheckClass()
        {
        }

        #endregion

        #region Persistence

        private void AssignColors(bool customized)
        {
        }

        private void UpdateCustomizedColorsAndFonts()
        {
        }

        private void ReloadIfLogChanged()
        {
        }

        #endregion

        #region Network logging, band status and chat

        private void SubscribeNetworkBandAndChat(NetworkBandAndChat network)
        {
        }

        private void TellTCPClientsAboutFileChange()
        {
        }

        private void tmrTCPCheckRequest_Tick(object sender, EventArgs e)
        {
        }

        private void bandStatusAndChatToolStripMenuItem_Click(object sender, EventArgs e)
        {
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
