/*
 * Holds the program-wide settings, the contact record and the shared contact lists as static
 * state. Public static fields marked with SavedAttribute in any type of the assembly are found by
 * reflection and read from or written to Settings.xml in the settings folder, each as a text value
 * keyed by type and field name, so LoadSettings must run after MainWorker.userPathSettings is set.
 * MainWorker derives its table columns and list rows from VariablesQSORecord's field order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using FENVIDEXLibrary;

namespace ZalleDor
{
    public static class Constants
    {
        public const string ProgramVersion = "1.0";
        /// <summary>
        /// Built at compile time from the version constant, so the title and version always agree.
        /// </summary>
        public const string FullTitle = "FENVIDEX's NAQP Contest Log " + ProgramVersion;
    }

    // Marks a static field that LoadSettings and SaveSettings keep in Settings.xml.
    [AttributeUsage(AttributeTargets.Field)]
    public class SavedAttribute : Attribute
    {
    }

    public static class Variables
    {
        // Registration: never read from a file and never set here.
        public static string userPasswordStatus = "";
        public static string RegistrationCall = "";

        [Saved] public static string currentBand = "20";
        [Saved] public static string currentMode = "CW";
        [Saved] public static string ModeForThisContest = "CW";
        [Saved] public static bool PostContestMode;
        [Saved] public static int RefreshRate = 1000;
        [Saved] public static string RigName = "None";
        [Saved] public static string RSTDefaultCW = "599";
        [Saved] public static string RSTDefaultPH = "59";
        [Saved] public static string RSTDefaultDIG = "599";
        [Saved] public static bool AllowDuplicates;
        [Saved] public static bool FillFieldsWhenTabbingFromCall;
        [Saved] public static bool ListPreviousMatchesOnCallTab;
        [Saved] public static bool RecordRST;
        [Saved] public static bool LeapOverRSTFields;
        [Saved] public static bool SpotStationsOnEntry;
        [Saved] public static bool N3FJPTCPEnabled;
        [Saved] public static int VoiceNavigationEnabled;
        [Saved] public static string userName = "";
        [Saved] public static string userOperator = "";
        [Saved] public static string userInitials = "";
        [Saved] public static string userTransmitterID = "";
        [Saved] public static string userOther1 = "";

        [Saved] public static double userFormSize = 1;
        [Saved] public static int FormLocationX;
        [Saved] public static int FormLocationY;
        [Saved] public static int FormWidth;
        [Saved] public static int FormHeight;
        [Saved] public static bool ResetFormWidthandHeight;

        // Customized colors and fonts; null fonts mean none were saved yet.
        [Saved] public static Color FormColor;
        [Saved] public static Color FormForeColor;
        [Saved] public static Color LabelBackColor;
        [Saved] public static Color LabelForeColor;
        [Saved] public static Color ActiveTextBoxBackColor;
        [Saved] public static Color TextBoxBackColor;
        [Saved] public static Color TextBoxForeColor;
        [Saved] public static Font MainListFont;
        [Saved] public static Font DXListFont;
        [Saved] public static Font FormFont;
        [Saved] public static Font LabelFont;
        [Saved] public static Font TextBoxFont;
        /// <summary>
        /// The Restore fonts carry no SavedAttribute, so they start null on every run and
        /// SaveSettings never writes them.
        /// </summary>
        public static Font RestoreTextBoxFont;
        public static Font RestoreFormFont;
        public static Font RestoreMainListFont;
        public static Font RestoreDXListFont;
        public static Font RestoreLabelFont;

        public static bool LoadingForm1 = true;
        public static string LastEnteredCall = "";

        /// <summary>
        /// Scans every type in the assembly, not only Variables, so a marked public static field
        /// anywhere, such as MainWorker.userPathFile, is kept too; non-public fields are skipped
        /// even when marked.
        /// </summary>
        private static IEnumerable<FieldInfo> SavedFields()
        {
            foreach (Type t in typeof(Variables).Assembly.GetTypes())
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (f.IsDefined(typeof(SavedAttribute), false)) { yield return f; }
                }
            }
        }

        public static void LoadSettings()
        {
            string path = MainWorker.userPathSettings + "\\Settings.xml";
            // Without a settings file, every field keeps its initializer.
            if (!ApplicationPath.FileExists(path)) { return; }
            UserPreferencesGeneric up = new UserPreferencesGeneric();
            up.LoadSettingsFile(path);
            foreach (FieldInfo f in SavedFields())
            {
                // The key is type name, a dot and field name, for example Variables.currentBand,
                // so renaming a field or its class loses its stored value; an empty or absent
                // value leaves the field's default.
                string value = up.GetUserPerferences(f.DeclaringType.Name + "." + f.Name, "");
                if (value.Length == 0) { continue; }
                try
                {
                    // Parsing with the invariant culture matches how SaveSettings wrote the value,
                    // so numbers and colors read back the same whatever the machine's regional
                    // settings.
                    f.SetValue(null, TypeDescriptor.GetConverter(f.FieldType).ConvertFromInvariantString(value));
                }
                catch (Exception)
                {
                    // A value that no longer parses keeps the default.
                }
            }
        }

        public static void SaveSettings()
        {
            // Starts from a new, empty preferences object and fills it from the current field
            // values only.
            UserPreferencesGeneric up = new UserPreferencesGeneric();
            foreach (FieldInfo f in SavedFields())
            {
                object value = f.GetValue(null);
                // Null values, such as fonts not yet chosen, are skipped rather than written as
                // empty text.
                if (value == null) { continue; }
                up.UpdateUserPreferences(f.DeclaringType.Name + "." + f.Name, TypeDescriptor.GetConverter(f.FieldType).ConvertToInvariantString(value));
            }
            up.SaveSettingsFile(MainWorker.userPathSettings + "\\Settings.xml");
        }
    }

    // One contact. The fields stand in the order of the main list's columns, which the row
    // builder and the database table follow; date and time share one column.
    public class VariablesQSORecord
    {
        /// <summary>
        /// Assigned by the database's COUNTER column; 0 by default.
        /// </summary>
        public int fldPrimaryKey;
        /// <summary>
        /// String fields start null; FinalCheckBeforeAdding and ReadRecord replace nulls with empty
        /// strings.
        /// </summary>
        public string fldAge, fldARCI, fldBand, fldCall, fldCategory, fldCheck, fldClass, fldComments;
        public string fldComputerName, fldContestID, fldContinent, fldCountryDXCC, fldCountryWorked;
        public string fldCountyR, fldCountyS, fldCQZone, fldDateStr, fldTimeOnStr, fldFists, fldFrequency;
        public string fldFuture1, fldFuture2, fldGridR, fldGridS, fldIARUZone, fldInitials, fldIOTA;
        public string fldITUZone, fldLightHouse, fldMode, fldModeContest, fldNameR, fldNameS, fldOperator;
        public string fldOther1, fldOther2, fldOther3, fldOther4, fldOther5, fldOther6, fldOther7, fldOther8;
        /// <summary>
        /// The only numeric field besides the key; it becomes a DOUBLE column while every other
        /// data field is TEXT(255).
        /// </summary>
        public double fldPoints;
        public string fldPower, fldPrecedence, fldPrefix, fldPropMode, fldQSLConfByR, fldQSLConfByS;
        public string fldQSLR, fldQSLS, fldQTHGroup, fldRstR, fldRstS, fldSatName, fldSection;
        public string fldSerialNoR, fldSerialNoS, fldSPC, fldSPCNum, fldState, fldStation, fldTenTen;
        public string fldTimeOffStr, fldTransmitterID;
    }

    public static class QSOList
    {
        /// <summary>
        /// Shared by the loader, the list views and the charts; MainWorker and frmStateProvMap lock
        /// on this list object itself.
        /// </summary>
        public static List<VariablesQSORecord> QSOlist = new List<VariablesQSORecord>();
    }

    public static class QSOListTemp
    {
        /// <summary>
        /// Rebuilt wholesale by RetrieveTempRecordsQuery from a caller-supplied query, separate
        /// from the main log.
        /// </summary>
        public static List<VariablesQSORecord> QSOlistTemp = new List<VariablesQSORecord>();
    }
}
