/*
 * Serializable holder for a byte array given at construction.
 */
using System;

namespace Nevron.Chart.Wpf
{
	[Serializable()]
	public class NState
	{
		public NState(byte[] bytes)
		{ 
			m_Bytes = bytes; 
		}
		public byte[] m_Bytes;
	}
}
