/*
 * Parses &SLCF lines into surface objects, numbering each call and replacing an ID pair with one
 * built from the quantity (or spec_id) and an optional PBX/PBY/PBZ plane. The generated ID is
 * appended to the same pair list that the surface holds as its properties.
 */
using System;
using System.Collections.Generic;
using FDS;
using FDS.Interfaces;
using FDS.Objects;

namespace Parser.VELBELIA.Objects
{
	public class CParserFDSSurface : CFDSObject, Parser.Interfaces.IFDSParser
	{
		#region IFDSParser implementation

		public IFDSObject parse(string line)
		{
			IFDSObject retval = null;

			List<KeyValuePair<string, string>> props = CFDSFileHelper.split(line);

            // The counter advances on every call, including calls that then return null or throw.
            SLCFIndex++;

            // Only the first pair keyed ID is removed, and this happens before the length check,
            // so that pair does not count toward the minimum of two.
            int index = props.FindIndex(x => x.Key == "ID");

            if(index >= 0)
            {
                props.RemoveAt(index);
            }

			if(props.Count >= 2)
			{
				if(props[0].Key == "&SLCF")
				{
					CFDSSurface surface = new CFDSSurface();
					surface.Properties = props;
                    surface.SLCFIndex = SLCFIndex;
                    
                    string s_quantity = string.Empty;
                    
                    string sp_key = string.Empty;
                    string sp_value = string.Empty;

                    char[] trimchar = new Char[] { '\'', '\"' };

                    foreach (KeyValuePair<string, string> prop in props)
                    {
                        if (!string.IsNullOrWhiteSpace(prop.Key))
                        {
                            // Keys match regardless of case. When both quantity and spec_id
                            // appear, whichever comes later wins, and spec_id is taken without the
                            // blank-value check that quantity gets.
                            if (prop.Key.Equals("quantity", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrWhiteSpace(prop.Value))
                            {
                                s_quantity = prop.Value.Trim(trimchar);
                            }
                            else if (prop.Key.Equals("spec_id", StringComparison.InvariantCultureIgnoreCase))
                            {
                                s_quantity = prop.Value.Trim(trimchar);
                            }
                            else if (prop.Key.Equals("pbx", StringComparison.InvariantCultureIgnoreCase) ||
                                prop.Key.Equals("pby", StringComparison.InvariantCultureIgnoreCase) ||
                                prop.Key.Equals("pbz", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The plane key keeps its original case, and only the last plane
                                // pair found is used.
                                sp_key = prop.Key.Trim(trimchar);
                                if (!string.IsNullOrWhiteSpace(prop.Value))
                                {
                                    sp_value = prop.Value.Trim(trimchar);
                                }
                            }
                        }
                    }

                    string sValue;

                    // Example: QUANTITY 'TEMPERATURE' with PBY 1.5 gives the ID
                    // TEMPERATURE_PBY_1.5. With no plane pair, the ID is just the quantity.
                    if (string.IsNullOrEmpty(sp_key) && string.IsNullOrEmpty(sp_value))
                    {
                        sValue = s_quantity;
                    }
                    else
                    {
                        sValue = s_quantity + "_" + sp_key + "_" + sp_value;
                    }
					
					surface.Properties.Add(new KeyValuePair<string, string>("ID", sValue));

					retval = surface;
				}
				else
				{
					throw new Exception(string.Format("This parser for '&SLCF', line '{0}' not parsed", line));
				}
			}
			
			return retval;
		}

        public void reset()
        {
        }

        public bool isMultistringParsingEnabled()
        {
            return false;
        }

        public bool multistringParse(IFDSObject obj, string line)
        {
            return false;
        }
		private int SLCFIndex;

		#endregion
	}
}
