/*
 * Turns a single &DEVC input line into a device object that holds the split key/value pairs. It
 * keeps no state, so reset does nothing, and lines are never combined.
 */
using System;
using System.Collections.Generic;
using FDS;
using FDS.Interfaces;
using FDS.Objects;

namespace Parser.VELBELIA.Objects
{
	public class CParserFDSDevice : CFDSObject, Parser.Interfaces.IFDSParser
	{
		#region IFDSParser implementation

		public IFDSObject parse(string line)
		{
			IFDSObject retval = null;

			List<KeyValuePair<string, string>> props = CFDSFileHelper.split(line);

			// A line that splits into no pairs yields null rather than an error, while any other
			// first key throws.
			if(props.Count > 0)
			{
				if(props[0].Key == "&DEVC")
				{
                    FDS.Objects.CFDSDevice device = new CFDSDevice();
                    device.Properties = props;
                    retval = device;
				}
				else
				{
					throw new Exception(string.Format("This parser for '&DEVC', line '{0}' not parsed", line));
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

		#endregion


	}
}
