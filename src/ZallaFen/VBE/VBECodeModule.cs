/*
 * Wraps one VBA code module of a Word VBA project, found by name in the application's active VB
 * project or handed in directly. The constructor and FillProcedures(module) run the same chain:
 * locate the module, cache its full text, build the procedure list from that text through
 * NetOfficeHelpers, then read its saved state. _isValid gates each later step and is set only once
 * a module is obtained. Exceptions in each step are swallowed, so a failed step leaves its fields
 * at their defaults.
 */
using NetOffice;
using NetOffice.WordApi;
using System;
using System.Collections.Generic;
using Word = NetOffice.WordApi;
using VBIDE = NetOffice.VBIDEApi;
using System.ComponentModel;
using NetOffice.VBIDEApi;

namespace ZallaFen.VBE
{
    public class VBECodeModule
    {
        #region member
        private Word.Application _application = null;
        private VBIDE.CodeModule _codeModule = null;
        private string _sModuleName = "";
        private string _sModuleCode = "";
        private bool _isValid = false;
        private bool _isSaved = false;
        #endregion
        #region constructor
        /// <summary>
        /// FillCode has to run before FillProcedures, because the procedure list is built from the
        /// cached module text.
        /// </summary>
        public VBECodeModule(Word.Application _WordApplication, string ModuleName)
        {
            _sModuleName = ModuleName;
            _application = _WordApplication;
            SetCodeModule();
            FillCode();
            FillProcedures();
            FillDefaultProperties();
        }
        #endregion
        #region "properties"
        public bool IsValid { get { return _isValid; } 
        }
        public string ModuleName {  get { return _sModuleName; } }
        public bool IsSaved { get { return _isSaved; } }
        public VBIDE.CodeModule CodeModule { get {return _codeModule; } }

        /// <summary>
        /// The module is read only while the cached text is empty, so edits made after the first
        /// read are not seen until FillProcedures(module) clears the cache.
        /// </summary>
        public string ModuleCode {  get { FillCode(); return  _sModuleCode; } }

        [TypeConverter(typeof(ListConverter))]
        public List<VBECodeProcedure> Procedures { get { return _lstProcedures; } }
        private List<VBECodeProcedure> _lstProcedures = null;
        #endregion

        #region methods
        private void  SetApplicationObject()
        {
            try
            {
                VBIDE.VBComponent vbComponent = _codeModule.Parent;
                // The Word wrapper is built from the component's parent object, for the case where
                // only a code module was handed in.
                _application = new Word.Application(vbComponent.ParentObject, vbComponent.ParentObject.UnderlyingObject);
                _isValid = true;
            }
            catch (Exception exc) { }
        }
        private void SetCodeModule()
        {
            try
            {
                // This throws when there is no active project or no component with that name; the
                // catch then leaves _isValid false and _codeModule null.
                _codeModule = _application.VBE.ActiveVBProject.VBComponents[_sModuleName].CodeModule;
                _isValid = true;
            }
            catch (Exception exc) { }

        }
        private void FillCode()
        {
            if (String.IsNullOrEmpty(_sModuleCode) && _isValid) 
            {
                int LineCountOfModule = _codeModule.CountOfLines;
                _sModuleCode = _codeModule.Lines(1, LineCountOfModule);

            }
        }
        /// <summary>
        /// This public overload only delegates, so it reloads name, code, procedures and saved
        /// state from the given module.
        /// </summary>
        public void SetCodeModule(VBIDE.CodeModule module)
        { 
            
           FillProcedures(module);
        
        }
        private void FillProcedures()
        {
            try
            {
                if (_isValid)
                {
                    _lstProcedures = NetOfficeHelpers.GetCode_ListAllMembers(_codeModule,_sModuleCode);
                }
            }
            catch (Exception exc) { }
        }
        public void FillProcedures(VBIDE.CodeModule module)
        {
            try
            {
                // The previous module, name and code are replaced. The application is built only if
                // none was given.
                _codeModule = module;
                _sModuleName = _codeModule.Name;
                // Clearing the cached text is what makes FillCode read the new module instead of
                // keeping the old code.
                _sModuleCode = "";
                _isValid = true;
                if (_application == null)
                {
                    SetApplicationObject();
                }
                FillCode();
                FillProcedures();
                FillDefaultProperties();
            }
            catch (Exception exc) { }
        }
        private void FillDefaultProperties()
        {   try
            {
                if (_isValid) 
                    { 

                    // The saved state is looked up by module name, not by the module object.
                    _isSaved = NetOfficeHelpers.GetObjectSavedState(_application, _sModuleName);
                }

            }
            catch (Exception exc ) { }
        }
        public bool ProcedureExists(string sProcName)
        {
              // This stays false when the module is invalid or no procedure list was built; names
              // are compared exactly, case included.
              bool Result = false;
            try
            {
    
                if (_isValid && _lstProcedures != null)
                {
                    for (int i =0; i < _lstProcedures.Count; i++)
                    {
                        if (_lstProcedures[i].ProcName == sProcName)
                        {
                            Result = true;
                            break;
                        }
                    }

                }
            }
            catch (Exception exc ) { }
            return Result;
        }
        public VBECodeProcedure GetProcedure(string sProcName)
        {
            // This stays null when nothing matches; otherwise it holds the first procedure whose
            // name matches exactly, case included.
            VBECodeProcedure  Result = null;
            try
            {

                if (_isValid && _lstProcedures != null)
                {
                    for (int i = 0; i < _lstProcedures.Count; i++)
                    {
                        if (_lstProcedures[i].ProcName == sProcName)
                        {
                            Result = _lstProcedures[i];
                            break;
                        }
                    }

                }
            }
            catch (Exception exc) { }
            return Result;
        }
        #endregion
    }


}
