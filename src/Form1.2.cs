/*
 * Runs the main logging form's menu commands, entry-field keyboard handling, background saving of
 * a logged contact and the saved layout of the contact list. Sorting the log rebuilds the database
 * file from a date-ordered query and then reloads it. A background worker adds one record, then
 * compares the key stored in the file with the expected one to choose whether to reload the file.
 * Whenever the database is busy or a modal dialog is open, `fileTimer` is switched off. The
 * multiplier list is either rebuilt from the whole contact list or extended by one record.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Net.Sockets;
using System.Windows.Forms;
using NAQP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;

using FENVIDEXLibrary;

#endregion

namespace ZalleDor
{
    public partial class Form1 : Form 
    {
        // A TCP network client has no direct access to the database file, so the sort and the
        // new contest are refused before anything is touched.
        private bool RefusedOnTCPClient()
        {
            // Both flags must be set. A TCP logging setup on the server side, or a file-share
            // client, passes through and is allowed to go on.
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
            {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n" + "\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            return false;
        }

        private void sortLogOnDateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (RefusedOnTCPClient()) { return; }

            // The file timer is off for the whole operation, so nothing polls the log while it is
            // replaced. It is turned back on at the end on every path, including Cancel and error.
            fileTimer.Enabled = false;
            string msgStr = MainWorker.LastLoadedPrimaryKeyNumberIncrement.ToString();
            System.Media.SystemSounds.Asterisk.Play();
            DialogResult result1 = MessageBox.Show("Use this function to sort your log by date and time." + "\r\n" + "\r\n" + "Note that after you execute this function, if you previously deleted QSO records, some of your QSOs may be assigned new, lower record numbers." + "\r\n" + "\r\n" + "Before continuing, please close any other clients connected to:" + "\r\n" + "\r\n" + MainWorker.userPathFile + "." + "\r\n" + "\r\n" + "Once executed, this function can not be undone.  If you are uncertain, please first create a backup by clicking File > Export ADIF." + "\r\n" + "\r\n" + "Please click OK to continue or Cancel to exit.", "Sort Log on Date", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            // Only OK goes on. Cancel, or closing the dialog, skips straight to turning the timer
            // back on and restoring the cursor.
            if (result1.ToString() == "OK")
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // A backup is made before the file is touched, because the steps below delete
                    // the existing database and rebuild it.
                    Backup.PrimaryBackup();
                    // Date and time are compared as text. The result is in time order only when
                    // the stored strings sort that way, as year-first dates such as 2024/01/31 do.
                    string str = "select * from tblcontacts order by fldDateStr, fldTimeOnStr";
                    MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, str);
                    // The rebuild goes ahead only if the query returned as many records as the
                    // loaded list holds. On any mismatch the original file is left as it is, and
                    // no message is shown.
                    if (QSOListTemp.QSOlistTemp.Count == QSOList.QSOlist.Count)
                    {
                        // The open connection is closed first so that the file can be recreated.
                        // The database is then a new, empty file, and every record is added again
                        // in sorted order.
                        AccessDatabaseManager.CloseMDBConnection();
                        MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
                        // The maximum is one more than the record count, so the bar never quite
                        // reaches its end during the loop. For example, 250 records give a maximum
                        // of 251 and a final value of 250.
                        progressBar1.Maximum = QSOListTemp.QSOlistTemp.Count + 1;
                        progressBar1.Value = 0;
                        progressBar1.Visible = true;
                        foreach (VariablesQSORecord qso in QSOListTemp.QSOlistTemp)
                        {
                            VariablesQSORecord newQSO = qso;
                            // Each record passes the same final check as an ADIF import before it
                            // is written back with mode argument 1.
                            ADIF.FinalCheckBeforeAdding(ref newQSO);
                            MainWorker.AddRecord(newQSO, 1);
                            progressBar1.Value = progressBar1.Value + 1;
                        }
                        // The connection used for the bulk insert is closed before the file is
                        // opened again as the live log.
                        AccessDatabaseManager.CloseMDBConnection();
                        // The list and the view are emptied so that `OpenLogFile` rebuilds them
                        // from the newly sorted file, rather than adding to the old entries.
                        QSOList.QSOlist.Clear();
                        listView1.Items.Clear();
                        progressBar1.Visible = false;
                        MainWorker.OpenLogFile(MainWorker.userPathFile);
                        UpdateMultiplierListsOnLoad();
                        ColorSectionsWorkedOnLoad();
                        UpdateScoreLabels();
                        MainWorker.ListCallsInMainList(this, listView1, -1);
                        // After the reload, the edit/delete file is written for the log path and
                        // TCP clients are told that the file has changed.
                        MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
                        TellTCPClientsAboutFileChange();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + "\r\n" + "\r\n" + "Error sorting log file.");
                    fileTimer.Enabled = true;
                    progressBar1.Visible = false;
                    this.Cursor = Cursors.Default;
                }
            }
            fileTimer.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        private void tmrTest_Tick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs on the worker thread, so the timer is switched through `SetTimerEnableSafe`.
        /// `accessingDatabase` stays true until the completed handler clears it.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                FormFunctions.SetTimerEnableSafe(this, fileTimer, false);
                accessingDatabase = true;
                // The contact to save comes in as the worker argument. Adding it with mode
                // argument 0 is followed by incrementing both counters.
                VariablesQSORecord qso = e.Argument as VariablesQSORecord;
                MainWorker.AddRecord(qso, 0);
                MainWorker.LastLoadedPrimaryKeyNumberIncrement++;
                MainWorker.CCounter++;
                // The result code tells the completed handler how much to refresh. "None" means
                // the stored key matched the expected one.
                e.Result = "None";
                // The key is looked up by call, date and time. If it is smaller than the record's
                // own key, the result is "Open", a full reload. If it is larger, the result is
                // "Update". For example, an expected key of 120 and a stored key of 121 gives
                // "Update".
                int retrievedPK = MainWorker.DetermineLastIndexNumberEntered(MainWorker.userPathFile, qso.fldCall, qso.fldDateStr, qso.fldTimeOnStr);
                if (retrievedPK != qso.fldPrimaryKey)
                {
                    if (retrievedPK < qso.fldPrimaryKey)
                    {
                        e.Result = "Open";
                    }
                    else
                    {
                        e.Result = "Update";
                    }
                }
                MainWorker.PostEnterProcessing(this, txtEntryCall, txtEntryFrequency);
            }
            catch (Exception ex) { e.Result = ex; }
        }

        /// <summary>
        /// Runs on the UI thread once the worker finishes.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // An exception result is not a string, so `result` is null here. That case takes
                // the `UpdateLogFile` path before the exception is rethrown below.
                string result = e.Result as string;
                // Nothing in the file differs from what the form already shows, so only the timer
                // and the busy flag are reset.
                if (result == "None")
                {
                    FormFunctions.SetTimerEnableSafe(this, fileTimer, true);
                    accessingDatabase = false;
                    return;
                }
                if (result == "Open")
                {
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                }
                else
                {
                    MainWorker.UpdateLogFile(MainWorker.userPathFile);
                }
                // After either a reload or an update, the multiplier list, the worked sections,
                // the score and the contact list are all rebuilt from the reloaded data.
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();
                UpdateScoreLabels();
                MainWorker.ListCallsInMainList(this, listView1, -1);
                FormFunctions.SetTimerEnableSafe(this, fileTimer, true);
                accessingDatabase = false;
                // A failed save is told once the list shows what the file holds.
                if (e.Result is Exception) { throw (Exception)e.Result; }
            }
            catch (Exception ex)
            {
                // Reached both when the reload fails and when the saved exception is rethrown. In
                // both cases the timer and the busy flag are released.
                MessageBox.Show(ex.Message + "\r\n" + "\r\n" + "Error saving or reloading log file.");
                fileTimer.Enabled = true;
                accessingDatabase = false;
            }
        }

        /// <summary>
        /// True from the start of a background save until its completed handler finishes, whether
        /// the save succeeded or failed.
        /// </summary>
        public Boolean accessingDatabase;

        #region listView1 events

        /// <summary>
        /// Set again on every mouse-down in the list. It is true only when the press was the right
        /// button, and false after any other button.
        /// </summary>
        private Boolean Listview1RightClickDetect;

        private void listView1_MouseDown(object sender, MouseEventArgs e)
        {
            Listview1RightClickDetect = false;
            if (e.Button.ToString() == "Right")
            {
                Listview1RightClickDetect = true;
            }
        }
        #endregion

        #region Menu > File Functions

        /// <summary>
        /// Flips the setting and then mirrors the new value in the menu check mark, so the two
        /// always agree.
        /// </summary>
        private void fillFieldsWhenTabbingFromCallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Variables.FillFieldsWhenTabbingFromCall)
            {
                Variables.FillFieldsWhenTabbingFromCall = false;
            }
            else
            {
                Variables.FillFieldsWhenTabbingFromCall = true;
            }
            fillFieldsWhenTabbingFromCallToolStripMenuItem.Checked = Variables.FillFieldsWhenTabbingFromCall;
        }

        /// <summary>
        /// Band and mode are copied from the current values only when the rig is not being polled.
        /// </summary>
        private void FillFieldsWhenTabbingFromCallField()
        {
            if (!RigInterface.PollingRig)
            {
                txtEntryBand.Text = Variables.currentBand;
                txtEntryMode.Text = Variables.currentMode;
            }
            // Reports are the RST defaults (Settings > RST Defaults) of the current mode's group.
            string group = Radio.PH_CWorDig(Variables.currentMode);
            // For example, a mode whose group is "CW" uses `RSTDefaultCW` and "PH" uses
            // `RSTDefaultPH`. Any other group falls back to `RSTDefaultDIG`.
            string rst = group == "CW" ? Variables.RSTDefaultCW : group == "PH" ? Variables.RSTDefaultPH : Variables.RSTDefaultDIG;
            // The same default fills both the received and the sent report.
            txtEntryRSTR.Text = rst;
            txtEntryRSTS.Text = rst;
            DateTime thisDateTime = System.DateTime.UtcNow;
            // The date uses the current UTC date in year/month/day form. The time is copied from
            // the UTC clock label as it is shown.
            txtEntryDate.Text = thisDateTime.ToString("yyyy/MM/dd");
            txtEntryTimeOn.Text = lblTimeUTC.Text;
        }

        #endregion // Menu > File Functions

        #region Save and Load Column Order

        /// <summary>
        /// Records that the user has moved a column, so that the order is due to be saved.
        /// </summary>
        private Boolean NeedToSaveColumnOrder;

        private void listView1_ColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            // Columns moved while the form is still loading, such as by `LoadColumnOrder` applying
            // a saved order, do not mark the order for saving.
            if (LoadingForm1) { return; }
            NeedToSaveColumnOrder = true;
        }

        /// <summary>
        /// Each column is stored under its header text with its display position as the value.
        /// </summary>
        private void SaveColumnOrder()
        {
            UserPreferencesGeneric upGeneric = new UserPreferencesGeneric();
            for (int i = 0; i < listView1.Columns.Count; i++)
            {
                upGeneric.UpdateUserPreferences(listView1.Columns[i].Text, listView1.Columns[i].DisplayIndex.ToString());
            }
            upGeneric.SaveSettingsFile(MainWorker.userPathSettings + "\\MainListColumnOrder.xml");
        }

        /// <summary>
        /// Does nothing if no saved order file exists. A column with no stored value, or a value
        /// that does not parse as a whole number, keeps its current position.
        /// </summary>
        private void LoadColumnOrder()
        {
            if (ApplicationPath.FileExists(MainWorker.userPathSettings + "\\MainListColumnOrder.xml"))
            {
                UserPreferencesGeneric upGeneric = new UserPreferencesGeneric();
                upGeneric.LoadSettingsFile(MainWorker.userPathSettings + "\\MainListColumnOrder.xml");
                for (int i = 0; i < listView1.Columns.Count; i++)
                {
                    string temp = upGeneric.GetUserPerferences(listView1.Columns[i].Text, "");
                    if (temp.Length > 0)
                    {
                        int tempInt = 0;
                        if (int.TryParse(temp, out tempInt))
                        {
                            listView1.Columns[i].DisplayIndex = tempInt;
                        }
                    }
                }
            }
        }

        #endregion // Save and Load Column Order

        #region Save and Load Column Widths

        /// <summary>
        /// Records that a column was resized by the user, so that the widths are due to be saved.
        /// </summary>
        private Boolean NeedToSaveColumnWidth;

        private void listView1_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (LoadingForm1) { return; }
            NeedToSaveColumnWidth = true;
        }

        private void SaveColumnWidth()
        {
            // A minimized form does not report its normal width, which would skew the scale below,
            // so nothing is saved.
            if (this.WindowState == FormWindowState.Minimized) { return; }
            UserPreferencesGeneric upGeneric = new UserPreferencesGeneric();
            // `baseWidth` relates a 1920-pixel screen to the working area, and `baseHeight`
            // relates the form width to the working area.
            double baseWidth = 1920f / Screen.PrimaryScreen.WorkingArea.Width;
            double baseHeight = (float)this.Width / Screen.PrimaryScreen.WorkingArea.Width;
            for (int i = 0; i < listView1.Columns.Count; i++)
            {
                // Each width is divided by `baseHeight`, multiplied by `baseWidth` and rounded.
                // For example, with a 1600-pixel working area and a 1200-pixel form, a 150-pixel
                // column is saved as 150 / 0.75 × 1.2 = 240.
                upGeneric.UpdateUserPreferences(listView1.Columns[i].Text, Math.Round((listView1.Columns[i].Width / baseHeight) * baseWidth, 0).ToString());
            }
            upGeneric.SaveSettingsFile(MainWorker.userPathSettings + "\\MainListColumnWidth.xml");
        }

        /// <summary>
        /// Reads the width file in the same way as the order file. A stored whole number is set as
        /// the column width directly, and missing or unparsable entries leave the width unchanged.
        /// </summary>
        private void LoadColumnWidth()
        {
            if (ApplicationPath.FileExists(MainWorker.userPathSettings + "\\MainListColumnWidth.xml"))
            {
                UserPreferencesGeneric upGeneric = new UserPreferencesGeneric();
                upGeneric.LoadSettingsFile(MainWorker.userPathSettings + "\\MainListColumnWidth.xml");
                for (int i = 0; i < listView1.Columns.Count; i++)
                {
                    string temp = upGeneric.GetUserPerferences(listView1.Columns[i].Text, "");
                    if (temp.Length > 0)
                    {
                        int tempInt = 0;
                        if (int.TryParse(temp, out tempInt))
                        {
                            listView1.Columns[i].Width = tempInt;
                        }
                    }
                }
            }
        }

        #endregion // Save and Load Column Widths

        #region Misc functions

        /// <summary>
        /// Shared enter handler for the entry boxes. It colours the focused box and may play a
        /// navigation sound.
        /// </summary>
        private void TextEntryGenericEnterEvent(object sender, EventArgs e)
        {
            TextBox temp = (TextBox)sender;
            if (temp.BackColor != Variables.ActiveTextBoxBackColor)
            {
                temp.BackColor = Variables.ActiveTextBoxBackColor;
            }

            // With level 1, only the call field speaks, using Call.wav. With level 2, each field
            // plays a file named after itself. A missing file is silently skipped.
            if (Variables.VoiceNavigationEnabled > 0)
            {
                System.Media.SoundPlayer player = new System.Media.SoundPlayer();
                if ((Variables.VoiceNavigationEnabled == 1) && (temp.Name == "txtEntryCall"))
                {
                    if (ApplicationPath.FileExists(MainWorker.userPathShared + "\\Call.wav"))
                    {
                        player.SoundLocation = MainWorker.userPathShared + "\\Call.wav";
                        player.Play();
                    }
                }
                // Drops the first eight characters, the "txtEntry" prefix, so "txtEntryCall"
                // becomes "Call" and Call.wav is looked for.
                string tempName = temp.Name.Substring(8);
                if (Variables.VoiceNavigationEnabled == 2)
                {
                    if (ApplicationPath.FileExists(MainWorker.userPathShared + "\\" + tempName + ".wav"))
                    {
                        player.SoundLocation = MainWorker.userPathShared + "\\" + tempName + ".wav";
                        player.Play();
                    }
                }
            }
        }

        private void TextEntryGenericLeaveEvent(object sender, EventArgs e)
        {
            TextBox temp = (TextBox)sender;
            if (temp.BackColor != Variables.TextBoxBackColor) { temp.BackColor = Variables.TextBoxBackColor; }
        }

        /// <summary>
        /// The key-press handlers below all pass to the shared handler. Some fields add their own
        /// capitalisation or lookup.
        /// </summary>
        private void txtEntryAge_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryARCI_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryBand_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryCheck_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryComments_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryContinent_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryCountyR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryCQZone_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryFists_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryFrequency_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryGrid_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryIARUzone_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryIOTA_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryITUz_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryLightHouse_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryMode_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryNameR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            // Only the first character of the name is forced to upper case.
            if ((sender as TextBox).SelectionStart == 0 )
            {
                StringFunctions.CapitalForce(e);
            }            
        }

        private void txtEntryOther1_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryOther2_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryOther3_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryOther4_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryOther5_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryOther6_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryOther7_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryOther8_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryPoints_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryPower_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryPrecedence_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryPrefix_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryPropMode_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryQSLConfByR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryQSLConfByS_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryQSLR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryQSLS_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryQTHGroup_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryRSTR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryRSTS_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }        

        private void txtEntrySatName_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntrySerialNoR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntrySPC_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntrySpcNum_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The shared handler is skipped for a space once the text has four or more characters.
            // It is also skipped for any key while the text is exactly "US", "EL" or "ST.", so a
            // space can stay inside a multi-word name.
            if ((e.KeyChar != (char) 32 || txtEntrySpcNum.Text.Length < 4) &&
                (txtEntrySpcNum.Text.ToUpper() != "US" && txtEntrySpcNum.Text.ToUpper() != "EL" && txtEntrySpcNum.Text.ToUpper() != "ST."))
            {
                ThisFormTxtEntryKeypressGeneric(sender, e);
            }
            // A second space in a row (the text already ends in a space) trims the entry and moves
            // to the next field.
            if (e.KeyChar == (char)32 && txtEntrySpcNum.TextLength > 0 &&
                txtEntrySpcNum.Text.Substring(txtEntrySpcNum.TextLength - 1, 1) == " ")
            {
                txtEntrySpcNum.Text = txtEntrySpcNum.Text.Trim();
                FormFunctions.TabToNextField(sender, e);
            }
            // The first three positions are forced to capitals. After that, the typed text is
            // completed against the unique country name list.
            if ((sender as TextBox).SelectionStart < 3)
            {
                StringFunctions.CapitalForce(e);
            }
            else
            {
                StringFunctions.InStringKeyPressLookup(e, txtEntrySpcNum, CountryList.countryNameUnique, CountryList.countryCounterUnique);
            }
            // The shared handler runs again only when the lookup reports that a tab is needed.
            if (StringFunctions.SeeIfTabRequiredForInStringKeypressLookup(e, txtEntrySpcNum))
            {
                ThisFormTxtEntryKeypressGeneric(sender, e);
            }
        }

        private void txtEntry1010_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtEntry1010_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryState_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtEntryState_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }        

        private void txtEntryTimeOff_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryCategory_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        #endregion // Misc functions

        #region Menu > Data

        /// <summary>
        /// The file timer is paused for as long as this modal dialog is open. The same applies to
        /// the statistics dialog below.
        /// </summary>
        private void voiceNavigationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            frmVoiceNavigation frmVN = new frmVoiceNavigation();
            frmVN.ShowDialog();
            fileTimer.Enabled = true;
        }

        private void statisticsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            frmStatistics frmS = new frmStatistics();
            frmS.ShowDialog();
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// This window is modeless, so the timer keeps running while it is open, as it does for the
        /// other windows opened with `Show`.
        /// </summary>
        private void frequencyPrivilegesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmFrequencyPrivileges frmF = new frmFrequencyPrivileges();
            frmF.Show();
        }

        #endregion // Menu > Data

        #region Menu > View Functions

        /// <summary>
        /// Any country other than USA, Canada, Alaska or Hawaii is copied into the section/country
        /// field.
        /// </summary>
        private void txtEntryCountryWorked_TextChanged(object sender, EventArgs e)
        {
            if (txtEntryCountryWorked.Text.ToUpper() != "USA" && txtEntryCountryWorked.Text.ToUpper() != "CANADA" && txtEntryCountryWorked.Text.ToUpper() != "ALASKA" && txtEntryCountryWorked.Text.ToUpper() != "HAWAII")
            {
                txtEntrySpcNum.Text = txtEntryCountryWorked.Text;
            }
            // When the country becomes USA, a territory name copied into the field earlier is
            // cleared. For example, "PUERTO RICO" left there would otherwise stay as the section.
            if (txtEntryCountryWorked.Text.ToUpper() == "USA")
            {
                if (txtEntrySpcNum.Text.ToUpper() == "PUERTO RICO" || txtEntrySpcNum.Text.ToUpper() == "GUANTANAMO BAY" || txtEntrySpcNum.Text.ToUpper() == "US VIRGIN IS." || txtEntrySpcNum.Text.ToUpper() == "NAVASSA I." || txtEntrySpcNum.Text.ToUpper() == "DESECHEO I.")
                {
                    txtEntrySpcNum.Text = "";
                }
            }
        }

        private void countryListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmCountryList frmC = new frmCountryList();
            frmC.Show();
        }

        private void graphToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            frmGraph frmG = new frmGraph();
            frmG.Show();
        }

        private void mapToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            frmStateProvMap frmM = new frmStateProvMap();
            frmM.Show();
        }        

        #endregion // Menu > View Functions

        #region Menu > Help Functions

        /// <summary>
        /// Counts how many times the registration dialog has been opened. It is reset once the
        /// status becomes "3.6".
        /// </summary>
        private byte SoftwareRegisterIterationCounter;

        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            SoftwareRegisterIterationCounter++;
            // Any status other than "3.6" opens the splash dialog directly. With "3.6", the user
            // must first confirm with Yes, and No is the default button.
            if (Variables.userPasswordStatus != "3.6")
            {
                frmSplash frmS = new frmSplash();
                frmS.ShowDialog();
                UpdateTitleBar();
            }
            else
            {
                if (MessageBox.Show("This software is already registered.  If you would like to update the software for a new callsign, please click Yes.  Otherwise, click No." + "\r\n" + "\r\n"
                    + "Proceeding will temporarily place this program in an unregistered status until you enter your new callsign and a new, valid password for the callsign you wish to register!" + "\r\n" + "\r\n"
                    + "Please be sure you have already received a NEW password for the callsign you wish to register from us before continuing.  Otherwise, you will revert to the 30 contact limit." + "\r\n" + "\r\n"
                    + "Only click Yes if you are sure you wish to proceed!", "Software Already Registered!",
                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    frmSplash frmS = new frmSplash();
                    frmS.ShowDialog();
                    UpdateTitleBar();
                }
            }
            // On the third opening without reaching "3.6", the form's close routine runs and the
            // application exits.
            if (SoftwareRegisterIterationCounter > 2)
            {
                if (Variables.userPasswordStatus != "3.6") 
                {
                    MessageBox.Show("There were too many invalid attempts.  Please restart this program to try again.", "Please Resart to Try Again", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    CloseForm1Routine();
                    Dispose();
                    System.Windows.Forms.Application.Exit();

                }
            }
            if (Variables.userPasswordStatus == "3.6")
            {
                SoftwareRegisterIterationCounter = 0;
            }
            fileTimer.Enabled = true;
        }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        #endregion Menu > Help Functions

        #region Class

        /// <summary>
        /// An empty class field is not checked when focus leaves it.
        /// </summary>
        private void txtEntryClass_Leave(object sender, EventArgs e)
        {
            if (txtEntryClass.TextLength > 0)
            {
                CheckClass();
            }
        }

        # endregion Class
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Toggled by the op-time button. While it is true the button offers to stop, and the
        /// dialogue label starts empty.
        /// </summary>
        private Boolean
            TrackOperatingTime;

        private void btnOpTime_Click(object sender, EventArgs e)
        {
            if (TrackOperatingTime)
            {
                TrackOperatingTime = false;
                btnOpTime.Text = "Start tracking op time";
                // On stopping, the date and time of the last entry in the contact list are
                // appended to the dialogue label, provided the list is not empty.
                if (QSOList.QSOlist.Count > 0)
                {
                    lblDialogue.Text = lblDialogue.Text + "Last QSO Logged:" + "\r\n" + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldDateStr
                        + "\r\n" + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldTimeOnStr;
                }
            }
            else
            {
                TrackOperatingTime = true;
                btnOpTime.Text = "Stop tracking op time";
                lblDialogue.Text = "";
            }
            // Focus goes back to the call field so that logging can continue from the keyboard.
            txtEntryCall.Focus();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MiscellaneousFunctions.DisplayHelpAbout();
        }
        private void veiwOnlineHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("If you are just getting started with FENVIDEX's NAQP Contest Log and you need additional help, you'll find the online help resources useful, but please don’t begin there!" + "\r\n" + "\r\n" +
                "First, please enter some test contacts, try some of the settings and see what happens." + "\r\n" + "\r\n" +
                "After using FENVIDEX's NAQP Contest Log for just a few minutes, I hope that you will find the basic features very easy and intuitive." + "\r\n" + "\r\n" +
                "The best way to learn is by experience.  Once you get the feel of the software, you'll likely find that you won't need any additional help at all!" + "\r\n" + "\r\n" +
                "To enter a contact, just type the data in the appropriate fields and press enter." + "\r\n" + "\r\n" +
                "You can move from one field to the next by pressing space bar or tab." + "\r\n" + "\r\n" +
                "To edit or delete a contact, just click on it and then click the appropriate command button that appears." + "\r\n" + "\r\n" +
                "To clear all the fields at once, press Esc." + "\r\n" + "\r\n" +
                "After the contest, to submit your entry, just click File > Write Cabrillo (Contest Submittal) from the menu options, complete the form that appears and e-mail the file that is created." + "\r\n" + "\r\n" +
                "After experimenting, to clear your test data and start a new contest, click File > New." + "\r\n" + "\r\n" +
                "If you would like to proceed to the online help page now for lots more details, please click Yes."
                , "Proceed To Online Help?  Much of what you need to know is right here!", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // Only Yes opens the online help page, with the default handler for the link. No just
            // closes the message.
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                System.Diagnostics.Process.Start("http://www.contestlog.example/help");
            }
        }






        /// <summary>
        /// Rebuilds the multiplier lists from scratch over every loaded contact, using each
        /// contact's own band.
        /// </summary>
        private void UpdateMultiplierListsOnLoad()
        {
            OtherMultiplierLists.ClearMultiplierLists();
            for (int i = 0; i < QSOList.QSOlist.Count; i++)
            {
                if (QSOList.QSOlist[i].fldSPCNum != null && QSOList.QSOlist[i].fldSPCNum.Length > 0)
                {
                    // A record counts when its continent is NA, when its section is "HI", or when
                    // the special contest name is set in `userOther1`. In that last case, a
                    // station on any continent qualifies.
                    if (QSOList.QSOlist[i].fldContinent == "NA" || QSOList.QSOlist[i].fldSPCNum == "HI" || Variables.userOther1 == "K1USN SST")
                    {
                        // Country-level entries (USA, Canada, Alaska, Hawaii) and "CWA" are never
                        // added as multipliers.
                        if (QSOList.QSOlist[i].fldSPCNum.ToUpper() != "USA" && QSOList.QSOlist[i].fldSPCNum.ToUpper() != "CANADA" && QSOList.QSOlist[i].fldSPCNum.ToUpper() != "ALASKA" && QSOList.QSOlist[i].fldSPCNum.ToUpper() != "HAWAII" && QSOList.QSOlist[i].fldSPCNum != "CWA")
                        {
                            OtherMultiplierLists.AddToList(QSOList.QSOlist[i].fldBand, QSOList.QSOlist[i].fldSPCNum);
                        }
                    }
                }
            }
            // The list box shows only the current band's entries, and the label shows the count.
            // For example, "NA DX 20M - 5" means five entries on 20M, and the special contest
            // drops the "NA ".
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstCountryWorked, Variables.currentBand);
            string naDXstr = "NA DX ";
            if (Variables.userOther1 == "K1USN SST")
            {
                naDXstr = "DX ";
            }
            FormFunctions.SetTextToControl(this, lblDXList, naDXstr + Variables.currentBand + " - " + lstCountryWorked.Items.Count.ToString(), 0, true);
        }

        /// <summary>
        /// Adds one new contact to the multiplier list under the current band, rather than the
        /// record's own band.
        /// </summary>
        private void UpdateMultiplierListsSingle(VariablesQSORecord qso)
        {
            if (qso.fldSPCNum != null && qso.fldSPCNum.Length > 0)
            {
                // As when loading: with "K1USN SST", stations on every continent count.
                if (qso.fldContinent == "NA" || qso.fldSPCNum == "HI" || Variables.userOther1 == "K1USN SST")
                {
                    // Unlike the full rebuild, a "CWA" contact is not added but still refreshes
                    // the count label below.
                    if (qso.fldSPCNum.ToUpper() != "USA" && qso.fldSPCNum.ToUpper() != "CANADA" && qso.fldSPCNum.ToUpper() != "ALASKA" && qso.fldSPCNum.ToUpper() != "HAWAII")
                    {
                        if (qso.fldSPCNum != "CWA")
                        {
                            OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldSPCNum, this, lstCountryWorked);
                        }
                        string naDXstr = "NA DX ";
                        if (Variables.userOther1 == "K1USN SST")
                        {
                            naDXstr = "DX ";
                        }
                        FormFunctions.SetTextToControl(this, lblDXList, naDXstr + Variables.currentBand + " - " + lstCountryWorked.Items.Count.ToString(), 0, true);
                    }
                }
            }
        }

        /// <summary>
        /// The input box opens with the current CW default. An empty answer keeps the old value.
        /// The phone and digital handlers below work the same way on their own defaults.
        /// </summary>
        private void cWToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string inputStr = Variables.RSTDefaultCW;
            System.Media.SystemSounds.Beep.Play();
            InputBox.Display("CW RST Default?", "Please enter the RST default you would like to use for CW."
                , ref inputStr);
            if (inputStr.Length > 0)
            {
                Variables.RSTDefaultCW = inputStr;
            }
            fileTimer.Enabled = true;
        }

        private void phoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string inputStr = Variables.RSTDefaultPH;
            System.Media.SystemSounds.Beep.Play();
            InputBox.Display("Phone RS Default?", "Please enter the RS default you would like to use for Phone."
                , ref inputStr);
            if (inputStr.Length > 0)
            {
                Variables.RSTDefaultPH = inputStr;
            }
            fileTimer.Enabled = true;
        }

        private void digitalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The file timer is off while the input box is open and is turned back on whatever the
            // answer.
            fileTimer.Enabled = false;
            string inputStr = Variables.RSTDefaultDIG;
            System.Media.SystemSounds.Beep.Play();
            InputBox.Display("Digital RST Default?", "Please enter the RST default you would like to use for Digital."
                , ref inputStr);
            if (inputStr.Length > 0)
            {
                Variables.RSTDefaultDIG = inputStr;
            }
            fileTimer.Enabled = true;
        }
    }
}
