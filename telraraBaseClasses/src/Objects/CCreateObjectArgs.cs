/*
 * Holds the name of a class to create, set through either constructor or the ClassName property.
 */
using System.Windows;

namespace telrara.Objects
{
	public class CCreateObjectArgs
	{
		private string _className;

		public CCreateObjectArgs ()
		{}

		public CCreateObjectArgs(string className)
		{
			_className = className;
		}

		public string ClassName
		{
			set { _className = value; }
			get { return _className; }
		}
	}
}
