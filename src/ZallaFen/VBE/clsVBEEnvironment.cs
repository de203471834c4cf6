/*
 * Models the procedures of Word VBA modules and loads a whole project's modules in the background.
 * VBECodeProcedure takes a procedure's name, its module text and usually its start line, and
 * checks that start line against the module. It asks the VBIDE code module for the procedure's
 * line count and cuts the procedure's source out of the split module lines. The signature, local
 * variables and called functions are then parsed from that source and cached. VBEEnvironment reads
 * the active Word document's VBA components on a worker thread into a name-keyed dictionary of
 * VBECodeModule objects, flattens their procedures into a DataTable of module, procedure and
 * public flag, and raises an event when done; a single module can be reloaded the same way,
 * replacing only its dictionary entry and table rows.
 */
using System;
using System.Collections.Generic;
using NetOffice.VBIDEApi;
using NetOffice.WordApi;
using System.Data;
using NetOffice.VBIDEApi.Enums;
using System.IO;
using System.Xml.XPath;
using System.Threading;
using System.ComponentModel;
using ZallaFen;
using Application = NetOffice.WordApi.Application;

namespace ZallaFen.VBE
{
    /// <summary>
    /// Describes one procedure of a code module. The VBIDE line queries all happen in the
    /// constructor; afterwards the properties read cached fields, and the parsed pieces are rebuilt
    /// from ProcCode only while they are still null. The ExpandableObjectConverter lets a property
    /// grid unfold its members.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VBECodeProcedure
    {
        private string _ProcName;

        private CodeModule _CodeModule;

        /// <summary>
        /// Set only by ProcExists when a start line of 0 or more is known, and cleared again if a
        /// later VBIDE query throws; GetProcCode, GetCodePosition and GetCodeSelection give empty
        /// or null results while it is false.
        /// </summary>
        private bool _exists;

        /// <summary>
        /// Used as a 0-based index into _moduleCodeLines; -1 marks a name that ProcExists could not
        /// find.
        /// </summary>
        private int _StartLine;

        /// <summary>
        /// Taken from get_ProcBodyLine as VBIDE returns it, without the 1-based to 0-based shift
        /// that the start line gets.
        /// </summary>
        private int _ProcBodyStartLine;

        /// <summary>
        /// Line count from get_ProcCountLines; GetProcCode derives the highest line index it reads
        /// from it.
        /// </summary>
        private int _ProcNoOfLines;

        /// <summary>
        /// Set as a side effect of GetProcCode to the index of the last line it read.
        /// </summary>
        private int _EndLine;

        private MemberAccessibility _accessibility = MemberAccessibility.ma_Unknown;

        private MemberType _memberType = MemberType.mt_Unknown;

        /// <summary>
        /// Chosen by SetProcKind from the member type and passed to each VBIDE line query, which
        /// uses it to tell a property's Get, Let and Set with the same name apart.
        /// </summary>
        private vbext_ProcKind _ProcKind;

        /// <summary>
        /// Whole module text; when the caller passes it empty, ProcExists reads it from the code
        /// module.
        /// </summary>
        private string _moduleCode = "";

        /// <summary>
        /// Built in the constructor from the caller's signature line, so InitSignatur parses
        /// ProcCode only when that result is null.
        /// </summary>
        private VBECodeProcedureSignature _signature;

        private List<VBEParameter> _localVariables;

        private List<VBECallFunction> _callFunctions;

        private string _ProcCode;

        /// <summary>
        /// _moduleCode split into lines by ProcExists; GetProcCode and GetCodeSelection index it
        /// with StartLine and EndLine.
        /// </summary>
        private string[] _moduleCodeLines;


        /// <summary>
        /// With selecting startLine from codeModule (should be faster)
        /// </summary>
        /// <param name="ProcName"></param>
        /// <param name="codeModule"></param>
        public VBECodeProcedure(string ProcName, CodeModule codeModule, string ModuleCode, MemberAccessibility memberAccessibility, MemberType memberType, string signatureLine, int startLine)
        {
            // The fields are set before InitFromNonDefault runs because it reads the module text,
            // the member type and the start line from them.
            _ProcName = ProcName;
            _CodeModule = codeModule;
            _accessibility = memberAccessibility;
            _memberType = memberType;
            _moduleCode = ModuleCode;
            _StartLine = startLine;
            _signature = VBECodeAnalyzer.ExtractFunctionSignature(signatureLine);

            InitFromNonDefault();
        }

        public string ProcName
        {
            get
            {
                return _ProcName;
            }
        }

        public CodeModule CodeModule
        {
            get
            {
                return _CodeModule;
            }
        }

        public bool Exists
        {
            get
            {
                return _exists;
            }
        }

        public MemberAccessibility Accessibility
        {
            get
            {
                return _accessibility;
            }
        }

        public MemberType MemberType
        {
            get
            {
                return _memberType;
            }
        }

        /// <summary>
        /// Procedure as a string (from module)
        /// </summary>
        /// <returns></returns>
        public string ProcCode
        {
            get
            {
                // GetProcCode returns an empty string for a procedure that does not exist, so for
                // such a procedure every read repeats the call.
                if (string.IsNullOrEmpty(_ProcCode))
                {
                    _ProcCode = GetProcCode();
                }

                return _ProcCode;
            }
        }

        public int StartLine
        {
            get
            {
                return _StartLine;
            }
            internal set
            {
                _StartLine = value;
            }
        }

        public int EndLine
        {
            get
            {
                return _EndLine;
            }
            internal set
            {
                _EndLine = value;
            }
        }

        public int ProcBodyStartLine
        {
            get
            {
                return _ProcBodyStartLine;
            }
            internal set
            {
                _ProcBodyStartLine = value;
            }
        }

        public VBECodeProcedureSignature Signature
        {
            get
            {
                // Normally already filled from the signature line in the constructor.
                if (_signature == null)
                    InitSignatur();
                return _signature;
            }
        }

        [TypeConverter(typeof(ListConverter))]
        public List<VBEParameter> LocalVariables
        {
            get
            {
                if (_localVariables == null)
                    InitLocalVariables();
                return _localVariables;
            }
        }

        [TypeConverter(typeof(ListConverter))]
        public List<VBECallFunction> CallFunctions
        {
            get
            {
                // InitCallFunctions reads Signature and LocalVariables, so reading this property
                // first also fills those two.
                if (_callFunctions == null)
                    InitCallFunctions();
                return _callFunctions;
            }
        }


        private void Init()
        {
            try
            {
                ProcExists();

                if (_exists)
                {
                    string procLine = _moduleCodeLines[StartLine + 1];

                    _accessibility = NetOfficeHelpers.GetCode_Accessibility(procLine);
                    _memberType = NetOfficeHelpers.GetCode_MemberType(procLine);

                    SetProcKind();




                    if (StartLine == 0)
                    {
                        StartLine = _CodeModule.get_ProcStartLine(_ProcName, _ProcKind);
                    }
                    ProcBodyStartLine = _CodeModule.get_ProcBodyLine(_ProcName, _ProcKind);
                    _ProcNoOfLines = _CodeModule.get_ProcCountLines(_ProcName, _ProcKind);


                    _ProcCode = GetProcCode();

                    InitSignatur();
                    InitLocalVariables();
                    InitCallFunctions();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Maps the member type to the VBIDE procedure kind. Any other member type, such as
        /// mt_Unknown, leaves _ProcKind unchanged, at the enum's default value unless it was set
        /// before.
        /// </summary>
        private void SetProcKind()
        {
            if (_memberType == MemberType.mt_Function || _memberType == MemberType.mt_Sub)
            {
                _ProcKind = vbext_ProcKind.vbext_pk_Proc;
            }
            else if (_memberType == MemberType.mt_PropertyGetter)
            {
                _ProcKind = vbext_ProcKind.vbext_pk_Get;
            }
            else if (_memberType == MemberType.mt_PropertyLetter)
            {
                _ProcKind = vbext_ProcKind.vbext_pk_Let;
            }
            else if (_memberType == MemberType.mt_PropertySetter)
            {
                _ProcKind = vbext_ProcKind.vbext_pk_Set;
            }
        }

        /// <summary>
        /// Used by the constructor, where accessibility, member type and usually the start line
        /// come from the caller; _ProcKind follows the caller's member type.
        /// </summary>
        private void InitFromNonDefault()
        {
            try
            {
                // Finds or confirms the start line and sets _exists; every step below depends on
                // it.
                ProcExists();

                if (_exists)
                {
                    SetProcKind();

                    // A caller-supplied start line is kept. A VBIDE lookup only happens when it is
                    // still 0 after ProcExists; its 1-based line becomes the 0-based index.
                    if (StartLine == 0)
                    {
                        StartLine = _CodeModule.get_ProcStartLine(_ProcName, _ProcKind) - 1;
                    }
                    ProcBodyStartLine = _CodeModule.get_ProcBodyLine(_ProcName, _ProcKind);
                    // The line count has to be known before GetProcCode runs, because GetProcCode
                    // sizes its read window with it.
                    _ProcNoOfLines = _CodeModule.get_ProcCountLines(_ProcName, _ProcKind);

                    _ProcCode = GetProcCode();

                    // _ProcCode is set just above, so the parsers below work on this procedure's
                    // text; InitCallFunctions comes last because it uses the signature and the
                    // local variables.
                    InitSignatur();
                    InitLocalVariables();
                    InitCallFunctions();
                }
            }
            catch (Exception ex)
            {
                // A failed query leaves no line data, so the procedure is not reported as existing.
                _exists = false;
            }
        }

        private void InitSignatur()
        {
            if (_signature == null)
            {
                _signature = VBECodeAnalyzer.ExtractFunctionSignature(ProcCode);
            }
        }

        /// <summary>
        /// Parses the declared variables from ProcCode once; later calls keep the first list.
        /// </summary>
        private void InitLocalVariables()
        {
            if (_localVariables == null)
            {
                _localVariables = VBECodeAnalyzer.ExtractVariables(ProcCode);
            }
        }

        private void InitCallFunctions()
        {
            if (_callFunctions == null)
            {
                _callFunctions = VBECodeAnalyzer.ExtractFunctionCalls(ProcCode, Signature, LocalVariables);
            }
        }

        /// <summary>
        /// Sets _exists to true when the procedure is found; it does not reset it to false.
        /// </summary>
        private void ProcExists()
        {
            try
            {
                // An empty module text is fetched from VBIDE, whose line numbers start at 1, hence
                // the range from 1 to CountOfLines.
                if (string.IsNullOrEmpty(_moduleCode))
                {
                    _moduleCode = _CodeModule.get_Lines(1, _CodeModule.CountOfLines);
                }

                _moduleCodeLines = StringUtilities.SplitInLines(_moduleCode);

                // The fallback takes the line index of the name's first occurrence, searching
                // case-insensitively from index 1. Not found gives -1, which leaves _exists false.
                if (StartLine == 0)
                {
                    int offset = _moduleCode.IndexOf(_ProcName, 1, StringComparison.InvariantCultureIgnoreCase);
                    StartLine = offset < 0 ? -1 : StringUtilities.SplitInLines(_moduleCode.Substring(0, offset)).Length - 1;
                }

                // A positive start line passed by the caller counts as found without checking the
                // module text.
                if (StartLine >= 0)
                {
                    _exists = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Rebuilds the procedure's source from the split module lines, adding "\r\n" after each
        /// line, and sets EndLine as it goes. Returns an empty string when the procedure does not
        /// exist, and the lines read so far if anything throws.
        /// </summary>
        public string GetProcCode()
        {

            string ProcCode = "";

            try
            {
                if (_exists)
                {
                    string endline = "";
                    // The closing line depends on the member type; for mt_Unknown none is set, and
                    // the loop then reads the full VBIDE line count.
                    switch (_memberType)
                    {
                        case MemberType.mt_PropertyGetter:
                        case MemberType.mt_PropertyLetter:
                        case MemberType.mt_PropertySetter:
                            endline = "End Property";
                            break;
                        case MemberType.mt_Function:
                            endline = "End Function";
                            break;
                        case MemberType.mt_Sub:
                            endline = "End Sub";
                            break;
                        default:
                            break;
                    }


                    // The VBIDE line count already spans from the procedure's first line (with the
                    // comments above it). For example, StartLine 10 and 20 counted lines give
                    // 10 + 20 - 1 = 29, so indexes 10 through 29 are read at most.
                    EndLine = (StartLine + _ProcNoOfLines) - 1;

                    for (int i = StartLine; i <= EndLine; i++)
                    {

                        // Past the last module line the loop stops, and EndLine is the last line
                        // read.
                        if (i >= _moduleCodeLines.Length)
                        {
                            EndLine = i - 1;
                            break;
                        }
                        string line = _moduleCodeLines[i];


                        ProcCode = ProcCode + line + "\r\n";

                        if (!string.IsNullOrEmpty(endline))
                        {
                            if (line == endline)
                            {
                                EndLine = i;
                                break;
                            }
                        }

                    }

                }
            }
            catch (Exception ex)
            {
            }

            return ProcCode;

        }

        /// <summary>
        /// Returns null for a missing procedure; otherwise Line carries StartLine as stored, the
        /// index used for _moduleCodeLines, and the column is fixed at 1.
        /// </summary>
        public VBECodePosition GetCodePosition()
        {
            VBECodePosition oCodePosition = null;

            if (_exists)
            {
                oCodePosition = new VBECodePosition();

                oCodePosition.Modulename = _CodeModule.Name;
                oCodePosition.Line = this.StartLine;
                oCodePosition.Column = 1;
            }


            return oCodePosition;
        }


        /// <summary>
        /// Returns null for a missing procedure; otherwise it returns the procedure's text with its
        /// start and end, starting at column 1 and ending at the full length of the last line.
        /// </summary>
        public VBECodeSelection GetCodeSelection()
        {
            VBECodeSelection oCodeSelection = null;

            if (_exists)
            {
                oCodeSelection = new VBECodeSelection();

                oCodeSelection.Modulename = _CodeModule.Name;
                // Code is read before EndLine is used, because reading ProcCode can run
                // GetProcCode, which sets EndLine.
                oCodeSelection.Code = ProcCode;

                oCodeSelection.StartLine = this.StartLine;
                oCodeSelection.StartColumn = 1;

                oCodeSelection.EndLine = this.EndLine;
                oCodeSelection.EndColumn = _moduleCodeLines[oCodeSelection.EndLine].Length;
            }


            return oCodeSelection;
        }

        public override string ToString()
        {
            return ProcName;
        }
    }

    /// <summary>
    /// Holds a procedure's name, return type and parameter list as parsed by VBECodeAnalyzer;
    /// Parameters starts as an empty list but can be set to null.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VBECodeProcedureSignature
    {
        /// <summary>
        /// Name of the VBE function
        /// </summary>
        public string FunctionName { get; set; }

        /// <summary>
        /// Return data type of the VBE function
        /// </summary>
        public string ReturnType { get; set; }


        private List<VBEParameter> lstParameters;

        public VBECodeProcedureSignature()
        {
            lstParameters = new List<VBEParameter>();
        }

        [TypeConverter(typeof(ListConverter))]
        public List<VBEParameter> Parameters
        {
            get
            {
                return lstParameters;
            }
            set
            {
                lstParameters = value;
            }
        }

        /// <summary>
        /// Formats the name, a colon, then each parameter as its name with the type in parentheses,
        /// separated by commas. For example, Foo with a of type String and b of type Long gives
        /// "Foo: a (String), b (Long)"; a null list gives "Foo: ".
        /// </summary>
        public override string ToString()
        {
            string paramList = "";

            if (Parameters != null)
            {
                for (int c = 0; c < Parameters.Count; c++)
                {
                    if (!string.IsNullOrEmpty(paramList))
                    {
                        paramList = paramList + ", ";
                    }
                    paramList = paramList + Parameters[c].Name + " (" + Parameters[c].DataType + ")";
                }
            }

            return FunctionName + ": " + paramList;
        }
    }

    /// <summary>
    /// One call found inside a procedure's body; unlike the signature, Parameters gets no initial
    /// list and stays null until set.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VBECallFunction
    {
        /// <summary>
        /// Name of the VBE function
        /// </summary>
        public string FunctionName { get; set; }

        [TypeConverter(typeof(ListConverter))]
        public List<VBEParameter> Parameters { get; set; }

        /// <summary>
        /// Same format as the signature, but with a space instead of the colon, for example "Foo a
        /// (String)".
        /// </summary>
        public override string ToString()
        {
            string paramList = "";

            if (Parameters != null)
            {
                for (int c = 0; c < Parameters.Count; c++)
                {
                    if (!string.IsNullOrEmpty(paramList))
                    {
                        paramList = paramList + ", ";
                    }
                    paramList = paramList + Parameters[c].Name + " (" + Parameters[c].DataType + ")";
                }
            }

            return FunctionName + " " + paramList;
        }
    }

    /// <summary>
    /// Describes one parameter, or in LocalVariables one local variable, of a procedure, with its
    /// parts kept as plain strings.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VBEParameter
    {
        /// <summary>
        /// Name of the parameter
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Data type of the parameter
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// ReferenceType of the parameter ("ByRef" or "ByVal")
        /// </summary>
        public string ReferenceType { get; set; }
        /// <summary>
        /// Indicates if the parameter is optional
        /// </summary>
        public bool IsOptional { get; set; }
        /// <summary>
        /// If the parameter is optional, this is the default value
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Only IsOptional gets an explicit default; the string properties stay null until set.
        /// </summary>
        public VBEParameter()
        {
            IsOptional = false;
        }

        public override string ToString()
        {
            return Name + " (" + DataType + ")";
        }
    }


    /// <summary>
    /// Carrier for a code range in a named module; VBECodeProcedure fills it with its stored line
    /// indexes, start column 1 and the end line's length as end column.
    /// </summary>
    public class VBECodeSelection
    {
        /// <summary>
        /// VBE module in that the code is located
        /// </summary>
        public string Modulename { get; set; }
        /// <summary>
        /// code
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// start line of code
        /// </summary>
        public int StartLine { get; set; }
        /// <summary>
        /// start column of code
        /// </summary>
        public int StartColumn { get; set; }
        /// <summary>
        /// end line of code
        /// </summary>
        public int EndLine { get; set; }
        /// <summary>
        /// end column of code
        /// </summary>
        public int EndColumn { get; set; }
    }
}
namespace ZallaFen.VBE
{
    /// <summary>
    /// VBE environment of the add-ins.
    /// </summary>
    public class VBEEnvironment
    {
        /// <summary>
        /// Taken from the settings at construction; every module load reads the active document of
        /// this application.
        /// </summary>
        private NetOffice.WordApi.Application _wordApplication;
        private EvveTia.Setting _clsSettings;
        /// <summary>
        /// Maps each module name to its loaded module. It is null after ReloadEnvironment until the
        /// worker thread stores the finished dictionary, and null again after Dispose.
        /// </summary>
        private Dictionary<string, VBECodeModule> _dicModules;
        /// <summary>
        /// Flat list of module name, procedure name and public flag for each loaded procedure,
        /// rebuilt by RebuildProcTable and patched per module by RebuildSingleModuleProcTable.
        /// </summary>
        private DataTable _dtModules;
        /// <summary>
        /// False while a background reload runs; GetModuleByName returns null while it is false.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Writer used by LogEvent and set by the caller; nothing is logged while it is null.
        /// </summary>
        private StreamWriter _logFileHandler;

        /// <summary>
        /// occurs, when the environment re-loading has been finished
        /// </summary>
        public event EventHandler<EventArgs> ReloadEnvironmentTask_Finished;

        /// <summary>
        /// occurs, when the re-loading of a single module  has been finished
        /// </summary>
        public event EventHandler<EventArgs> ReloadSingleModuleTask_Finished;



        /// <summary>
        /// Handoff from ReloadSingleModule to its worker thread, cleared again once that reload is
        /// done.
        /// </summary>
        private string _msReloadableModuleName = "";
        private string _sLastLoadedModule = "";

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="settings"></param>
        public VBEEnvironment(EvveTia.Setting settings)
        {
            // Only the settings and the Word application are kept here; nothing is loaded until
            // ReloadEnvironment is called.
            _clsSettings = settings;
            _wordApplication = _clsSettings.WordApplication;
        }

        #region Props

        /// <summary>
        /// indicates if the environment has been loaded
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
        }

        /// <summary>
        /// handler of the log file
        /// </summary>
        public StreamWriter LogFileHandler
        {
            get
            {
                return _logFileHandler;
            }
            set
            {
                _logFileHandler = value;
            }
        }

        /// <summary>
        /// List of all modules
        /// </summary>
        public Dictionary<string, VBECodeModule> Modules
        {
            get
            {
                return _dicModules;
            }
        }

        /// <summary>
        /// Data table that containes Modules/Procedure list
        /// </summary>
        public DataTable MappingTable
        {
            get
            {
                return _dtModules;
            }
        }

        /// <summary>
        /// name of the last loaded module from the background task
        /// </summary>
        public string LastLoadedModule
        {
            get
            {
                return _sLastLoadedModule;
            }
        }

        #endregion Props

        #region Load Environment

        /// <summary>
        /// reloads the environment in background (asynchron)
        /// </summary>
        public void ReloadEnvironment()
        {
            // Clearing the dictionary and the table first makes Modules and MappingTable return
            // null, and GetModuleByName return null, until the worker finishes.
            _isLoaded = false;

            _dicModules = null;
            _dtModules = null;

            // A background thread does not keep the process alive; this method returns at once,
            // and completion is reported through ReloadEnvironmentTask_Finished.
            Thread _thThreadSafeReloadEnvironment = new Thread(FillMethodBackground);
            _thThreadSafeReloadEnvironment.IsBackground = true;
            _thThreadSafeReloadEnvironment.Start();
        }

        /// <summary>
        /// Recreates and fills the ProcTable
        /// </summary>
        public void RebuildProcTable()
        {
            LogEvent("Rebuild ProcTable...", false);

            // The old table is replaced by a new empty one, then one row is added per procedure of
            // each module. IsPublic is true only for ma_Public, so unknown accessibility counts as
            // not public. An error stops the filling and keeps the rows added so far.
            _dtModules = GetDefaultTable();

            try
            {
                if (_dicModules != null)
                {
                    foreach (KeyValuePair<string, VBECodeModule> item in _dicModules)
                    {
                        List<VBECodeProcedure> lstProcs = item.Value.Procedures;

                        for (int c = 0; c < lstProcs.Count; c++)
                        {
                            _dtModules.Rows.Add(
                                item.Value.ModuleName,
                                lstProcs[c].ProcName,
                                lstProcs[c].Accessibility == MemberAccessibility.ma_Public);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogEvent("Error in RebuildProcTable (" + ExHandlerFunctions.ExMessage(ex, true) + ")", false);
            }

            LogEvent("Rebuild ProcTable - End...", false);
        }

        /// <summary>
        /// Dispose the VBEEnvironship
        /// </summary>
        public void Dispose()
        {
            // Only drops references and event handlers; the log writer, the Word application and
            // the modules are not closed or released here.
            _logFileHandler = null;

            _dtModules = null;
            _dicModules = null;

            _wordApplication = null;

            UnsubscribeEvents();
        }

        /// <summary>
        /// unsubscribe current events
        /// </summary>
        public void UnsubscribeEvents()
        {
            // Inside the declaring class, assigning null to an event removes every subscribed
            // handler at once.
            ReloadEnvironmentTask_Finished = null;

            ReloadSingleModuleTask_Finished = null;
        }

        /// <summary>
        /// Udpate the cached ProcTable for a single module
        /// </summary>
        /// <param name="sModuleName">name of the module</param>
        private void RebuildSingleModuleProcTable(string sModuleName)
        {
            if (_dtModules != null)
            {
                LogEvent("Rebuild Single Module ProcTable...", false);

                try
                {
                    // Single quotes are doubled so that a module name containing one stays a valid
                    // string literal in the DataTable filter expression; a null name is matched as
                    // an empty string.
                    var rows = _dtModules.Select("ModuleName = '" + (sModuleName ?? "").Replace("'", "''") + "'");

                    foreach (DataRow row in rows)
                        row.Delete();

                    VBECodeModule cm = null;

                    // If the module is no longer in the dictionary, its rows are only removed.
                    if (_dicModules.TryGetValue(sModuleName, out cm))
                    {
                        List<VBECodeProcedure> lstProcs = cm.Procedures;

                        for (int c = 0; c < lstProcs.Count; c++)
                        {
                            _dtModules.Rows.Add(
                                cm.ModuleName,
                                lstProcs[c].ProcName,
                                lstProcs[c].Accessibility == MemberAccessibility.ma_Public);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogEvent("Error in RebuildSingleModuleProcTable (" + ExHandlerFunctions.ExMessage(ex, true) + ")", false);
                }

                LogEvent("Rebuild Single Module ProcTable - End...", false);
            }
        }

        private void LogEvent(string sEventMessage, bool bAddEndLine = true)
        {
            // Logging needs both the setting and a writer. Each message gets the current local
            // time in parentheses, and a dashed separator line follows unless bAddEndLine is
            // false, as it is in every call here.
            if (_clsSettings.EnableLogging && _logFileHandler != null)
            {
                _logFileHandler.WriteLine(sEventMessage + " (" + DateTime.Now.ToString() + ")");

                if (bAddEndLine) _logFileHandler.WriteLine("------------------------------------");
            }
        }

        private DataTable GetDefaultTable()
        {
            DataTable retValue = new DataTable("VBEProcedures");

            // The column order matters, because the Rows.Add calls pass the module name, procedure
            // name and public flag by position.
            retValue.Columns.Add(new DataColumn("ModuleName", Type.GetType("System.String")));
            retValue.Columns.Add(new DataColumn("ProcedureName", Type.GetType("System.String")));
            retValue.Columns.Add(new DataColumn("IsPublic", Type.GetType("System.Boolean")));

            return retValue;
        }

        private void FillMethodBackground()
        {
            // An empty table is set at once, so MappingTable is not null while the modules load.
            _dtModules = GetDefaultTable();

            // Modules go into a local dictionary that is stored in _dicModules with a single
            // assignment, so readers never see a partly filled one.
            Dictionary<string, VBECodeModule> temp = new Dictionary<string, VBECodeModule>();

            try
            {
                if (_wordApplication.ActiveDocument.HasVBProject)
                {
                    foreach (VBComponent module in _wordApplication.ActiveDocument.VBProject.VBComponents)
                    {
                        VBECodeModule tModule = GetModule(module.Name);
                        // GetModule returns null for a component it could not load; that component
                        // is logged and left out.
                        if (tModule != null)
                        {
                            temp.Add(module.Name, tModule);
                            LogEvent("module " + module.Name + " loaded", false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // No active document or no access to its project: the modules read so far are kept.
                LogEvent("Error in loading modules (" + ExHandlerFunctions.ExMessage(ex, true) + ")", false);
            }

            _dicModules = temp;

            // Replaces the empty table set above with one that lists the procedures of every
            // loaded module.
            RebuildProcTable();

            _isLoaded = true;

            EventArgs arg = new EventArgs();
            // The event is raised on this worker thread, so its handlers run there and not on the
            // thread that called ReloadEnvironment.
            OnReloadEnvironmentTask_Finished(arg);
        }

        /// <summary>
        /// Wraps the VBECodeModule construction so that a single failing module is logged and
        /// skipped instead of ending the whole load.
        /// </summary>
        private VBECodeModule GetModule(string moduleName)
        {
            VBECodeModule retValue = null;

            try
            {
                retValue = new VBECodeModule(_wordApplication, moduleName);
            }
            catch (Exception ex)
            {
                LogEvent("Error in loading module: " + moduleName + " (" + ExHandlerFunctions.ExMessage(ex, true) + ")", false);
            }

            return retValue;
        }

        #endregion Load Environment


        protected virtual void OnReloadEnvironmentTask_Finished(EventArgs e)
        {
            // Copying the delegate first keeps a handler removal between the null check and the
            // call from causing a null invocation.
            var eh = ReloadEnvironmentTask_Finished;
            if (eh != null)
                eh(this, e);
        }

        /// <summary>
        /// reloads a single module in background (asynchron)
        /// </summary>
        /// <param name="sModuleName">name of the module</param>
        public void ReloadSingleModule(string sModuleName)
        {
            // Ignored while IsLoaded is false, that is while another reload runs or before the
            // first full load has finished.
            if (_isLoaded)
            {
                // GetModuleByName returns null for every module until the worker finishes.
                _isLoaded = false;

                if (_dicModules != null)
                {
                    // The old entry is removed here, before the thread starts; the reload puts the
                    // module in anew.
                    if (_dicModules.ContainsKey(sModuleName))
                    {
                        _dicModules.Remove(sModuleName);
                    }
                }

                _msReloadableModuleName = sModuleName;

                Thread _thThreadSafeReloadSingleModule = new Thread(FillSingleMethodBackground);
                _thThreadSafeReloadSingleModule.IsBackground = true;
                _thThreadSafeReloadSingleModule.Start();
            }
        }

        private void FillSingleMethodBackground()
        {
            // With an empty name the worker does nothing, so no event is raised and IsLoaded stays
            // false.
            if (!string.IsNullOrEmpty(_msReloadableModuleName))
            {
                VBECodeModule temp = new VBECodeModule(_wordApplication, _msReloadableModuleName);

                // A full reload may have cleared the dictionary or filled it anew meanwhile.
                Dictionary<string, VBECodeModule> modules = _dicModules;
                if (modules != null)
                {
                    // The indexer adds the entry when it is missing and replaces it otherwise.
                    modules[_msReloadableModuleName] = temp;
                }

                RebuildSingleModuleProcTable(_msReloadableModuleName);

                // IsLoaded is set before the event is raised, so handlers can already look the
                // module up with GetModuleByName.
                _isLoaded = true;

                // The name is copied to LastLoadedModule before the handoff field is cleared, so
                // the event's handlers can tell which module was reloaded.
                _sLastLoadedModule = _msReloadableModuleName;
                _msReloadableModuleName = "";

                EventArgs arg = new EventArgs();
                OnReloadSingleModuleTask_Finished(arg);
            }
        }


        protected virtual void OnReloadSingleModuleTask_Finished(EventArgs e)
        {
            // Same copy-then-check pattern as OnReloadEnvironmentTask_Finished.
            var eh = ReloadSingleModuleTask_Finished;
            if (eh != null)
                eh(this, e);
        }

        /// <summary>
        /// Returns a module by name
        /// </summary>
        /// <param name="moduleName">name of the module</param>
        /// <returns>VBECodeModule</returns>
        public VBECodeModule GetModuleByName(string moduleName)
        {
            // Returns null while a reload runs, before the first load, or when the name is
            // unknown.
            VBECodeModule retValue = null;

            if (_isLoaded && _dicModules != null)
            {
                _dicModules.TryGetValue(moduleName, out retValue);
            }

            return retValue;
        }
    }
}
