/*
 * Opens a spreadsheet, parses it into crudes and serializes them as XML into a document the caller
 * supplies. Each stage is logged, and progress from 5 to 100 is reported through the processor
 * given to the constructor. The workbook and the parsed crudes stay in fields after the call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

using FlexCel.XlsAdapter;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
	public class ChevronLoadAndParse
	{
		private ExternalAssayProcessor _xAP = null;
		private ChevronCrudes _crudes = null;
		private XlsFile xls;

		public ChevronLoadAndParse(ExternalAssayProcessor xAP)
		{
			_xAP = xAP;
		}

		/// <summary>
		/// The caller must pass a non-null document, because LoadXml replaces its contents in
		/// place.
		/// </summary>
		public void ProcessFile(string ifName, ref XmlDocument doc)
		{
			xls = null;
			try
			{
				int retryCount = 0;

				_xAP.LogFile.AddLine(string.Format("opening input data file \"{0}\"...", ifName));
				_xAP.UpdateParsingProgress(5);

				// Opening is tried up to three times. The first two COM failures raise retryCount
				// to 1 and 2 and loop again after yielding the thread, and the third reaches 3 and
				// rethrows.
				while (true)
				{
					try
					{
						xls = new XlsFile(ifName);
						xls.ActiveSheet = 1;
						break;
					}
					catch (COMException comEx)
					{
						if (++retryCount < 3)
						{
							Thread.Yield();
							continue;
						}
						throw comEx;
					}
				}
				_xAP.LogFile.AddLine(string.Format("opened input data file \"{0}\"...", ifName));
				_xAP.UpdateParsingProgress(30);

				_xAP.LogFile.AddLine("copied all data from worksheet page 1...");
				_xAP.UpdateParsingProgress(40);

				_xAP.LogFile.AddLine("copied all data from worksheet page 2...");
				_xAP.UpdateParsingProgress(50);

				_crudes = ChevronCrudes.Parse(xls);
				_xAP.LogFile.AddLine("parsed all data...");
				_xAP.UpdateParsingProgress(60);

				string xml;
				using (StringWriter sw = new StringWriter())
				{
					// don't set Settings.Encoding, because then hard-code (UTF-16) will be written into the <?xml encoding..> line
					using (XmlWriter xw = XmlWriter.Create(sw))
					{
						_crudes.WriteToXml(xw);
						xw.Flush();
						xml = sw.ToString();
					}
				}
				// An XmlWriter over a StringWriter declares encoding="utf-16", and that attribute
				// is removed from the text before it is loaded.
				doc.LoadXml(xml.Replace("encoding=\"utf-16\"", string.Empty));
				_xAP.LogFile.AddLine("serialized all data...");
				_xAP.UpdateParsingProgress(80);

				_xAP.LogFile.AddLine("closed input worksheet.");
				_xAP.UpdateParsingProgress(100);

			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}

}
