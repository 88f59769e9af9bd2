/*
 * Sets up and runs the main logging window. Form1_Load builds the column layouts for the contact
 * list and the spot list, restores fonts, colors and window geometry, and then calls OnStart.
 * OnStart wires up the rig, network, CW, telnet and TCP interface objects before it loads the log.
 * LogTheContact copies the entry boxes into a new QSO record. When not networked it adds the
 * record to QSOList.QSOlist and the list view and hands it to backgroundWorker1 to save; when
 * networked it sends the record over TCP instead. The accessingDatabase flag and fileTimer stay
 * paused while a record is built, the keypress handlers turn Space into a tab and Enter into a log
 * call, and CloseForm1Routine saves layout, geometry and settings before it shuts down the ports
 * and services.
 */
namespace ZalleDor {

  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data.OleDb;
  using System.Drawing;
  using System.IO;
  using System.Windows.Forms;
  using static CW;
  using static Constants;
  using static FormFunctions;
  using static Frequency;
  using static FrequencyDisplaySort;
  using static HistoryFile;
  using static Lookups;
  using static MainWorker;
  using static N3FJPAPIClient;
  using static NetworkLogging;
  using static Radio;
  using static RigInterface;
  using static StringFunctions;
  using static Variables;

  public partial class Form1 : Form {

    /// <summary>
    /// Runs once when the form loads. It lays out both list views, captures default fonts, applies
    /// saved colors or seeds them from the controls, restores the window position, and then calls
    /// OnStart to connect the devices and load the log. LoadingForm1 is cleared only after OnStart
    /// returns.
    /// </summary>
    private void Form1_Load(object sender, EventArgs e) {
      //Program Name
      this.Text = FullTitle;

      //Create headers for main listview
      List<string> myList = new List<string>();
      // Parallel to myList: each header Add is paired with exactly one width Add, so entry i of
      // one list belongs to entry i of the other. The two arrays go to SetHeaders and
      // SetHeaderWidths in that same order.
      List<int> myListWidth = new List<int>();

      {
        myList.Add("Rec");
        myListWidth.Add(90);

        myList.Add("Age");
        myListWidth.Add(0);

        myList.Add("ARCI");
        myListWidth.Add(0);

        myList.Add("Bnd");
        myListWidth.Add(90);

        myList.Add("Call");
        myListWidth.Add(150);

        myList.Add("Category");
        myListWidth.Add(0);

        myList.Add("Check");
        myListWidth.Add(0);

        myList.Add("Class");
        myListWidth.Add(0);

        myList.Add("Comments");
        myListWidth.Add(0);

        myList.Add("PC Name");
        myListWidth.Add(0);

        myList.Add("Contest ID");
        myListWidth.Add(0);

        myList.Add("Cont");
        myListWidth.Add(85);

        myList.Add("DXCC");
        myListWidth.Add(0);

        myList.Add("Country");
        myListWidth.Add(0);

        myList.Add("County R");
        myListWidth.Add(0);

        myList.Add("County S");
        myListWidth.Add(0);

        myList.Add("CQz");
        myListWidth.Add(0);

        myList.Add("Date   /   Time");
        myListWidth.Add(250);

        myList.Add("Fists");
        myListWidth.Add(0);

        myList.Add("Frequency");
        myListWidth.Add(0);

        myList.Add("Future1");
        myListWidth.Add(0);

        myList.Add("Future2");
        myListWidth.Add(0);

        myList.Add("Grid R");
        myListWidth.Add(0);

        myList.Add("Grid S");
        myListWidth.Add(0);

        myList.Add("IARUz");
        myListWidth.Add(0);

        myList.Add("Init");
        myListWidth.Add(0);

        myList.Add("IOTA");
        myListWidth.Add(0);

        myList.Add("ITUz");
        myListWidth.Add(0);

        myList.Add("Lighthouse");
        myListWidth.Add(0);

        myList.Add("Mode");
        myListWidth.Add(0);

        myList.Add("Mode Tst");
        myListWidth.Add(0);

        myList.Add("Name R");
        myListWidth.Add(130);

        myList.Add("Name S");
        myListWidth.Add(130);

        myList.Add("Op");
        myListWidth.Add(0);

        myList.Add("Other 1");
        myListWidth.Add(0);

        myList.Add("Other 2");
        myListWidth.Add(0);

        myList.Add("Other 3");
        myListWidth.Add(0);

        myList.Add("Other 4");
        myListWidth.Add(0);

        myList.Add("Other 5");
        myListWidth.Add(0);

        myList.Add("Other 6");
        myListWidth.Add(0);

        myList.Add("Other 7");
        myListWidth.Add(0);

        myList.Add("Other 8");
        myListWidth.Add(0);

        myList.Add("Pnts");
        myListWidth.Add(0);

        myList.Add("Pwr");
        myListWidth.Add(0);

        myList.Add("Prec");
        myListWidth.Add(0);

        myList.Add("Pfx");
        myListWidth.Add(0);

        myList.Add("Prop Mode");
        myListWidth.Add(0);

        myList.Add("R Conf By");
        myListWidth.Add(0);

        myList.Add("S Conf By");
        myListWidth.Add(0);

        myList.Add("R");
        myListWidth.Add(0);

        myList.Add("S");
        myListWidth.Add(0);

        myList.Add("QTH Grp");
        myListWidth.Add(0);

        myList.Add("Rcvd");
        myListWidth.Add(0);

        myList.Add("Snt");
        myListWidth.Add(0);

        myList.Add("Sat Name");
        myListWidth.Add(0);

        myList.Add("Sec");
        myListWidth.Add(0);

        myList.Add("# R");
        myListWidth.Add(0);

        myList.Add("# S");
        myListWidth.Add(0);

        myList.Add("SPC");
        myListWidth.Add(0);

        myList.Add("St / Prv / Cnt");
        myListWidth.Add(240);

        myList.Add("ST");
        myListWidth.Add(0);

        myList.Add("Station");
        myListWidth.Add(0);

        myList.Add("10-10");
        myListWidth.Add(0);

        myList.Add("Off");
        myListWidth.Add(0);

        myList.Add("TrnID");
        myListWidth.Add(110);
      }

      // Headers and default widths are set here, and LoadColumnWidth and LoadColumnOrder run
      // afterwards. Whatever those two restore is therefore applied on top of the defaults and the
      // display order set below.
      ListviewManager.SetHeaders(listView1, myList.ToArray(), true);
      ListviewManager.SetHeaderWidths(listView1, myListWidth.ToArray());
      // Column indexes here follow the order of the Add calls above, so inserting or removing a
      // header shifts every index used below. 4 is Call, 31 Name R, 59 St / Prv / Cnt, 11 Cont, 17
      // Date/Time, 32 Name S.
      listView1.Columns[4].DisplayIndex = 1;
      listView1.Columns[31].DisplayIndex = 2;
      listView1.Columns[59].DisplayIndex = 3;
      listView1.Columns[11].DisplayIndex = 4;
      listView1.Columns[17].DisplayIndex = 5;
      listView1.Columns[32].DisplayIndex = 6;
      // Right-aligned numeric columns: 3 Bnd, 19 Frequency, 56 # R, 57 # S, 63 Off.
      listView1.Columns[3].TextAlign = HorizontalAlignment.Right;
      listView1.Columns[19].TextAlign = HorizontalAlignment.Right;
      listView1.Columns[56].TextAlign = HorizontalAlignment.Right;
      listView1.Columns[57].TextAlign = HorizontalAlignment.Right;
      listView1.Columns[63].TextAlign = HorizontalAlignment.Right;
      LoadColumnWidth();
      LoadColumnOrder();

      //Create headers for DXlist listview
      List<string> DXList = new List<string>();
      // Parallel width list for the DX spot columns, paired by position with DXList just as
      // myListWidth is paired with myList.
      List<int> DXListWidth = new List<int>();

      {
        DXList.Add("Rec");
        DXListWidth.Add(0);

        DXList.Add("Call");
        DXListWidth.Add(180);

        DXList.Add("Frequency");
        DXListWidth.Add(150);

        DXList.Add("QTH");
        DXListWidth.Add(180);

        DXList.Add("Status");
        DXListWidth.Add(180);

        DXList.Add("Comments");
        DXListWidth.Add(450);

        DXList.Add("Prefix");
        DXListWidth.Add(90);

        DXList.Add("Time");
        DXListWidth.Add(90);

        DXList.Add("Continent");
        DXListWidth.Add(70);

        DXList.Add("Bearing");
        DXListWidth.Add(90);

        DXList.Add("Distance");
        DXListWidth.Add(90);

      }

      ListviewManager.SetHeaders(lvDXSpot, DXList.ToArray(), true);
      ListviewManager.SetHeaderWidths(lvDXSpot, DXListWidth.ToArray());
      // Indexes follow the DXList order above: 2 is Frequency and 9 and 10 are Bearing and
      // Distance (right-aligned), while 4 is Status and 8 is Continent (centered).
      lvDXSpot.Columns[2].TextAlign = HorizontalAlignment.Right;
      lvDXSpot.Columns[4].TextAlign = HorizontalAlignment.Center;
      lvDXSpot.Columns[8].TextAlign = HorizontalAlignment.Center;
      lvDXSpot.Columns[9].TextAlign = HorizontalAlignment.Right;
      lvDXSpot.Columns[10].TextAlign = HorizontalAlignment.Right;

      //Clear textboxes on startup
      ClearAllEntryTextBoxes(this);

      //Initial Resize of the form
      FormResize.Resize(this, 1, 0, 1904, 1014, false);

      //Form objects' original fonts and colors
      Variables.RestoreTextBoxFont = txtEntryCall.Font;
      // These are captured before any saved customization is applied below, so they keep the
      // designer fonts for a later restore.
      Variables.RestoreFormFont = this.Font;
      Variables.RestoreMainListFont = listView1.Font;
      Variables.RestoreDXListFont = lvDXSpot.Font;
      Variables.RestoreLabelFont = lblEntryCall.Font;
      
      //Initial colors and fonts from user XML are null
      if (Variables.MainListFont != null) {
        // A non-null MainListFont means saved user settings were loaded, so the saved colors and
        // fonts are pushed onto the controls and the call box gets the active-field color.
        AssignColors(true);
        UpdateCustomizedColorsAndFonts();
        this.txtEntryCall.BackColor = Variables.ActiveTextBoxBackColor;
      } else {
        // No saved look exists, so every color and font variable is seeded from the current
        // controls. Later code that reads these variables then gets real values instead of null.
        Variables.FormColor = this.BackColor;
        Variables.FormForeColor = lblScorePoints.ForeColor;
        Variables.LabelBackColor = lblScore.BackColor;
        Variables.LabelForeColor = lblScorePoints.ForeColor;
        Variables.ActiveTextBoxBackColor = txtEntryCall.BackColor;
        Variables.MainListFont = listView1.Font;
        Variables.DXListFont = lvDXSpot.Font;
        Variables.FormFont = lblScorePoints.Font;
        Variables.LabelFont = lblScore.Font;
        Variables.TextBoxBackColor = txtEntryCall.BackColor;
        Variables.TextBoxForeColor = txtEntryCall.ForeColor;
        Variables.TextBoxFont = txtEntryCall.Font;
      }

      // If the user has set the form small and recalled the settings,
      // The form will be resized accordingly each time the form loads.
      if (Variables.userFormSize < 1 && Variables.userFormSize > 0.2) {
        // Only a fraction strictly between 0.2 and 1 shrinks the form. For example, 0.8 makes it
        // 80 percent size, while 1, 0.2, 0 or any larger value leaves it as it is.
        FormResize.MakeFormPercentageSmaller(this, Variables.userFormSize, true);
      }

      // This will attempt to resize the form to previously set view based on last close
      // If not successful, it will show the form at the default position and size
      if (
           Variables.FormHeight > 100
          && Variables.FormWidth > 100
          && (
          !FormResize.OpenFormLocationAndSize(
              this,
              userPathSettings + "\\" + this.Name + ".xml", false, true,
              false, true, Variables.userFormSize)
          )
      ) {
        // Reached only when both saved dimensions are over 100 and restoring from the form's XML
        // file fails. If a dimension is 100 or less, including the zeros CloseForm1Routine writes
        // after a minimized close, neither restore runs and the form keeps the size set by the
        // initial resize.
        FormResize.CheckForValidManualLocationAndSizeAndShow(
            this, Variables.FormLocationX, Variables.FormLocationY,
            Variables.FormHeight, Variables.FormWidth, false, true, true);
      }

      ResizeDXSpotting.f = this;
      ResizeDXSpotting.c = lvDXSpot;
      // The layout for the DX spot list is applied only when telnet spotting is enabled.
      if (telnetWorker.TelnetEnabled()) {
        ResizeDXSpotting.ResizeForDXSpotting();
      }

      ResizeCleanup();

      //Ensure these are at desired sizes
      lstCountryWorked.Height = labelSectionBottom.Top - (lblDXList.Top + lblDXList.Height);

      // Lets pending paint messages run so the form appears before OnStart does its slower device
      // and log loading.
      Application.DoEvents();
      this.Visible = true;
      Application.DoEvents();
      OnStart();
      LoadingForm1 = false;

      Application.DoEvents();
      this.Visible = true;

      // Only visible score labels are copied to the web uploader. A hidden label leaves the
      // uploader's earlier value for that slot unchanged.
      if (label10.Visible) { WebContestStatusUploader.LabelScore1 = label10.Text; }
      if (label11.Visible) { WebContestStatusUploader.LabelScore2 = label11.Text; }
      if (label12.Visible) { WebContestStatusUploader.LabelScore3 = label12.Text; }
      if (lblScorePoints.Visible) { WebContestStatusUploader.LabelScore4 = lblScorePoints.Text; }
    }
    /// <summary>
    /// Second stage of startup, called from Form1_Load after the layout is done. It restores menu
    /// check states, subscribes the rig, network and CW events, loads the log unless this is a TCP
    /// client, starts the timers, and finally hooks the entry controls to the TCP interface.
    /// </summary>
    private void OnStart() {
      //Check band checkbox values saved
      mnuBandCheckOnStartup();

      //Check mode checkbox values saved
      mnuModeCheckOnStartup();

      //Check Allow Duplicates from profile
      allowDuplicatesToolStripMenuItem.Checked = AllowDuplicates;

      //About menu text
      aboutToolStripMenuItem.Text = "About FENVIDEX's NAQP Contest Log " + ProgramVersion;

      //The Label Assignments and recordings
      AssignLabelsAndEventsOnLoad();

      //Populate the master section list
      PopulaterMasterSectionList();

      //Set tooltips for appropriate objects on form
      SetToolTips();

      //Rigs
      SubscribeRigInterface(RFI);
      // The serial port is opened only when a rig is selected, and if OpenPort reports failure,
      // ClosePort is called right away.
      if (RigName != "None") {
        if (!RFI.OpenPort()) {
          RFI.ClosePort();
        }
      }

      //Network form for bandmap and chat
      formNetworkDisplay.ShowInTaskbar = false;
      // The network form is shown at zero opacity with no taskbar entry and then hidden, so its
      // window gets created without appearing on screen. Opacity and the taskbar entry are then
      // restored for later, real shows.
      formNetworkDisplay.Opacity = 0;
      formNetworkDisplay.Show();
      formNetworkDisplay.Hide();
      formNetworkDisplay.Opacity = 100;
      formNetworkDisplay.ShowInTaskbar = true;

      //The dispatcher that sends network and chat client-to-client communication
      SubscribeNetworkBandAndChat(NBaC);

      //Check client-server connection
      if (NetworkBandAndChat.NetworkFunctionsEnabled) {
        // The waiting message appears only on a machine whose host name differs from the
        // configured server name, that is, on a client.
        if (System.Net.Dns.GetHostName() != NetworkBandAndChat.ServerName) {
          lblDialogue.Text = "Attempting to connect to " + NetworkBandAndChat.ServerName + " for band status and messaging options.  If " + NetworkBandAndChat.ServerName + " is inaccessible or you are not currently running this program on the server, please wait and this client will unlock momentarily.";
        }
        Application.DoEvents();
      }

      //CW processing
      SubscribeCWSendingComplete();

      //Initiate telnet object
      telnetWorker.StartDXSpottingFormInvisibly();

      // Menu text shows the path of the database file currently in use.
      mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem.Text = "Start a New Contest with the &Current Database File: (" + userPathFile + ")";

      listPreviousContactsToolStripMenuItem.Checked = Variables.ListPreviousMatchesOnCallTab;
      leapOverRSTFieldToolStripMenuItem.Checked = Variables.LeapOverRSTFields;
      recordRSTToolStripMenuItem.Checked = Variables.RecordRST;
      // The leap-over-RST option can be toggled only while RST recording is on.
      leapOverRSTFieldToolStripMenuItem.Enabled = Variables.RecordRST;
      jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem.Checked = DXFiltering.JumpToNextDXSpotOnEntry;
      spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem.Checked = Variables.SpotStationsOnEntry;
      fillFieldsWhenTabbingFromCallToolStripMenuItem.Checked = Variables.FillFieldsWhenTabbingFromCall;

      UpdateClocks();
      UpdateTotalOperatingTime();
      PopulateExchangeLabels();
      WebContestStatusUploader.LoadPreferences();

      // Do not load the log if working as TCP client because its has not finished up connecting yet
      if (!NetworkLogging.TCPNetworkLogging || !NetworkLogging.TCPNetworkClient) {
        // Order matters here: the log is read into memory and the database connection closed, and
        // only then are the multiplier lists, section colors and score labels rebuilt from the
        // loaded records before the main list is filled.
        lblDialogue.Text = "Loading Log Data!";
        Application.DoEvents();
        OpenLogFile(userPathFile);
        AccessDatabaseManager.CloseMDBConnection();

        UpdateMultiplierListsOnLoad();
        ColorSectionsWorkedOnLoad();
        UpdateScoreLabels();

        // If set to "List previous a station's worked info on Call entry, unchecked, then ListCallsInMainList will load the whole list
        // Changed from if/then to this so that we can capture records loading a settings.xml for a given contest
        ListCallsInMainList(this, listView1, -1);
      }

      HistoryFile.OpenHistoryFile();
      // GC.KeepAlive keeps fileTimer reachable up to this call before the timer is enabled with
      // the configured refresh rate.
      fileTimer.Interval = RefreshRate;
      GC.KeepAlive(fileTimer);
      fileTimer.Enabled = true;
      tmrOnStartAfterLoad.Enabled = true;

      // This is what makes the TCP client reach out and confirm that it has the proper records/database
      if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient) {
        tmrTCPCheckRequest.Enabled = true;
      }

      // This is for the FENVIDEX Interface TCP protocol
      {
        // Only top-level controls in this.Controls are walked, so a control inside a container is
        // not visited. TextBox or ComboBox controls whose names start with txtEntry, plus
        // lblDialogue, are collected and get a TextChanged hook. lblBand and lblMode get the hook
        // too but are not added to the list passed to Initialize.
        List<Control> o = new List<Control>();
        foreach (Control c in this.Controls) {
          if (c is TextBox || c is ComboBox || c.Name == "lblDialogue") {
            if (c.Name.Substring(0, 8) == "txtEntry" || c.Name == "lblDialogue") {
              Control c2 = c;
              o.Add(c2);
              c2.TextChanged += N3FJPTCPControlChange;
            }
          }
          if (c.Name == "lblBand" || c.Name == "lblMode") {
            c.TextChanged += N3FJPTCPControlChange;
          }
        }
        // Initialize always runs, but the connection opens only when the interface is enabled. The
        // change handler checks the same flag, so edits are ignored while it is disabled.
        N3FJPTCP.Initialize(this, o, lblDialogue, RFI);
        if (Variables.N3FJPTCPEnabled) {
          N3FJPTCP.Open();
        }
      }

    }
    /// <summary>
    /// Forwards text changes of the hooked entry controls and labels to the TCP interface, but only
    /// while Variables.N3FJPTCPEnabled is true.
    /// </summary>
    private void N3FJPTCPControlChange(object sender, EventArgs e) {
      if (Variables.N3FJPTCPEnabled) {
        N3FJPTCP.UpdateAllTextboxChanges(sender, e);
      }
    }
    /// <summary>
    /// Public entry point that lets other classes refresh listView1. The count is passed straight
    /// through, and -1 is the same value OnStart uses.
    /// </summary>
    public void ListCallsAPI(int count = -1) {
      MainWorker.ListCallsInMainList(this, this.listView1, count);
    }
    /// <summary>
    /// Enables or disables fileTimer through SetTimerEnableSafe instead of setting Enabled
    /// directly. Calling it with no argument disables the timer.
    /// </summary>
    public void SetFileTimerAPI(bool e = false) {
      FormFunctions.SetTimerEnableSafe(this, this.fileTimer, e);
    }
    /// <summary>
    /// Shows the logo dialog modally. Any exception it raises is shown as text in lblDialogue
    /// instead of propagating.
    /// </summary>
    private void DisplayLogo() {
      //Displays logo splashscreen
      try {
        frmFENVIDEXLogo FENVIDEXLogo = new frmFENVIDEXLogo();
        FENVIDEXLogo.ShowDialog();
      } catch (Exception ex) {
        lblDialogue.Text = ex.ToString();
      }
      Application.DoEvents();
    }
    private void UpdateTitleBar() {
      // The title reads as unregistered for any status other than the one checked here; only that
      // status shows RegistrationCall in the title.
      if (userPasswordStatus != "3.6") {
        this.Text = "FENVIDEX's NAQP Contest Log " + Constants.ProgramVersion + "                                                 Unregistered                                                          www.fenvidex.example";
      } else {
        this.Text = "FENVIDEX's NAQP Contest Log " + ProgramVersion + "                                                 Registered to: " + RegistrationCall + "                                          www.fenvidex.example";
      }
    }
    /// <summary>
    /// Builds one QSO record from the entry boxes and commits it. It refuses quietly, with a beep
    /// and message, while a previous save is running. It pauses fileTimer and sets
    /// accessingDatabase during the build, and stores and displays the record locally or sends it
    /// over TCP depending on the network mode.
    /// </summary>
    public void LogTheContact() {
      //If active callsign is not in the database, advance, otherwise return quietly
      if (accessingDatabase) {
        // accessingDatabase is still set from an earlier call, so the attempt is abandoned before
        // anything is read or cleared.
        System.Media.SystemSounds.Beep.Play();
        lblDialogue.Text = "I wasn't ready to log this contact yet because I was still attempting to save the previous entry.  The delay is most likely due to a slow network connection.  Please try again.";
        return;
      }

      //If there is a background thread, return quietly
      if (backgroundWorker1.IsBusy) {
        // A busy backgroundWorker1 means an earlier record is still being written. Returning here
        // avoids calling RunWorkerAsync on a busy worker, which throws InvalidOperationException.
        System.Media.SystemSounds.Beep.Play();
        lblDialogue.Text = "I'm unable to log the contact.  There is a lock on the database.  Please wait a moment and try again.  If the problem persists, please close and restart this program.";
        return;
      }

      //Measure log time
      System.Diagnostics.Stopwatch Stopwatch = new System.Diagnostics.Stopwatch();
      Stopwatch.Start();

      //Keep this thread busy
      accessingDatabase = true;
      // Both the flag and the timer are restored after the PreLogCheck block whether or not the
      // check passed, so a failed check leaves nothing locked.
      fileTimer.Enabled = false;

      //Integrity Check
      if (PreLogCheck()) {
        //Create a new record
        VariablesQSORecord NewRecord = new VariablesQSORecord();

        //Populate data in the new record
        lock (QSOList.QSOlist) {
          lock (NewRecord) {
            NewRecord.fldAge = txtEntryAge.Text;
          }
        }

        NewRecord.fldARCI = txtEntryARCI.Text;
        // Band comes from the current band state, not from txtEntryBand.
        NewRecord.fldBand = currentBand;
        NewRecord.fldCall = txtEntryCall.Text;
        NewRecord.fldCategory = txtEntryCategory.Text;
        NewRecord.fldCheck = txtEntryCheck.Text;
        NewRecord.fldComments = txtEntryComments.Text;
        NewRecord.fldComputerName = System.Net.Dns.GetHostName();

        // Contest ID depends only on userOther1: the one matching setting gives the hyphenated ID,
        // and anything else gives NAQP.
        if (userOther1 == "K1USN SST") {
          NewRecord.fldContestID = "K1USN-SST";
        } else {
          NewRecord.fldContestID = "NAQP";
        }

        NewRecord.fldContinent = txtEntryContinent.Text;
        NewRecord.fldCountryWorked = txtEntryCountryWorked.Text;
        NewRecord.fldCountryDXCC = "";
        NewRecord.fldCountyR = txtEntryCountyR.Text;
        NewRecord.fldCountyS = "";
        NewRecord.fldCQZone = txtEntryCQZone.Text;
        NewRecord.fldClass = txtEntryClass.Text;
        NewRecord.fldFists = txtEntryFists.Text;
        NewRecord.fldFrequency = txtEntryFrequency.Text;
        NewRecord.fldFuture1 = "";
        NewRecord.fldFuture2 = "";
        NewRecord.fldGridR = txtEntryGrid.Text;
        NewRecord.fldGridS = "";
        NewRecord.fldIARUZone = txtEntryIARUzone.Text;
        NewRecord.fldInitials = userInitials;
        NewRecord.fldIOTA = txtEntryIOTA.Text;
        NewRecord.fldITUZone = txtEntryITUz.Text;
        NewRecord.fldLightHouse = txtEntryLightHouse.Text;

        // OverrideMode may rewrite txtEntryMode before it is read. A non-empty box wins over
        // currentMode, and an RTTY contest then forces the stored mode to DIG whatever was typed.
        OverrideMode(txtEntryMode);

        if (txtEntryMode.TextLength > 0) {
          NewRecord.fldMode = txtEntryMode.Text;
        } else {
          NewRecord.fldMode = currentMode;
        }

        if (ModeForThisContest == "RTTY") {
          NewRecord.fldMode = "DIG";
        }

        NewRecord.fldModeContest = PH_CWorDig(ModeForThisContest);
        NewRecord.fldNameR = txtEntryNameR.Text;
        NewRecord.fldNameS = userName;
        NewRecord.fldOperator = userOperator;
        NewRecord.fldOther1 = txtEntryOther1.Text;
        NewRecord.fldOther2 = txtEntryOther2.Text;
        NewRecord.fldOther3 = txtEntryOther3.Text;
        NewRecord.fldOther4 = txtEntryOther4.Text;
        NewRecord.fldOther5 = txtEntryOther5.Text;
        NewRecord.fldOther6 = txtEntryOther6.Text;
        NewRecord.fldOther7 = txtEntryOther7.Text;
        NewRecord.fldOther8 = txtEntryOther8.Text;
        // The key is one past LastLoadedPrimaryKeyNumberIncrement; that counter is not advanced in
        // this method.
        NewRecord.fldPrimaryKey = LastLoadedPrimaryKeyNumberIncrement + 1;

        // Any points text that does not parse, including an empty box, stores 0.
        if (!double.TryParse(txtEntryPoints.Text, out NewRecord.fldPoints)) { NewRecord.fldPoints = 0; }

        NewRecord.fldPower = txtEntryPower.Text;
        NewRecord.fldPrecedence = txtEntryPrecedence.Text;
        NewRecord.fldPrefix = txtEntryPrefix.Text;
        NewRecord.fldPropMode = txtEntryPropMode.Text;
        NewRecord.fldQSLConfByR = txtEntryQSLConfByR.Text;
        NewRecord.fldQSLConfByS = txtEntryQSLConfByS.Text;
        NewRecord.fldQSLR = txtEntryQSLR.Text;
        NewRecord.fldQSLS = txtEntryQSLS.Text;
        NewRecord.fldQTHGroup = txtEntryQTHGroup.Text;
        NewRecord.fldRstR = txtEntryRSTR.Text;
        NewRecord.fldRstS = txtEntryRSTS.Text;
        NewRecord.fldSatName = txtEntrySatName.Text;
        NewRecord.fldSection = txtEntrySection.Text;
        NewRecord.fldSerialNoR = txtEntrySerialNoR.Text;
        // The sent serial number is taken from the lblSerialNext label, not from a textbox.
        NewRecord.fldSerialNoS = lblSerialNext.Text;
        NewRecord.fldSPC = txtEntrySPC.Text;
        // Trimmed so that the section lookup done later with fldSPCNum gets no stray spaces.
        NewRecord.fldSPCNum = txtEntrySpcNum.Text.Trim();
        NewRecord.fldState = txtEntryState.Text;
        NewRecord.fldStation = NetworkBandAndChat.thisClientName;
        NewRecord.fldTenTen = txtEntry1010.Text;
        NewRecord.fldTransmitterID = userTransmitterID;

        DateTime UTC = DateTime.UtcNow;

        // During operating session
        if (!PostContestMode) {
          // In live mode the date is the current UTC date as yyyy/MM/dd, and the time is whatever
          // the UTC clock label shows.
          NewRecord.fldDateStr = UTC.ToString("yyyy/MM/dd");
          NewRecord.fldTimeOnStr = lblTimeUTC.Text;
        } else { // After operating session
                 // Accommodates for user date entry
          DateTime xx = Convert.ToDateTime(txtEntryDate.Text);
          // A date entered by the user is reparsed and reformatted so post-contest records use the
          // same yyyy/MM/dd format as live ones.
          NewRecord.fldDateStr = xx.ToString("yyyy/MM/dd");
          NewRecord.fldTimeOnStr = txtEntryTimeOn.Text;
        }
        NewRecord.fldTimeOffStr = txtEntryTimeOff.Text;

        // Final check
        ADIF.FinalCheckBeforeAdding(ref NewRecord);

        // Track the last entered call
        LastEnteredCall = txtEntryCall.Text;

        // Clear the Entry Textboxes
        ClearLocalAllEntryTextBoxes();
        // Focus returns to the call box so the next contact can be typed right away.
        txtEntryCall.Focus();

        // Only non-client should be adding to this list
        if (!NetworkLogging.TCPNetworkLogging) {
          // Only a non-networked station adds the record to the in-memory list here. It then
          // either inserts one row or relists everything, depending on the previous-matches
          // option, and updates the section color, multipliers and score from just this record.
          QSOList.QSOlist.Add(NewRecord);
          // Populate the main list view
          if (!Variables.ListPreviousMatchesOnCallTab) {
            InsertCallInMainList(this, listView1, -1, NewRecord);
          } else {
            ListCallsInMainList(this, listView1, -1);
          }
          Application.DoEvents();
          ColorSectionsWorkedSingle(NewRecord.fldSPCNum);
          UpdateMultiplierListsSingle(NewRecord);
          UpdateScoreTotals(NewRecord);
          UpdateScoreLabels();
          Application.DoEvents();
        }

        // TCP Networking
        if (NetworkLogging.TCPNetworkLogging) {
          // TCPEntryVerified is reset before the record is sent. A server broadcasts the ADD
          // transaction to its clients, while a client sends it to the server; both wrap the
          // serialized record in the same BOR/NTWK/FROM/TRANSACTION/XMLDATA/EOR envelope.
          TCPEntryVerified = false;
          if (!NetworkLogging.TCPNetworkClient) {
            NBaC.SendFromServerToClients("<BOR>" + "<NTWK>" + "<FROM>" + System.Net.Dns.GetHostName() + "</FROM>" + "<TRANSACTION>ADD</TRANSACTION>" + "<XMLDATA>"
              + NetworkLogging.CreateStringRecord(NewRecord)
              + "</XMLDATA>" + "<EOR>");
          } else {
            NBaC.SendFromClientToServer("<BOR>" + "<NTWK>" + "<FROM>" + System.Net.Dns.GetHostName() + "</FROM>" + "<TRANSACTION>ADD</TRANSACTION>" + "<XMLDATA>"
              + NetworkLogging.CreateStringRecord(NewRecord)
              + "</XMLDATA>" + "<EOR>");
          }
        }

        //Assemble the data for instering the new record
        if (!NetworkLogging.TCPNetworkLogging) {
          // Local saving happens only without TCP logging. RunWorkerAsync hands NewRecord to the
          // worker as the DoWork argument.
          CheckStatusOfSavingThread(backgroundWorker1, lblDialogue);
          if (!NetworkLogging.TCPNetworkLogging) {
            if (!backgroundWorker1.IsBusy) {
              //Release this object to run in the background
              backgroundWorker1.RunWorkerAsync(NewRecord);
            }
          }
        }
      }

      //Allow the system timer to resume
      fileTimer.Enabled = true;

      //Let the rest of the form instance know it is okay to call the database
      accessingDatabase = false;

      //Begin tracking operating time if it has not been set in motion
      if (!TrackOperatingTime) {
        // Operating-time tracking starts on the first call that gets past the two busy guards,
        // even if PreLogCheck rejected the entry.
        TrackOperatingTime = true;
        btnOpTime.Text = "Stop tracking op time";
      }

      Stopwatch.Stop();

      // Applies only to an unregistered status once the log holds more than 30 records, that is,
      // from the 31st on. The timer is paused, the splash is shown modally, and the status and
      // count are checked again after it closes. If both still apply, endToolStripMenuItem_Click
      // is invoked.
      if (userPasswordStatus != "3.6") {
        if (QSOList.QSOlist.Count > 30) {
          fileTimer.Enabled = false;
          frmSplash Splash = new frmSplash();
          Splash.ShowDialog();
          if (userPasswordStatus != "3.6") {
            if (QSOList.QSOlist.Count > 30) {
              endToolStripMenuItem_Click(null, null);
            }
          }
          fileTimer.Enabled = true;
        }
      }
    }
    /// <summary>
    /// Clears only these ten boxes; other entry fields, such as class and section, keep their text.
    /// </summary>
    public void ClearLocalAllEntryTextBoxes() {
      txtEntryCall.Text = "";
      txtEntryNameR.Text = "";
      txtEntrySpcNum.Text = "";
      txtEntryMode.Text = "";
      txtEntryBand.Text = "";
      txtEntryFrequency.Text = "";
      txtEntryContinent.Text = "";
      txtEntryCountryWorked.Text = "";
      txtEntryState.Text = "";
      txtEntryPoints.Text = "";
    }
    private void OpenTelnet() { telnetWorker.OpenTelnet(); }
    private void CloseTelnet() { telnetWorker.CloseTelnet(); }
    private void Form1_FormClosed(object sender, FormClosedEventArgs e) {
      // Runs the shutdown routine after the form has closed.
      CloseForm1Routine();
    }
    /// <summary>
    /// Shuts down in a fixed order. Column layout is saved only when flagged, window geometry is
    /// written to XML, ports, network, telnet, CW and database are closed, and the Form* position
    /// values are assigned before SaveSettings runs so they are saved with the other settings.
    /// </summary>
    private void CloseForm1Routine() {
      //Terminates the form when closed
      fileTimer.Enabled = false;
      TrackOperatingTime = false;
      lblDialogue.Text = "73 de Alex, FENVIDEX!";
      Application.DoEvents();

      //Closing routines
      if (NeedToSaveColumnOrder) {
        // Each flag is cleared before its save, so the layout is saved at most once per flag.
        NeedToSaveColumnOrder = false;
        SaveColumnOrder();
      }
      if (NeedToSaveColumnWidth) {
        NeedToSaveColumnWidth = false;
        SaveColumnWidth();
      }

      N3FJPTCP.Close();
      FormResize.SaveFormLocationAndSize(this, userPathSettings + "\\" + this.Name + ".xml", Variables.ResetFormWidthandHeight);
      RFI.ClosePort();
      NBaC.StopService();
      telnetWorker.CloseTelnet();
      // Pending CW is stopped before the keyer is closed.
      if (processingCWBuffer) { StopSendingNow(); Application.DoEvents(); }
      if (Winkey.WinkeyOpen) { Winkey.CloseWinkey(); }
      AccessDatabaseManager.CloseMDBConnection();
      // A minimized window or a requested reset stores zeros. On the next load these fail the
      // over-100 check in Form1_Load, so no saved placement is restored.
      if (this.WindowState == FormWindowState.Minimized || Variables.ResetFormWidthandHeight) {
        //At startup, this is the value too small to trust
        Variables.FormLocationX = 0;
        Variables.FormLocationY = 0;
        Variables.FormWidth = 0;
        Variables.FormHeight = 0;
      } else {
        Variables.FormLocationX = this.Left;
        Variables.FormLocationY = this.Top;
        Variables.FormWidth = this.Width;
        Variables.FormHeight = this.Height;
      }
      RFI.ClosePort();
      Backup.StopBackupTimer();
      SaveSettings();
      Backup.BackupOnClose();
      HistoryFile.CreateHistoryFile();
      N3FJPAPIClient.CloseClient();
      Application.DoEvents();
    }
    private void txtEntryCall_KeyPress(object sender, KeyPressEventArgs e) {
      // When the call box is empty at the moment of a keypress, the dialogue line is cleared and
      // reset to its default color before the key is handled.
      if (txtEntryCall.Text.Length == 0) {
        lblDialogue.Text = "";
        lblDialogue.BackColor = System.Drawing.Color.FromArgb(0, 192, 192);
      }
      // Capitalizing runs before the generic handler, so Space and Enter are acted on after any
      // case change.
      CapitalForce(e);
      ThisFormTxtEntryKeypressGeneric(sender, e);
    }
    private void txtEntryClass_KeyPress(object sender, KeyPressEventArgs e) {
      // Backspace (8) skips capitalizing, the Space and Enter handling, and the class-to-section
      // jump.
      if (e.KeyChar == 8) { return; }
      CapitalForce(e);
      ThisFormTxtEntryKeypressGeneric(sender, e);

      // Combines class and section into one textbox only
      if (
        txtEntryClass.TextLength > 1
        && txtEntrySection.TextLength == 0
        && !e.Handled
        && AsciiValueSingleCharacterString(
          txtEntryClass.Text.Substring(txtEntryClass.TextLength - 1, 1)
        ) > 64
      ) {
        // Runs when the class text already has two or more characters, the section is empty, the
        // key was not consumed, and the last class character is above ASCII 64 (the letter range
        // starts at 65). Example: with class "1A", typing M puts "M" into the section box and
        // moves focus there, while the class stays "1A".
        this.txtEntrySection.Text = e.KeyChar.ToString();
        this.txtEntrySection.SelectionLength = 0;
        this.txtEntrySection.SelectionStart = this.txtEntrySection.TextLength;
        // Zeroing and handling the key keeps the typed character out of the class box now that it
        // has gone to the section box.
        e.KeyChar = (char)0;
        e.Handled = true;
        this.txtEntrySection.Focus();
      }
    }
    private void txtEntrySection_KeyPress(object sender, KeyPressEventArgs e) {
      CapitalForce(e);
      ThisFormTxtEntryKeypressGeneric(sender, e);
    }
    /// <summary>
    /// Shared keypress rules for the entry boxes: Space (32) is swallowed and moves to the next
    /// field, and Enter (13) is swallowed and logs the contact.
    /// </summary>
    private void ThisFormTxtEntryKeypressGeneric(object sender, KeyPressEventArgs e) {

      // Space = tab press
      if (e.KeyChar == 32) { e.KeyChar = (char)0; e.Handled = true; TabToNextField(sender, e); }

      // Return = log the contact
      if (e.KeyChar == 13) {
        e.KeyChar = (char)0;
        e.Handled = true;
        LogTheContact();
      }

      // Ensure small dialogue is not visible if not sending KB CQ
      if (!keyboardSending && !processingCWBuffer) {
        // The small dialogue label is hidden unless keyboard sending or CW buffer processing is
        // under way.
        lblSmallDialogue.Visible = false;
      }
    }

  }
}
