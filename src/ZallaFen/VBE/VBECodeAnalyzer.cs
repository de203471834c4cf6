using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZallaFen.VBE
{
    public static class VBECodeAnalyzer
       {

        /// <summary>
        /// Takes the first Function or Sub keyword in the text as the routine. If none is found,
        /// FunctionName and ReturnType keep their defaults, but parameters are still collected.
        /// </summary>
        public static VBECodeProcedureSignature ExtractFunctionSignature(string vbaCode)
        {
            VBECodeProcedureSignature functionSignature = new VBECodeProcedureSignature();
            // Extrahieren des Funktionsnamens



            Match funcNameMatch = Regex.Match(vbaCode, @"\b(?:public|private|friend)?\s*(function|sub)\s+(\w+)", RegexOptions.IgnoreCase);
            Match returnTypeMatch;
            if (funcNameMatch.Success)
            {
                functionSignature.FunctionName = funcNameMatch.Groups[2].Value;
                // Group 1 holds the keyword as written, so the compare ignores case. Sub always
                // yields "None".
                if (funcNameMatch.Groups[1].Value.Equals("function", StringComparison.OrdinalIgnoreCase))
                {
                    // The modifier is optional, as in the name pattern above, so a bare
                    // "Function F() As Long" gets "Long" too.
                    returnTypeMatch = Regex.Match(vbaCode, @"\b(?:Public|Private|Friend)?\s*Function\s+\w+\s*\((?:[^)]*)\)\s+As\s+(\w+)", RegexOptions.IgnoreCase);
                    if (returnTypeMatch.Success)
                    {
                        functionSignature.ReturnType = returnTypeMatch.Groups[1].Value;
                    }
                    else
                    {
                        functionSignature.ReturnType = "Unknown";
                    }
                }
                else
                {
                    functionSignature.ReturnType = "None";
                }
            }

            // Extrahieren der Parameter
            MatchCollection paramMatches = Regex.Matches(vbaCode, @"\b(Optional\s+)?(ByVal|ByRef)?\s*(\w+)\s+As\s+(\w+)(?:\s*=\s*(.+?))?(?=\)|,|$)", RegexOptions.IgnoreCase);
            // The pattern runs over the whole of vbaCode, not just the declaration line, so every
            // "name As Type" pair it finds becomes a parameter. A default value runs lazily up to
            // the next ")" or ",", so "Optional n As Long = 5)" gives "5".
            foreach (Match paramMatch in paramMatches)
            {
                // Prüfen ob der Parameter Optional ist
                bool isOptional = paramMatch.Groups[1].Success;

                // Prüfen ob der Parameter ByVal oder ByRef ist
                string referenceType = paramMatch.Groups[2].Value;
                if (string.IsNullOrEmpty(referenceType))
                {
                    referenceType = "ByVal"; // Standardmäßig keine explizite Referenz wird als ByVal angesehen
                }

                // Extrahieren des Parameternamens
                string paramName = paramMatch.Groups[3].Value;

                // Extrahieren des Datentyps
                string paramDataType = paramMatch.Groups[4].Value;

                // Optionaler Standardwert
                string defaultValue = string.Empty;
                if (paramMatch.Groups[5].Success)
                {
                    defaultValue = paramMatch.Groups[5].Value;
                }

                VBEParameter param = new VBEParameter
                {
                    Name = paramName,
                    DataType = paramDataType,
                    ReferenceType = referenceType,
                    IsOptional = isOptional,
                    DefaultValue = defaultValue
                };
                functionSignature.Parameters.Add(param);
            }
            return functionSignature;
        }


        public static List<VBEParameter> ExtractVariables(string vbaCode)

        {
            List<VBEParameter> variables = new List<VBEParameter>();

            // This is case-sensitive and takes only the form "Dim name As Type". "Dim a, b As
            // Long" or a Dim without As adds nothing. ReferenceType and the other fields keep
            // their defaults.
            Regex regex = new Regex(@"\bDim\s+(?<name>\w+)\s+As\s+(?<datatype>\w+)\b");
            MatchCollection matches = regex.Matches(vbaCode);

            foreach (Match match in matches)
            {
                string varName = match.Groups["name"].Value;
                string varType = match.Groups["datatype"].Value;

                VBEParameter varInfo = new VBEParameter
                {
                    Name = varName,
                    DataType = varType
                };

                variables.Add(varInfo);
            }
            return variables;

        }

        public static List<string> ExtractComments(string vbaCode)
        {
            List<string> comments = new List<string>();

            // Multiline makes $ stop at each line end. The match then still ends in "\r" on CRLF
            // text, which Trim removes.
            Regex regex = new Regex(@"(?:'|Rem\b).*$", RegexOptions.Multiline);
            MatchCollection matches = regex.Matches(vbaCode);

            foreach (Match match in matches)
            {
                comments.Add(match.Value.Trim());
            }

            return comments;

        }

        /// <summary>
        /// Arguments run only up to the first ")", so a nested call cuts them short. Unlike
        /// ExtractFunctionCalls, the same name may appear more than once. Calls with empty
        /// parentheses and calls to the routine itself (case-sensitive name compare) are skipped.
        /// Any exception ends the scan, and the calls found so far are returned.
        /// </summary>
        public static List<VBECallFunction> ExtractFunctionCallsAlternativ(string vbaCode, VBECodeProcedureSignature signature, List<VBEParameter> localVariables)
        {
            List<VBECallFunction> functionCalls = new List<VBECallFunction>();
            string functionName = "";
            try
            {
                // This regular expression searches for Function Calls with or without parameters.
                // It looks for a name followed by an opening bracket, anything that's in between,
                // and a closing bracket.
                // 
                // A function/Sub call 
                //    call SubTest (10,20) 
                // or 
                //   SubTest (10,20) 

                string regPattern = @"(?:\bCall\s+)?([A-Za-z_][A-Za-z_0-9]*)\s*\(\s*([^)]*)\s*\)";

                MatchCollection matches = Regex.Matches(vbaCode, regPattern);
                foreach (Match match in matches)
                {
                    functionName = match.Groups[1].Value;
                    string parameters = "";
                    if (match.Groups.Count > 1)
                    {
                        parameters = match.Groups[2].Value;
                    }
                    if (functionName != signature.FunctionName)
                    {
                        //maybe it's a internal call from the current function/sub
                        VBECallFunction call = new VBECallFunction();
                        call.FunctionName = functionName;
                        if (!string.IsNullOrEmpty(parameters))
                        {
                            TryAddVBEParameterToCall(ref call, parameters, signature, localVariables);
                            functionCalls.Add(call);
                        }
                    }
                }
            }
            catch(Exception exc)
            {
            }
            return functionCalls;
        }
        /// <summary>
        /// The pattern matches any name followed by "(", so keywords before a bracket are listed
        /// too. Each name is kept once, with the arguments from its first occurrence. Any exception
        /// ends the scan and returns what was gathered.
        /// </summary>
        public static List<VBECallFunction> ExtractFunctionCalls(string vbaCode, VBECodeProcedureSignature signature, List<VBEParameter> localVariables)
        {
            List<VBECallFunction> functionCalls = new List<VBECallFunction>();
            string functionName = "";
            string[] lines;

            try
            {
                // This regular expression searches for Function Calls with or without parameters.
                // It looks for a name followed by an opening bracket, anything that's in between,
                // and a closing bracket.
                // 
                // A function/Sub call 
                //    call SubTest (10,20) 
                // or 
                //   SubTest (10,20) 
                string regPattern = @"\b[A-Za-z_][A-Za-z0-9_]*\s*\(";
                // This is only correct if lines holds one entry per '\n'-separated line, matching
                // the count in GetLineNumber.
                lines = StringUtilities.SplitInLines(vbaCode);
                // Suchen und Extrahieren aller Funktionsaufrufe in Quelltext
                MatchCollection matches = Regex.Matches(vbaCode, regPattern);
                foreach (Match match in matches)
                {

                    functionName = match.Value.TrimEnd(new char[] { ' ', '(' }).Trim();
                    if (functionName != signature.FunctionName)
                    {
                        //maybe it's a internal call from the current function/sub 
                        if (!functionCalls.Exists(f => f.FunctionName == functionName))
                        {
                            //function not yet in list
                            VBECallFunction call = new VBECallFunction();
                            call.FunctionName = functionName;

                            //now we need the parameters of the function.
                            string ZeileStr = lines[GetLineNumber(vbaCode, match.Index) - 1];
                            // Keeps the text after the matched name on that line, including the
                            // opening "(". The column is the match's distance from the line start.
                            ZeileStr = ZeileStr.Substring(match.Index - vbaCode.LastIndexOf('\n', match.Index) - 1 + functionName.Length);

                            int CountOpen = CountChar(ZeileStr, "(");
                            int CountClose = CountChar(ZeileStr, ")");
                            string Parameters = "";
                            // Balanced brackets keep the rest of the line as it is. Otherwise the
                            // text is cut at the n-th ")", n being the number of "(": "(a)) Then"
                            // has 1 open and 2 close, so it is cut at index 2 and gives "(a". If
                            // there are fewer ")" than "(", as when the arguments go on in the
                            // next line, there is no n-th ")" and the rest of the line is kept too.
                            if (CountOpen >= CountClose)
                            {
                                Parameters = ZeileStr;
                            }
                            else
                            {
                                Parameters = ZeileStr.Substring(0, GetOccurrencePosition(ZeileStr, ')', CountOpen));

                            }
                            if (!string.IsNullOrEmpty(Parameters))
                            {
                                TryAddVBEParameterToCall(ref call, Parameters, signature, localVariables);
                                functionCalls.Add(call);
                            }

                        }
                    }

                }
            }
            catch (Exception exc)
            {
            }


            return functionCalls;
        }
        /// <summary>
        /// Splits on every comma, including commas inside quotes or nested calls. Each piece
        /// becomes one parameter of the call, in order. Any exception stops adding, and the
        /// parameters added so far stay.
        /// </summary>
        private static void TryAddVBEParameterToCall(ref VBECallFunction callFunction, string parameterList, VBECodeProcedureSignature signature, List<VBEParameter> localVariables)
        {
            try
            {
                string[] parameters = parameterList.Split(',');
                foreach (string parameter in parameters)
                {
                    VBEParameter foundVBEParameter = null;

                    // search for parameter in signature and local variables
                    if (signature != null && signature.Parameters != null)
                    {
                        for (int i = 0; i < signature.Parameters.Count; i++)
                        {
                            if (Regex.IsMatch(parameter, @"\b" + Regex.Escape(signature.Parameters[i].Name) + @"\b"))
                            {
                                foundVBEParameter = signature.Parameters[i];
                                break;
                            }
                        }
                    }
                    if (foundVBEParameter == null && localVariables != null)
                    {
                        for (int i = 0; i < localVariables.Count; i++)
                        {
                            if (Regex.IsMatch(parameter, @"\b" + Regex.Escape(localVariables[i].Name) + @"\b"))
                            {
                                foundVBEParameter = localVariables[i];
                                break;
                            }
                        }
                    }
                    // create new VBEParameter to add in call function
                    if (callFunction.Parameters == null)
                    {
                        callFunction.Parameters = new List<VBEParameter>();
                    }
                    if (foundVBEParameter != null)
                    {
                        // Only Name and DataType are carried over. The found entry itself is not
                        // added.
                        VBEParameter addVBEParameter = new VBEParameter();
                        addVBEParameter.Name = foundVBEParameter.Name;
                        addVBEParameter.DataType = foundVBEParameter.DataType;
                        callFunction.Parameters.Add(addVBEParameter);
                    }
                    else
                    {
                        //parameter is not a argument or a local variable. Maybe a direct value
                        VBEParameter addVBEParameter = new VBEParameter();
                        addVBEParameter.Name = "Unknown";
                        addVBEParameter.DataType = "Unknown";
                        if (parameter.Contains("\""))
                        {
                            addVBEParameter.DataType = "String";
                        }
                        else if (DataHandler.IsNumeric(parameter))
                        {
                            addVBEParameter.DataType = "Numeric";
                        }
                        addVBEParameter.DefaultValue = DataHandler.CString(parameter);

                        callFunction.Parameters.Add(addVBEParameter);
                    }
                }
            }
            catch (Exception exc)
            {
            }
        }


        /// <summary>
        /// This is 1-based and counts '\n' before charIndex: for "a\nb(" index 2 gives line 2.
        /// </summary>
        private static int GetLineNumber(string text, int charIndex)
      {
          int LineCount = 1;
          for (int i = 0; i < charIndex; i++)
          {
              if (text[i] == '\n')
              {
                  LineCount++;
              }
          }
          return LineCount;
      }
      private static int CountChar(string sText, string sChar)
        {
            // Escaping makes "(" and ")" match literally instead of as regex groups.
            string SChar2 = Regex.Escape(sChar);
            int Count = Regex.Matches(sText, SChar2).Count;
            return Count;
        }
      /// <summary>
      /// Returns the index of the occurrenceCount-th separator, or -1 if there are fewer. A count
      /// of 0 also gives -1. In "(a)) Then", ')' with count 1 gives 2.
      /// </summary>
      private static int GetOccurrencePosition(string input, char separator, int occurrenceCount)
        {
            int index = -1;

            for (int i = 0; i < occurrenceCount; i++)
            {
                index = input.IndexOf(separator, index + 1);

                if (index == -1)
                    return -1;
            }
            return index;
        }

    }
}
