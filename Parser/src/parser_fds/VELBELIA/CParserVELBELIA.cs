/*
 * Turns input text into typed objects. parse joins each line containing '&' with the lines after
 * it until CFDSFileHelper.is_eol accepts the text, then picks a parser from _parsers by the
 * leading keyword. Lines with no matching keyword go to the last parser if it accepts continuation
 * lines, through the _prevParser/_prevObject pair that makeObject keeps between calls. The static
 * parseHrr reads two numeric columns into HRR records.
 */
using FDS.Interfaces;
using Parser.Interfaces;
using Parser.VELBELIA;
using Parser.VELBELIA.Interfaces;
using Parser.VELBELIA.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace parser_fds.VELBELIA
{
    public class CParserVELBELIA
    {
        /// <summary>
        /// Keyed by the record keyword including '&amp;'; each keyword's single parser instance is
        /// reused across files.
        /// </summary>
        private Dictionary<string, IFDSParser> _parsers;
        private IFDSParser _prevParser = null;
        private IFDSObject _prevObject = null;
        public CParserVELBELIA()
        {
            _parsers = new Dictionary<string, IFDSParser>()
            {
                {"&DEVC", new CParserFDSDevice()},
                {"&SLCF", new CParserFDSSurface()},
                {"&MESH", new CParserFDSMesh()},
                {"&REAC", new CParserFDSReac()},
                {"&VENT", new CParserFDSVent()},
                {"&SURF", new CParserFDSSurf()},
                {"&MATL", new CParserFDSMatl()},
                {"&OBST", new CParserFDSObst()},
            };
        }

        public static List<IFDSDataRecord> parseHrr(string fileName, Action<string, int, int> callbackAction)
        {
            char[] sep = { ',', ' ' };
            List<string> lines = new List<string>();
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
            {
                // Reads all lines first so the line count is known for progress callbacks.
                while (!sr.EndOfStream)
                {
                    lines.Add(sr.ReadLine());
                }
            }
            List<IFDSDataRecord> hrrDataRecord = new List<IFDSDataRecord>();
            if (lines.Count == 0) return hrrDataRecord;
            int lineCount = lines.Count;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (!string.IsNullOrWhiteSpace(line))
                {
                    // Comma and space both separate, and empty tokens are dropped, so '1.5, 230'
                    // gives time 1.5 and hrr 230. Lines whose first two tokens don't both parse as
                    // numbers are skipped.
                    string[] strValues = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                    if (strValues.Length >= 2)
                    {
                        double time = 0;
                        if (CCommonFunctions.TryStrToDouble(strValues[0], out time))
                        {
                            double hrr = 0;
                            if (CCommonFunctions.TryStrToDouble(strValues[1], out hrr))
                            {
                                IFDSDataRecord record = new CFDSDataRecord();
                                record.Name = "HRR";
                                record.RelativeTime = time;
                                record.setParameter("hrr", hrr);
                                hrrDataRecord.Add(record);
                                if (callbackAction != null)
                                {
                                    // Reports the zero-based index of each accepted line against
                                    // the total line count.
                                    callbackAction(fileName, i, lineCount);
                                }
                            }
                        }
                    }
                }
            }
            return hrrDataRecord;
        }

        public List<IFDSObject> parse(string file)
        {
            List<IFDSObject> objects = new List<IFDSObject>();
            string[] fileLines = File.ReadAllLines(file, Encoding.UTF8);
            // Resets parsers and carry-over state so one instance can parse several files.
            resetParsers();
            _prevParser = null;
            _prevObject = null;
            for (int i = 0; i < fileLines.Length; i++)
            {
                string line = fileLines[i];
                if (line.Contains("&"))
                {
                    // Concatenates the following lines, with no separator, until is_eol holds or
                    // the file ends; i moves past them so they are not read again.
                    while (!CFDSFileHelper.is_eol(fileLines[i]) && i + 1 < fileLines.Length)
                    {
                        ++i;
                        line += fileLines[i];
                    }
                }
                IFDSObject obj = makeObject(line);
                if (obj != null)
                {
                    objects.Add(obj);
                }
            }

            return objects;
        }
        /// <summary>
        /// Returns the new object for a keyword line, or null for continuation and unknown lines,
        /// so parse drops nulls.
        /// </summary>
        private IFDSObject makeObject(string line)
        {
            IFDSObject obj = null;
            IFDSParser parser = findParser(line);
            if (parser != null)
            {
                obj = parser.parse(line);
                
                // Only parsers that accept continuation lines are remembered for the next
                // unmatched line.
                if (parser.isMultistringParsingEnabled())
                {
                    _prevParser = parser;
                    _prevObject = obj;
                }
                else
                {
                    _prevParser = null;
                    _prevObject = null;
                }
            }
            else
            {
                if (_prevParser != null && _prevParser.isMultistringParsingEnabled())
                {
                    // Continuation text is added to the previous object; a false result stops
                    // further lines from going to that parser.
                    bool parsed = _prevParser.multistringParse(_prevObject, line);
                    if (!parsed)
                    {
                        _prevParser = null;
                    }
                }
                else
                {
                    _prevParser = null;
                }
            }
            if (obj != null)
            {
                // Line keeps the whole joined record text.
                obj.Line = line;
            }
            return obj;
        }
        private IFDSParser findParser(string line)
        {
            IFDSParser parser = null;
            // The keyword is the text before the first space: '&MESH IJK=...' gives '&MESH'. A
            // line without a space, or with a tab after the keyword, matches nothing.
            int index = line.IndexOf(' ');
            if (index >= 0)
            {
                string objectName = line.Substring(0, index);
                if (_parsers.ContainsKey(objectName))
                {
                    parser = _parsers[objectName];
                }
            }
            return parser;
        }
        private void resetParsers()
        {
            foreach (IFDSParser parser in _parsers.Values)
            {
                parser.reset();
            }
        }
    }
}
