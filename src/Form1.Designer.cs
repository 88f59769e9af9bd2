namespace ZalleDor
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    partial class Form1
    {
        private System.ComponentModel.IContainer components;

        private TextBox txtEntryCall, txtEntryNameR, txtEntrySpcNum, txtEntryCountryWorked, txtEntryContinent;
        private TextBox txtEntryBand, txtEntryMode, txtEntryFrequency, txtEntryDate, txtEntryTimeOn, txtEntryComments;
        private TextBox txtEntryRSTS, txtEntryRSTR, txtEntryAge, txtEntryARCI, txtEntryCategory, txtEntryCheck;
        private TextBox txtEntryClass, txtEntrySection, txtEntryCountyR, txtEntryCQZone, txtEntryFists, txtEntryGrid;
        private TextBox txtEntryIARUzone, txtEntryIOTA, txtEntryITUz, txtEntryLightHouse, txtEntryOther1, txtEntryOther2;
        private TextBox txtEntryOther3, txtEntryOther4, txtEntryOther5, txtEntryOther6, txtEntryOther7, txtEntryOther8;
        private TextBox txtEntryPoints, txtEntryPower, txtEntryPrecedence, txtEntryPrefix, txtEntryPropMode;
        private TextBox txtEntryQSLConfByR, txtEntryQSLConfByS, txtEntryQSLR, txtEntryQSLS, txtEntryQTHGroup;
        private TextBox txtEntrySatName, txtEntrySerialNoR, txtEntrySPC, txtEntryState, txtEntry1010, txtEntryTimeOff;
        private Label lblEntryCall, lblEntryRSTS, lblEntryRSTR;
        private Label lblDialogue, lblSmallDialogue, lblScore, lblScorePoints, label10, label11, label12;
        private Label lblSerialNext, lblTimeUTC, lblBand, lblMode, lblDXList, labelSectionBottom;
        private ListBox lstCountryWorked;
        private ListView listView1, lvDXSpot;
        private ProgressBar progressBar1;
        private Button btnOpTime;
        private MenuStrip menuStrip1;
        private Timer fileTimer, tmrOnStartAfterLoad, tmrTCPCheckRequest, tmrTest;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private ToolStripMenuItem sortLogOnDateToolStripMenuItem, mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem, endToolStripMenuItem;
        private ToolStripMenuItem fillFieldsWhenTabbingFromCallToolStripMenuItem, allowDuplicatesToolStripMenuItem, listPreviousContactsToolStripMenuItem;
        private ToolStripMenuItem recordRSTToolStripMenuItem, leapOverRSTFieldToolStripMenuItem, cWToolStripMenuItem, phoneToolStripMenuItem, digitalToolStripMenuItem;
        private ToolStripMenuItem jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem, spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem;
        private ToolStripMenuItem bandToolStripMenuItem, modeToolStripMenuItem;
        private ToolStripMenuItem voiceNavigationToolStripMenuItem, statisticsToolStripMenuItem, frequencyPrivilegesToolStripMenuItem;
        private ToolStripMenuItem countryListToolStripMenuItem, graphToolStripMenuItem1, mapToolStripMenuItem1, bandStatusAndChatToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem, veiwOnlineHelpToolStripMenuItem, registerToolStripMenuItem;

        // The next free place in the entry row, left to right in tab order.
        private int entryColumn;

        // One entry box; a visible one takes the next place in the row under its caption.
        private TextBox Entry(string name, string caption, KeyPressEventHandler keyPress)
        {
            TextBox t = new TextBox { Name = "txtEntry" + name, Font = new Font("Microsoft Sans Serif", 14F), Visible = caption != null };
            t.KeyPress += keyPress;
            if (caption != null)
            {
                t.SetBounds(10 + entryColumn * 145, 58, 140, 30);
                Label l = new Label { Name = "lblEntry" + name, Text = caption, TextAlign = ContentAlignment.BottomLeft };
                l.SetBounds(t.Left, 33, 140, 24);
                Controls.Add(l);
                entryColumn++;
            }
            Controls.Add(t);
            return t;
        }

        private Label Caption(string name, string text, int x, int y, int width, int height)
        {
            Label l = new Label { Name = name, Text = text, BackColor = Color.FromArgb(0, 192, 192), Font = new Font("Microsoft Sans Serif", 12F) };
            l.SetBounds(x, y, width, height);
            Controls.Add(l);
            return l;
        }

        private ToolStripMenuItem Item(ToolStripMenuItem parent, string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            if (click != null) { item.Click += click; }
            if (parent == null) { menuStrip1.Items.Add(item); } else { parent.DropDownItems.Add(item); }
            return item;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            SuspendLayout();
            menuStrip1 = new MenuStrip { Name = "menuStrip1" };
            menuStrip1.ItemClicked += menuStrip1_ItemClicked;

            txtEntryCall = Entry("Call", "Call", txtEntryCall_KeyPress);
            txtEntryCall.Leave += txtEntryCall_Leave;
            txtEntryNameR = Entry("NameR", "Name", txtEntryNameR_KeyPress);
            txtEntrySpcNum = Entry("SpcNum", "SPC", txtEntrySpcNum_KeyPress);
            txtEntryRSTS = Entry("RSTS", "RST Snt", txtEntryRSTS_KeyPress);
            txtEntryRSTR = Entry("RSTR", "RST Rcvd", txtEntryRSTR_KeyPress);
            txtEntryCountryWorked = Entry("CountryWorked", "Country", ThisFormTxtEntryKeypressGeneric);
            txtEntryCountryWorked.TextChanged += txtEntryCountryWorked_TextChanged;
            txtEntryContinent = Entry("Continent", "Cont", txtEntryContinent_KeyPress);
            txtEntryBand = Entry("Band", "Band", txtEntryBand_KeyPress);
            txtEntryMode = Entry("Mode", "Mode", txtEntryMode_KeyPress);
            txtEntryFrequency = Entry("Frequency", "Frequency", txtEntryFrequency_KeyPress);
            txtEntryDate = Entry("Date", "Date", ThisFormTxtEntryKeypressGeneric);
            txtEntryTimeOn = Entry("TimeOn", "Time", ThisFormTxtEntryKeypressGeneric);
            txtEntryComments = Entry("Comments", "Comments", txtEntryComments_KeyPress);
            lblEntryCall = (Label)Controls["lblEntryCall"];
            lblEntryRSTS = (Label)Controls["lblEntryRSTS"];
            lblEntryRSTR = (Label)Controls["lblEntryRSTR"];

            // Boxes of other contests' exchanges: kept for the record, not shown in the NAQP.
            foreach (string name in new[] {
                "Age", "ARCI", "Category", "Check", "Class", "Section", "CountyR", "CQZone", "Fists",
                "Grid", "IARUzone", "IOTA", "ITUz", "LightHouse", "Other1", "Other2", "Other3",
                "Other4", "Other5", "Other6", "Other7", "Other8", "Points", "Power", "Precedence",
                "Prefix", "PropMode", "QSLConfByR", "QSLConfByS", "QSLR", "QSLS", "QTHGroup",
                "SatName", "SerialNoR", "SPC", "State", "1010", "TimeOff" })
            {
                TextBox t = Entry(name, null, (KeyPressEventHandler)Delegate.CreateDelegate(typeof(KeyPressEventHandler), this, "txtEntry" + name + "_KeyPress"));
                GetType().GetField(t.Name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, t);
            }
            txtEntryClass.Leave += txtEntryClass_Leave;
            txtEntryState.TextChanged += txtEntryState_TextChanged;
            txtEntry1010.TextChanged += txtEntry1010_TextChanged;

            lblDialogue = Caption("lblDialogue", "", 10, 100, 900, 62);
            lblSmallDialogue = Caption("lblSmallDialogue", "", 920, 100, 400, 28);
            lblSmallDialogue.Visible = false;
            lblTimeUTC = Caption("lblTimeUTC", "", 920, 134, 90, 28);
            lblBand = Caption("lblBand", "", 1015, 134, 90, 28);
            lblMode = Caption("lblMode", "", 1110, 134, 90, 28);
            btnOpTime = new Button { Name = "btnOpTime", Text = "Start tracking op time" };
            btnOpTime.SetBounds(1205, 100, 170, 62);
            btnOpTime.Click += btnOpTime_Click;
            Controls.Add(btnOpTime);
            lblScore = Caption("lblScore", "Score", 1385, 100, 100, 28);
            label10 = Caption("label10", "", 1490, 100, 130, 28);
            label11 = Caption("label11", "", 1625, 100, 130, 28);
            label12 = Caption("label12", "", 1760, 100, 134, 28);
            lblSerialNext = Caption("lblSerialNext", "", 1385, 134, 100, 28);
            lblScorePoints = Caption("lblScorePoints", "", 1490, 134, 404, 28);

            progressBar1 = new ProgressBar { Name = "progressBar1", Visible = false };
            progressBar1.SetBounds(10, 164, 1100, 4);
            listView1 = new ListView { Name = "listView1", View = View.Details, FullRowSelect = true, AllowColumnReorder = true, Font = new Font("Microsoft Sans Serif", 12F) };
            listView1.SetBounds(10, 170, 1100, 834);
            listView1.MouseDown += listView1_MouseDown;
            listView1.ColumnReordered += listView1_ColumnReordered;
            listView1.ColumnWidthChanged += listView1_ColumnWidthChanged;
            listView1.SelectedIndexChanged += listView1_SelectedIndexChanged;
            lvDXSpot = new ListView { Name = "lvDXSpot", View = View.Details, FullRowSelect = true, Font = new Font("Microsoft Sans Serif", 10F) };
            lvDXSpot.SetBounds(1120, 170, 774, 300);
            lblDXList = Caption("lblDXList", "NA DX", 1120, 475, 774, 26);
            // The section labels fill the left part down to labelSectionBottom, the list the right.
            lstCountryWorked = new ListBox { Name = "lstCountryWorked", IntegralHeight = false, Font = new Font("Microsoft Sans Serif", 12F) };
            lstCountryWorked.SetBounds(1510, 501, 384, 499);
            labelSectionBottom = Caption("labelSectionBottom", "", 1120, 1000, 774, 4);
            Controls.AddRange(new Control[] { progressBar1, listView1, lvDXSpot, lstCountryWorked });

            ToolStripMenuItem file = Item(null, "&File", null);
            sortLogOnDateToolStripMenuItem = Item(file, "Sort Log on Date", sortLogOnDateToolStripMenuItem_Click);
            mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem = Item(file, "Start a New Contest with the &Current Database File", mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem_Click);
            endToolStripMenuItem = Item(file, "&End", endToolStripMenuItem_Click);
            ToolStripMenuItem settings = Item(null, "&Settings", null);
            fillFieldsWhenTabbingFromCallToolStripMenuItem = Item(settings, "Fill Fields When Tabbing From Call", fillFieldsWhenTabbingFromCallToolStripMenuItem_Click);
            allowDuplicatesToolStripMenuItem = Item(settings, "Allow Duplicates", SettingsToggle_Click);
            listPreviousContactsToolStripMenuItem = Item(settings, "List Previous Contacts", SettingsToggle_Click);
            recordRSTToolStripMenuItem = Item(settings, "Record RST", SettingsToggle_Click);
            leapOverRSTFieldToolStripMenuItem = Item(settings, "Leap Over RST Field", SettingsToggle_Click);
            ToolStripMenuItem rstDefaults = Item(settings, "RST Defaults", null);
            cWToolStripMenuItem = Item(rstDefaults, "CW", cWToolStripMenuItem_Click);
            phoneToolStripMenuItem = Item(rstDefaults, "Phone", phoneToolStripMenuItem_Click);
            digitalToolStripMenuItem = Item(rstDefaults, "Digital", digitalToolStripMenuItem_Click);
            jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem = Item(settings, "Jump To Next Spot On Entry (Disable When Running A Frequency)", SettingsToggle_Click);
            spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem = Item(settings, "Spot On Entry (Disable When Running A Frequency)", SettingsToggle_Click);
            bandToolStripMenuItem = Item(null, "&Band", null);
            foreach (string band in new[] { "160", "80", "40", "20", "15", "10" }) { Item(bandToolStripMenuItem, band, mnuBand_Click); }
            modeToolStripMenuItem = Item(null, "&Mode", null);
            foreach (string mode in new[] { "CW", "SSB", "RTTY" }) { Item(modeToolStripMenuItem, mode, mnuMode_Click); }
            ToolStripMenuItem data = Item(null, "&Data", null);
            voiceNavigationToolStripMenuItem = Item(data, "Voice Navigation", voiceNavigationToolStripMenuItem_Click);
            statisticsToolStripMenuItem = Item(data, "Statistics", statisticsToolStripMenuItem_Click);
            frequencyPrivilegesToolStripMenuItem = Item(data, "Frequency Privileges", frequencyPrivilegesToolStripMenuItem_Click);
            ToolStripMenuItem view = Item(null, "&View", null);
            countryListToolStripMenuItem = Item(view, "Country List", countryListToolStripMenuItem_Click);
            graphToolStripMenuItem1 = Item(view, "Graph", graphToolStripMenuItem1_Click);
            mapToolStripMenuItem1 = Item(view, "Map", mapToolStripMenuItem1_Click);
            bandStatusAndChatToolStripMenuItem = Item(view, "Band Status and Chat", bandStatusAndChatToolStripMenuItem_Click);
            ToolStripMenuItem help = Item(null, "&Help", null);
            aboutToolStripMenuItem = Item(help, "About", aboutToolStripMenuItem_Click);
            veiwOnlineHelpToolStripMenuItem = Item(help, "View Online Help", veiwOnlineHelpToolStripMenuItem_Click);
            registerToolStripMenuItem = Item(help, "Register", registerToolStripMenuItem_Click);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;

            fileTimer = new Timer(components) { Interval = 1000 };
            fileTimer.Tick += fileTimer_Tick;
            tmrOnStartAfterLoad = new Timer(components) { Interval = 500 };
            tmrOnStartAfterLoad.Tick += tmrOnStartAfterLoad_Tick;
            tmrTCPCheckRequest = new Timer(components) { Interval = 2000 };
            tmrTCPCheckRequest.Tick += tmrTCPCheckRequest_Tick;
            tmrTest = new Timer(components);
            tmrTest.Tick += tmrTest_Tick;
            backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;

            Name = "Form1";
            ClientSize = new Size(1904, 1014);
            BackColor = Color.FromArgb(0, 128, 128);
            KeyPreview = true;
            Load += Form1_Load;
            FormClosed += Form1_FormClosed;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
