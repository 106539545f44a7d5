/*
 * Parses &MESH lines into mesh objects, taking the cell counts and bounds from the pairs that
 * start at IJK and numbering meshes in the order they parse. The counter lives in the parser
 * instance, so reset must be called before a new input for numbering to restart at 1.
 */
using System;
using System.Collections.Generic;
using FDS;
using FDS.Interfaces;
using FDS.Objects;

namespace Parser.VELBELIA.Objects
{
    public class CParserFDSMesh : CFDSObject, Parser.Interfaces.IFDSParser
    {
        private int _meshIndex = 1;

        #region IFDSParser implementation

        public IFDSObject parse(string line)
        {
            IFDSObject retval = null;

            List<KeyValuePair<string, string>> props = CFDSFileHelper.split(line);
            
            // Lines that split into fewer than eleven pairs return null without an exception,
            // because IJK at its earliest position, 2, plus the eight pairs after it already needs
            // eleven entries.
            if(props.Count >= 11)
            {
                if(props[0].Key == "&MESH")
                {
                    CFDSMesh mesh = new CFDSMesh();
                    mesh.Properties = props;

                    int index = 0;
                    // Searches for IJK from position 2 onward. If it is absent, the loop ends with
                    // index at Count - 2, which the length check below rejects with an exception.
                    for(;index < props.Count - 2; index++)
                    {
                        if(props[index + 2].Key == "IJK")
                        {
                            break;
                        }
                    }

                    // Example: IJK at position 2 gives index 0, so eleven pairs are needed and
                    // positions 2 through 10 are read.
                    if(props.Count >= index + 11)
                    {
                        double value = 0.0;
                        CCommonFunctions.TryStrToDouble(props[index + 2].Value, out value);
                        mesh.I = value;

                        CCommonFunctions.TryStrToDouble(props[index + 3].Key, out value);
                        mesh.J = value;

                        CCommonFunctions.TryStrToDouble(props[index + 4].Key, out value);
                        mesh.K = value;

                        CCommonFunctions.TryStrToDouble(props[index + 5].Value, out value);
                        mesh.XMin = value;

                        CCommonFunctions.TryStrToDouble(props[index + 6].Key, out value);
                        mesh.XMax = value;

                        CCommonFunctions.TryStrToDouble(props[index + 7].Key, out value);
                        mesh.YMin = value;

                        CCommonFunctions.TryStrToDouble(props[index + 8].Key, out value);
                        mesh.YMax = value;

                        CCommonFunctions.TryStrToDouble(props[index + 9].Key, out value);
                        mesh.ZMin = value;

                        CCommonFunctions.TryStrToDouble(props[index + 10].Key, out value);
                        mesh.ZMax = value;

                        // Post-increment gives the first mesh the index 1 and advances the counter
                        // only when a mesh is actually built.
                        mesh.MeshIndex = _meshIndex++;

                        retval = mesh;
                    }
                    else
                    {
                        throw new Exception(string.Format("This parser for '&MESH', line '{0}' not parsed", line));
                    }                    
                }
                else
                {
                    throw new Exception(string.Format("This parser for '&MESH', line '{0}' not parsed", line));
                }
            } 

            return retval;
			
        }

        public void reset()
        {
            _meshIndex = 1;
        }

        public bool isMultistringParsingEnabled()
        {
            return false;
        }

        public bool multistringParse(IFDSObject obj, string line)
        {
            return false;
        }

        #endregion


        
    }
}
