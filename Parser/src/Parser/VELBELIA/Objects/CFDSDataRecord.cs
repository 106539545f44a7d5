/*
 * Holds one named, time-stamped record of numeric parameters keyed by name: writes overwrite
 * earlier values, and reading an unknown name gives NaN instead of throwing.
 */
using Parser.VELBELIA.Interfaces;
using System.Collections.Generic;

namespace Parser.VELBELIA.Objects
{
	public class CFDSDataRecord : IFDSDataRecord
	{
 		private Dictionary<string,double> _values = new Dictionary<string, double>();

		public void setParameter(string name, double value)
		{
			if (_values.ContainsKey(name))
			{
				_values[name] = value;
			}
			else
			{
				_values.Add(name, value);
			}
		}

		public double getParameter(string name)
		{
			// Blank names are checked first, so a null name never reaches the dictionary lookup.
			if (string.IsNullOrWhiteSpace(name) || !_values.ContainsKey(name))
			{
				return double.NaN;
			}

			return _values[name];
		}

		#region IFDSDataRecord implementation

		public string Name
		{
			get;
			set;
		}

		public double RelativeTime
		{
			get;
			set;
		}

		#endregion

		
	}
}
