/*
 * Saves and loads a chart control's state as files or streams in several persistency formats.
 * Saving wraps the document state in an NChartControlState that also carries the controller's
 * tools. Loading reads that type back, and LoadState installs it by replacing the control's
 * document and the view's document, restoring the tools and refreshing. The dialog-driven
 * overloads pick the format from the chosen file's extension, and NChartControlState exposes its
 * tool collection as an array for XML.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using Nevron.Chart.Windows;
using Nevron.Globalization;
using Nevron.GraphicsCore;
using Nevron.Serialization;

namespace Nevron.Chart.Wpf
{
	public class NChartControlSerializer : NControlSerializer
	{
		#region Constructors

		internal NChartControlSerializer(NChartControl control)
		{
			m_Control = control;

			// Extra types registered for XML serialization alongside the state type.
			XmlExtraTypes = new Type[] { typeof(NDataLabelStyle), 
										 typeof(NMarkerStyle) };
		}

		#endregion


		#region Public Methods

		public override bool SaveControlStateToFile()
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = GetFileFilters();
			
			// Cancelling the dialog returns false and writes nothing.
			if (dlg.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			PersistencyFormat format = GetFileFilterPersistencyFormat(dlg.FileName);
			this.SaveControlStateToFile(dlg.FileName, format, null);
			return true;
		}
		public override bool LoadControlStateFromFile()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = GetFileFilters();

			if (dlg.ShowDialog() != DialogResult.OK)
				return false;

			PersistencyFormat format = GetFileFilterPersistencyFormat(dlg.FileName);
			this.LoadControlStateFromFile(dlg.FileName, format, null);
			return true;
		}
		public override void SaveControlStateToFile(string filePath, PersistencyFormat format, INSerializationFilter filter)
		{
			// The control state is built from the document state and then given the controller's
			// tools, so a saved file holds both.
			NChartControlState state = new NChartControlState(m_Control.m_Document.State);
			state.Tools = m_Control.Controller.Tools;
			this.SaveToFile(state, filePath, format, filter);
		}
		public override void LoadControlStateFromFile(string filePath, PersistencyFormat format, INSerializationFilter filter)
		{
			object state = this.LoadFromFile(typeof(NChartControlState), filePath, 
				format, filter);

			LoadState(state);
		}
		public override void SaveControlStateToStream(Stream stream, PersistencyFormat format, INSerializationFilter filter)
		{
			NChartControlState state = new NChartControlState(m_Control.m_Document.State);
			state.Tools = m_Control.Controller.Tools;
			this.SaveToStream(state, stream, format, filter);
		}
		public override void LoadControlStateFromStream(Stream stream, PersistencyFormat format, INSerializationFilter filter)
		{
			object state = this.LoadFromStream(typeof(NChartControlState), stream, format, filter);

			LoadState(state);
		}
		#endregion

		#region Implementation

		/// <summary>
		/// Accepts any loaded object. Because NChartControlState derives from NChartDocumentState,
		/// a control state passes both checks: the document is restored first and then the tools. A
		/// plain document state leaves the tools untouched, and any other object changes nothing
		/// apart from the refresh.
		/// </summary>
		private void LoadState(object state)
		{
			try
			{
				NChartDocumentState documentState = state as NChartDocumentState;
				if (documentState != null)
				{
					// A new document replaces the old one before the state is applied, and the
					// view is pointed at it so painting and hit testing use the loaded content.
					m_Control.m_Document = new NDocument();
					m_Control.m_View.Document = m_Control.Document;
					
					m_Control.m_View.Document.State = documentState;
					
					// Raises the settings change once the loaded state is in place.
					m_Control.Document.Settings.OnSettingsChanged();
				}

				NChartControlState controlState = state as NChartControlState;
				if (controlState != null)
				{
					m_Control.Controller.Tools = controlState.Tools;
				}
			}
			catch (Exception)
			{
				// The control is refreshed even on failure, and then the exception is rethrown to
				// the caller.
				m_Control.Refresh();
				throw;
			}

			// Redraw the control
			m_Control.Refresh();
		}
		private string GetFileFilters()
		{
			// Five single-format filters followed by one that matches all five extensions; each
			// label is translated in the serializer's localization context.
			return string.Format("{0} (*.ncb)|*.ncb|{1} (*.ncx)|*.ncx|{2} (*.ncs)|*.ncs|{3} (*.cncb)|*.cncb|{4} (*.cncx)|*.cncx|{5} (*.ncb;*.ncx;*.ncs;*.cncb;*.cncx)|*.ncb;*.ncx;*.ncs;*.cncb;*.cncx",
				NLocalizationManager.Instance.Translate("Nevron Chart Binary", LocalizationContextName),
				NLocalizationManager.Instance.Translate("Nevron Chart XML", LocalizationContextName),
				NLocalizationManager.Instance.Translate("Nevron Chart SOAP", LocalizationContextName),
				NLocalizationManager.Instance.Translate("Nevron Chart Custom Binary", LocalizationContextName),
				NLocalizationManager.Instance.Translate("Nevron Chart Custom XML", LocalizationContextName),
				NLocalizationManager.Instance.Translate("All Nevron Chart files", LocalizationContextName));
		}
		private static PersistencyFormat GetFileFilterPersistencyFormat(string fileName)
		{
			// Extension matching is case-sensitive: "chart.NCB" matches no case and, like any
			// unknown extension, falls back to NXml. The .bin and .xml extensions are accepted
			// even though the dialog filters do not offer them.
			switch (Path.GetExtension(fileName))
			{
				case ".ncb":
					return PersistencyFormat.NBin;
				case ".ncx":
					return PersistencyFormat.NXml;
				case ".ncs":
					return PersistencyFormat.NSoap;
				case ".cncb":
					return PersistencyFormat.CNBin;
				case ".cncx":
					return PersistencyFormat.CNXml;
				case ".bin":
					return PersistencyFormat.NBin;
				case ".xml":
					return PersistencyFormat.NXml;
			}
			return PersistencyFormat.NXml;
		}
		#endregion

		#region Fields

		private NChartControl m_Control;

		#endregion
	}

	#region NChartControlState

	[Serializable]
	public class NChartControlState : NChartDocumentState
	{
		#region Constructors

		public NChartControlState()
		{
		}
		public NChartControlState(NChartDocumentState documentState)
			:
			base(documentState)
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// Excluded from XML; ToolsXML carries the tools in that format instead.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public NToolCollection Tools
		{
			get { return m_Tools; }
			set { m_Tools = value; }
		}
		[System.Xml.Serialization.XmlArray("Tools")]
		public NTool[] ToolsXML
		{
			get
			{
				// The getter copies the tools into a new array on each read, and the setter builds
				// a fresh collection from the given array.
				NTool[] tools = new NTool[m_Tools.Count];
				m_Tools.CopyTo(tools, 0);
				return tools;
			}
			set
			{
				NToolCollection tools = new NToolCollection();	
				tools.m_Impl.AddRange(value);
				m_Tools = tools;
			}
		}

		#endregion

		#region Fields

		internal NToolCollection m_Tools;
		
		#endregion
	}

	#endregion
}
