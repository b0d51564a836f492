using System;

using FlexCel.Core;
using FlexCel.XlsAdapter;

using System.Threading;


using System.Xml;

// Added for Logging
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Utility.LoggingService;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
	/// <summary>
	/// Loads an assay workbook and converts it into the assay xml document.
	/// </summary>
	public class BPLoadAndParse
	{
		private XlsFile xls;

		private int XF = -1; //Index of the extended format of the selected cell.
		private ExternalAssayProcessor extAssayProc;
		private XmlDocument doc;

        public BPLoadAndParse(ExternalAssayProcessor xAP)
		{
			this.extAssayProc = xAP;
		}

		public void ProcessFile( string ifName, ref XmlDocument ofName )
		{
			xls = null;

			try
			{
				// The first sheet holds the header, light-end, yield and whole-crude tables, so it
				// is made active straight after opening.
				xls = new XlsFile(ifName);
				xls.ActiveSheet = 1;
			}
			catch(System.Runtime.InteropServices.COMException)
			{
				// A COMException on open is retried. Each retry only yields the thread and does
				// not sleep, so there are at most five attempts in total: the first one plus four
				// retries. After the fourth failed retry the message is shown and the exception is
				// rethrown.
				int loads = 0;
				bool loadAgain = true;
				while (loadAgain)
				{
					System.Threading.Thread.Yield();
					try
					{
						xls = new XlsFile(ifName);
						xls.ActiveSheet = 1;
						loadAgain = false;
					}
					catch (System.Runtime.InteropServices.COMException comEx1)
					{
						loadAgain = true;
						loads++;

						if (loads > 3)
						{
							BelneLia.TorroRex.Utility.VALVARIAMessageService.HandleMessage(comEx1.Message);
							throw new System.Runtime.InteropServices.COMException(comEx1.Message);
						}
					}
				}
			}

            // The caller's document is filled in place. Whatever it held before is replaced by the
            // template below.
            doc = ofName;

			// The template fixes the Crude attributes that the header scan later overwrites by
			// name. Every attribute looked up through cNodeAttr must exist here, or the lookup
			// returns null.
			doc.LoadXml(@"<Crudes><Crude Country="""" AssayID="""" Name="""" SampleDate="""" TradedName=""""><InputOptionInfo AssayType=""BulkAndDistillation""> " +
				@"</InputOptionInfo><Cut> </Cut></Crude></Crudes>");

			XmlElement root = doc.DocumentElement;

			int genrow = 0;
			int gencol = 0;
			int genstop = 0;
			int propcol = 0;

			XmlNode cNode;
			XmlAttributeCollection cNodeAttr;

			#region // header info table
			// This scans rows 1-49 and columns 1-24 until all four markers have been seen. If a
			// marker text appears more than once before the scan stops, the later cell wins.
			for (int i = 1; i < 50 && (genrow <= 0 || gencol <= 0 || genstop <= 0 || propcol <= 0); i++)
			{
				for (int k = 1; k < 25 && (genrow <= 0 || gencol <= 0 || genstop <= 0 || propcol <= 0); k++)
				{
					string cellText = "";

					if ( xls.GetCellValue( i, k) != null )
					{
						cellText = xls.GetCellValue(i, k).ToString().ToUpperInvariant();

						if (cellText.Contains("SOURCE OF SAMPLE"))
						{
							genrow = i;
							gencol = k;
						}

                        if (cellText.Contains("CRUDE DATA") || cellText.Contains("HYDROCARBON"))
						{
							genstop = k;
						}

                        if (cellText.Contains("ASSAY SUMMARY"))
						{
                            propcol = k;
						}
				}
			}
			}

			// IF ADD NEW WORKSHEETS TO TABLE 1
			// THOSE ODD SHEETS WITH DIFFERENT FORMATS WILL ALL GET CAUGHT BY THIS LOGIC AND BAD FILES WILL GET
			// WRITTEN

			// TO PREVENT THE ABOVE AND TO MAKE SURE THAT THE DOC IS COMPLETELY EMPTY
			// CONSIDER DONE WITH THE CONVERSION IF EITHER OF THE FOUR CONDITIONS ARE NOT MET ABOVE
			// CONDITIONS PROVE THE FORMAT COHERENCE

			if ( genrow == 0 || gencol == 0 || genstop == 0 || propcol == 0 )
			{
				// An emptied document is the signal that this workbook is not in the expected
				// layout and that nothing was converted.
				doc.RemoveAll();
				return;
			}

			#endregion

			int count = 0;
			int maxRow = 0;
			XmlNode n;

			cNode = root.SelectSingleNode("Crude");
			cNodeAttr = cNode.Attributes;

			#region // header info initialization

			// quick check prior to loading header info into xml header tag...
			// should be at least three Nulls in a row to break on...

			for ( int k = genrow + 1; k < 100 && count <=3; k++)
			{
				// Labels sit in the "SOURCE OF SAMPLE" column and their values sit one column to
				// the right. The loop ends after four consecutive rows that lack either cell, or
				// at row 99.
				int l = gencol;
				string lcopy = "";
				string rcopy = "";

				if ( xls.GetCellValue( k, l ) != null && xls.GetCellValue( k, l + 1 ) != null )
				{
					count = 0;
					lcopy = xls.GetCellValue(k, l).ToString().ToUpperInvariant();
					rcopy = xls.GetCellValue(k, l + 1).ToString();

					if (lcopy.Contains("REFERENCE"))
					{
						cNodeAttr["AssayID"].Value = rcopy;
					}
					else if (lcopy.Contains("CRUDE NAME") || lcopy.Contains("NAME:") || lcopy.Contains("FIELD"))
					{
						cNodeAttr["Name"].Value = rcopy;
					}
					else if (lcopy.Contains("ORIGIN"))
					{
						cNodeAttr["Country"].Value = rcopy;
					}
					else if (lcopy.Contains("SAMPLE DATE"))
					{
						double serialDate;

						if (Double.TryParse(rcopy, out serialDate))
						{
							// The cell holds a spreadsheet serial date. For example, 44000 becomes
							// a date in 2020, formatted as a short date in the current culture.
							// Text that does not parse as a number is left blank.
							cNodeAttr["SampleDate"].Value = DateTime.FromOADate(serialDate).ToShortDateString();
						}
					}
				}
				else
				{
					// increment the null count...

					count++;
				}

				if (k > maxRow)
				{
					maxRow = k;
				}
			}

			extAssayProc.UpdateParsingProgress(10);
			extAssayProc.LogFile.AddLine("converted assay general info...");
			#endregion
			#region // light ends table import

			count = 0;
			String attrName = "";
			String attrVal = "";
			XmlNode node2;

			// This element is appended before the loop fills it, so components are added as
			// children of a node that is already in the tree.
			n = AppendAttr("BulkLightEndInfo", new string[] { "LightEndPercentage", "InputLightEnds", "CompBasis" }, new string[] {"", "True", "wt %"});

			cNode.AppendChild(n);

			for (int k = genrow + 1; k < 100 && count <= 3; k++)
			{
				bool nextRight = false;
				String leftCopy = "";
				String leftCopy2 = "";
				String rightCopy = "";

				// Columns genstop up to propcol-1 are scanned. The first holds the name, unit
				// cells (WT, PPM, %) are appended to the name, and the first other non-empty cell
				// is taken as the value, which stops the scan.
				for (int l = genstop; l < propcol && !nextRight; l++)
				{
					// first column holds the component name...

					if (l == genstop && xls.GetCellValue(k, l) != null)
					{
						leftCopy = xls.GetCellValue(k, l).ToString().Trim();
					}
					else if (xls.GetCellValue(k, l) != null)
					{
						// check heading... if it has a percentage sign, it's the heading column... if not
						// the mass percentage...

						string copy = xls.GetCellValue(k, l).ToString().Trim().ToUpperInvariant();

						if (copy.Contains("WT") || copy.Contains("PPM") || copy.Contains("%"))
						{
							leftCopy2 = xls.GetCellValue(k, l).ToString().Trim();
							leftCopy = leftCopy + "  " + leftCopy2;
						}
						else
						{
							rightCopy = xls.GetCellValue(k, l).ToString().Trim();

							if (rightCopy.Contains("<"))
							{
								rightCopy = rightCopy.Replace("<", "").Trim();

								rightCopy = (Convert.ToDouble(rightCopy) * 0.99).ToString();
							}

							if (rightCopy != "")
							{
								nextRight = true;
							}
						}
					}
				}

				if (leftCopy != "" && rightCopy != "" && rightCopy != "-")
				{
					count = 0;

					// The gravity row is not written as a component. It is kept in
					// attrName/attrVal for the whole-crude BulkProperty section, named "Gravity"
					// as in the property columns, since a label such as "API Gravity" cannot name
					// an element.
					if (leftCopy.Contains("Gravity"))
					{
						// grab the matching right hand value

						attrName = "Gravity";
						attrVal = rightCopy;
					}
					else
					{

						// These positions are taken on the combined name-plus-unit text before any
						// trimming. The name is then cut at the first "%" or "PPM", in any case.
						int percentIndex = leftCopy.IndexOf(@"%");
						int ppmIndex = leftCopy.ToUpperInvariant().IndexOf(@"PPM");
						int spaceIndex = leftCopy.IndexOf(@" ");

						if (percentIndex >= 0)
						{
							leftCopy = leftCopy.Substring(0, percentIndex).Trim();
						}

						if (ppmIndex >= 0)
						{
							leftCopy = leftCopy.Substring(0, ppmIndex).Trim();

							double ppm;
							
							if (Double.TryParse(rightCopy, out ppm))
							{
								// ppm is converted to wt % to match CompBasis. For example, 250
								// ppm becomes 0.025.
								rightCopy = (ppm / 10000).ToString();
							}
						}

						// A name that starts with a space is skipped and no component is written
						// for it.
						if (spaceIndex == 0)
						{
							continue;
						}

						if (leftCopy.Contains(@"H2S"))
						{
							leftCopy = "Hydrogen-Sulfide";
						}

						node2 = AppendAttr("Component", new string[] { "Value", "Label" }, new string[] { rightCopy, leftCopy });
						n.AppendChild(node2);
					}
				}
				else if (leftCopy == "" && rightCopy == "")
				{
					// if left copy hasn't found anyting for 3 straight rows...

					count++;
				}

				if (k > maxRow)
				{
					maxRow = k;
				}
			}
			extAssayProc.LogFile.AddLine("converted assay light ends info...");

			#endregion
			#region // gravity for the crude oil assay cut info

			int l1 = 0;  // this should be the crude load refrence index
			int l2 = 0;
			int cutCt = 0;
			int dist2 = 0;

			int newStart = 0;
			int newEnd = 0;

			// find the start of the yield table and the crude gravity...
			for (int k = genrow + 3; k < 26; k++)
			{
				if (xls.GetCellValue(k, propcol) != null)
				{
					if (xls.GetCellValue(k, propcol).ToString().Contains("Total") || xls.GetCellValue(k, propcol).ToString().Contains("Yield on Crude"))
					{
						l2 = k;
						l1 = propcol;
						break;
					}
				}

				if (xls.GetCellValue(k, propcol) != null && xls.GetCellValue(k, propcol).ToString().Contains("Gravity"))
				{
					bool nextRight = false;
					string leftCopy = "";
					string rightCopy = "";

					for (int l = propcol; l < 17 && !nextRight; l++)
					{
						if (l == propcol && xls.GetCellValue(k, propcol) != null)
						{
							leftCopy = xls.GetCellValue(k, l).ToString();
						}
						else if (l > propcol && xls.GetCellValue(k, l) != null && rightCopy == "")
						{
							rightCopy = xls.GetCellValue(k, l).ToString();

							if (rightCopy != "")
							{
								nextRight = true;
							}
						}

						if (leftCopy.Contains("Gravity") && nextRight)
						{
							attrName = "Gravity";
							attrVal = rightCopy;
							break;
						}
					}
				}
			}

			// yields on crude, wt % and vol % per cut point...
			for (int k = l2; k < 26; k++)
			{
				bool nextRight = false;
				string cutPt = "";
				string wtCopy = "";
				string volCopy = "";

				// In each row the property-column cell is the cut label, the next non-empty cell
				// is wt % and the one after it is vol %. Scanning stops at column 16.
				for (int l = l1; l < 17 && !nextRight; l++)
				{
					if (l == propcol && xls.GetCellValue(k, l) != null)
					{
						cutPt = xls.GetCellValue(k, l).ToString();

						// A label containing "Volume" or "across" ends the scan of that row with
						// no value taken.
						if (cutPt.Contains("Volume") || cutPt.Contains("across"))
						{
							break;
						}

						continue;
					}

					if (l > propcol && xls.GetCellValue(k, l) != null && wtCopy == "")
					{
						wtCopy = xls.GetCellValue(k, l).ToString();
					}
					else if (l > propcol && xls.GetCellValue(k, l) != null && wtCopy != "")
					{
						volCopy = xls.GetCellValue(k, l).ToString();

						if (wtCopy != "" && volCopy != "")
						{
							nextRight = true;
						}
					}
				}

				if (nextRight)
				{
					// Only the upper cut point is kept. For example, "C5 to 95°C" becomes "95°C",
					// and the unit stripping below then gives "95".
					if (cutPt.Contains(" to "))
					{
						int index = cutPt.IndexOf(" to ");
						cutPt = cutPt.Substring(index + 3, cutPt.Length - index - 3).Trim();
					}

					if (cutPt.Contains("°"))
					{
						int index = cutPt.IndexOf('°');
						cutPt = cutPt.Substring(0, index).Trim();
					}
					else if (cutPt.Contains("C"))
					{
						int index = cutPt.IndexOf("C");
						cutPt = cutPt.Substring(0, index).Trim();
					}

					// The whole-crude yields go to Dist1 (wt %) and Dist2 (vol %). The increment
					// below moves the later distillation sheet to Dist3 and Dist4.
					DistNodeGen(cNode, dist2 + 1, "wt %", cutPt, wtCopy);
					DistNodeGen(cNode, dist2 + 2, "vol %", cutPt, volCopy);
				}
			}

			dist2 = dist2 + 2;
			extAssayProc.UpdateParsingProgress(25);

			// genrow is reset because both format finders only search while genrow is 0 or less.
			genrow = 0;

			bool isFormat1 = false, isFormat2 = false;

			//Format 1 and 2 family.
			isFormat1 = FindFormat1GenRowForCutData(xls.ActiveSheet, gencol, ref genrow);

			//Format 3 family.
			if (!isFormat1)
			{
				isFormat2 = FindFormat2GenRowForCutData(xls.ActiveSheet, gencol, ref genrow);
			}

			if (isFormat1)
			{
				Format1DetailedCutInfoLoc(xls.ActiveSheet, gencol, ref genrow, ref newStart, ref newEnd);
				CutsParser(xls.ActiveSheet, ref cutCt, genrow, gencol, newStart, newEnd);
			}
			else if (isFormat2)
			{
				// Format 2 labels are read from column 2 regardless of where the header was found.
				gencol = 2;
				Format2DetailedCutInfoLoc(xls.ActiveSheet, gencol, ref genrow, ref newStart, ref newEnd);
				CutsParser2(xls.ActiveSheet, ref cutCt, genrow, gencol, newStart, newEnd);
			}
			extAssayProc.LogFile.AddLine("converted assay cut properties info...");

			#endregion
			#region // whole crude properties table
			n = doc.CreateNode("element", @"BulkProperty", "");
			cNode.AppendChild(n);

			if (attrName != "" && attrVal != "")
			{
				#region // first add the API... other properties could be here...

				attrName = attrName.Replace('°', ' ');

                string gravityUnit = "";
				string gravityParamValue = "";
				string gravityParamUnit = "";

                node2 = AppendAttr(attrName, new string[] { "Value", "Unit", "ParameterValue", "ParameterUnit" }, new string[] { attrVal, gravityUnit, gravityParamValue, gravityParamUnit });

				n.AppendChild(node2);

				#endregion
			}

			for (int k = genrow + 1; k < 100; k++ )
			{
				string leftCopy = "";
				string rightCopy = "";
				string valueUnit = "";
				string paramunit = "";
				string paramval = "";

                object valueCell = null;

                // The value sits two columns right of the label in format 1 and one column right
                // in format 2. If neither format was found, no row yields a value.
                if (isFormat1)
                {
                    valueCell = xls.GetCellValue(k, gencol + 2);
                }
                else if (isFormat2)
                {
                    valueCell = xls.GetCellValue(k, gencol + 1);
                }
				

				if (xls.GetCellValue(k, gencol) != null && valueCell != null)
				{
					leftCopy = xls.GetCellValue(k, gencol).ToString().Trim();

                    rightCopy = valueCell.ToString().Trim();
                    rightCopy = rightCopy.Replace("(C)", "").Trim();

					// takes care of <0.01 wt% and such, just shifts it down 1% so that the database will take in the values.

					if (rightCopy.Contains("<"))
					{
						rightCopy = rightCopy.Replace("<", "").Trim();
						rightCopy = (Convert.ToDouble(rightCopy) * 0.99).ToString(); // 1%
					}
				}

				// A label containing "BP Oil" or "=" marks the end of the table. Such rows are
				// never written and they stop the loop.
				if (leftCopy != "" && rightCopy != "" && rightCopy != "-" && !(leftCopy.Contains("BP Oil") || leftCopy.Contains("=")))
				{
					// here make adjustments for particular renamings in the
					// cut name tag..

					UnitFixUp(ref leftCopy, ref valueUnit);

					// based on the unitfixup results, then process the attribute name
					// this will send the attribute cut name, value and unit to proper layout
					PropFixUp(ref leftCopy, ref paramunit, ref paramval);
					node2 = AppendAttr(leftCopy, new string[] { "Value", "Unit", "ParameterValue", "ParameterUnit" }, new string[] { rightCopy, valueUnit, paramval, paramunit });

					n.AppendChild(node2);
				}
				else if (leftCopy.Contains("BP Oil") || leftCopy.Contains("="))
				{
					break;
				}
			}
			extAssayProc.UpdateParsingProgress(50);
			extAssayProc.LogFile.AddLine("converted assay whole crude properties info...");

			#endregion
			#region // residue cut properties table

			genrow = 0;
			l2 = 1;
			int pc1 = 0;
			int ps1 = 0;

			// With three or more sheets, residue cuts are read from sheet 2 and distillation from
			// sheet 3. With exactly two sheets, both come from sheet 2, with labels in column 2.
			// With one sheet this whole section is skipped.
			if (xls.SheetCount >= 2)
			{
				if (xls.SheetCount >= 3)
				{
					xls.ActiveSheet = 3;
				}
				else
				{
					l2 = 2;
					ps1 = (l2 + 3);
				}

				// set first worksheet
				xls.ActiveSheet = 2;

				// Format 2 workbooks get no residue cut parsing from this sheet.
				if ( !isFormat2 )
				{
					isFormat1 = FindFormat1GenRowForCutData(xls.ActiveSheet, l2, ref genrow);

					Format1DetailedCutInfoLoc(xls.ActiveSheet, l2, ref genrow, ref pc1, ref ps1);
					// cutCt already counts the first sheet's cuts, so residue cut columns continue
					// the P numbering after them.
					CutsParser(xls.ActiveSheet, ref cutCt, genrow, l2, pc1, ps1);
				}

				extAssayProc.UpdateParsingProgress(70);
				extAssayProc.LogFile.AddLine("converted assay residue cut properties info...");

				count = 0;

				// With exactly two sheets the distillation labels stay in column 2.
				if (isFormat1 && xls.SheetCount >= 3)
				{
					l2 = 1;
				}
				else if (isFormat2)
				{
					l2 = 2;
				}

				if (xls.SheetCount >= 3)
				{
					xls.ActiveSheet = 3;
				}
				else
				{
					xls.ActiveSheet = 2;

					for (int k = 1; k < 65 && count <= 0; k++)
					{
						if ( xls.GetCellValue(k, l2) != null )
						{
							if (xls.GetCellValue(k, l2).ToString().Trim().Contains("TBP Cut point"))
							{
								count = k;
							}
						}
					}
				}

				// whole crude and distillation cuts... can have quite a lot...
				int toff2 = 0;
				int[] totFmt2 = new int[10];

				// Each distillation block starts at a "TBP Cut point" row whose next row is "Total
				// distillate". Only ten starts fit in the array, and an eleventh throws
				// IndexOutOfRangeException.
				for (int k = 1; k < 105; k++)
				{
					String col1 = "";

					if (xls.GetCellValue(k, l2) != null && xls.GetCellValue(k + 1, l2) != null)
					{
						String lh1 = xls.GetCellValue(k, l2).ToString();
						col1 = xls.GetCellValue(k + 1, l2).ToString();

						if (lh1.Contains("TBP Cut point") && col1.Contains("Total distillate"))
						{
							totFmt2[toff2] = k;
							toff2 = toff2 + 1;
						}
					}
				}

				// RESIZE THE 10 WIDE ARRAY USING USING TOFF2
				// TOTFMT IS THE BASIS FOR THE LOOP STARTER BELOW

				System.Array.Resize<int>(ref totFmt2, toff2);

				for (int j = 0; j < totFmt2.Length; j++)
				{
					count = totFmt2[j];

					// Each column from l2+1 to 11 is one cut. The block's first row gives the
					// label, and the next two non-empty cells within four rows give wt % and vol
					// %.
					for (int k = l2 + 1; k < 12; k++)
					{
						bool nxt1 = false;

						String leftCopy = "";
						String rgtCopy = "";
						String rgtCopy2 = "";

						for (int l = count; ( l < count + 4 ) && !nxt1; l++)
						{
							if (l == count && xls.GetCellValue(l, k) != null)
							{
								leftCopy = xls.GetCellValue(l, k).ToString();
							}
							else if ( l > count && xls.GetCellValue(l, k) != null && rgtCopy == "" )
							{
								rgtCopy = xls.GetCellValue(l, k).ToString();
							}
							else if ( l > count && xls.GetCellValue(l, k) != null && rgtCopy != "" )
							{
								rgtCopy2 = xls.GetCellValue(l, k).ToString();
								
								if (rgtCopy != "" && rgtCopy2 != "")
								{
									nxt1 = true;
								}
							}
						}

						if (leftCopy != "" && rgtCopy != "" && rgtCopy2 != "")
						{
							DistNodeGen(cNode, dist2 + 1, "wt %", leftCopy, rgtCopy);
							DistNodeGen(cNode, dist2 + 2, "vol %", leftCopy, rgtCopy2);
						}
					}
				}

				dist2 = dist2 + 2;
			}
			#endregion

			extAssayProc.UpdateParsingProgress(90);
			extAssayProc.LogFile.AddLine("converted assay distillation info...");

			#region // add the xml version declaration... make that sucker proper...

			// The declaration is inserted ahead of the root so that it becomes the first node of
			// the document.
			XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "WINDOWS-1252", "yes");

			doc.InsertBefore(decl, root);

			#endregion
			
			extAssayProc.UpdateParsingProgress(100);
		}

		/// <summary>
		/// This writes one element per property row under Cut, with one P{n} child per cut column.
		/// n is offset by cutInfoCt so that cuts from several sheets share one numbering. For
		/// example, six cuts on the first sheet use P0-P5, and the next sheet starts at P6. On
		/// return, cutInfoCt is advanced by the original column count.
		/// </summary>
		public void CutsParser(int sheetIndex, ref int cutInfoCt, int genrow, int gencol, int propColCt, int propColStart)
		{
			int ilevel = 0;
			int originalPropColCt = propColCt;

			for (int k = genrow; k < 100; k++)
			{
				string leftCopy = "";
				string valueUnit = "";
				string paramunit = "";
				string paramval = "";
				XmlNode node1, node2;

				XmlNode cutNodeRef = doc.DocumentElement.SelectSingleNode("Crude").SelectSingleNode("Cut");

				//Count the number of times this has been executed.
				if (xls.GetCellValue(sheetIndex, k, gencol, ref XF) != null)
				{
					leftCopy = xls.GetCellValue(sheetIndex, k, gencol, ref XF).ToString().Trim();

					if (leftCopy != "")
					{
						ilevel = ilevel + 1;
					}
				}

				if (leftCopy != "" && !(leftCopy.Contains("BP Oil") || leftCopy.Contains("=")))
				{
					// two functions here, one the append (rename) cut name field and grab unit along the way
					// have external unit variable equal to what fix returns...

					UnitFixUp(ref leftCopy, ref valueUnit);

					// based on the unitfixup results, then process the attribute name
					// this will send the attribute cut name, value and unit to proper layout
					PropFixUp(ref leftCopy, ref paramunit, ref paramval);

					// On the first non-blank label, the Cut element gets attributes
					// P{n}="Cut{n+1}" naming each column.
					if (ilevel == 1) // IBP... capitalized name...
					{
						for (int j = cutInfoCt; j < propColCt + cutInfoCt; j++)
						{
							// this will put P# attribute in the cut info index name... 

							XmlAttribute atName;
							atName = doc.CreateAttribute("P" + j.ToString());

							atName.Value = "Cut" + (j + 1).ToString();
							cutNodeRef.Attributes.Append(atName);
						}
					}

					// The header row holds the boiling ranges, which are split into matching IBP
					// and EBP entries.
					if (k == genrow)
					{
						// IBP first...
						node1 = CutPropNameCheck(cutNodeRef, "IBP", valueUnit, paramval, paramunit);
						XmlNode node3 = CutPropNameCheck(cutNodeRef, "EBP", valueUnit, paramval, paramunit);

						for (int j = 0; j < propColCt; j++)
						{
							string copy1 = "";
							string copy2 = "";

							BoilPtParser(sheetIndex, k, propColStart + j, ref copy1, ref copy2);

							node2 = doc.CreateNode("element", @"P" + (cutInfoCt + j).ToString(), "");
							XmlNode node4 = doc.CreateNode("element", @"P" + (cutInfoCt + j).ToString(), "");

							node2.InnerText = copy1;
							node1.AppendChild(node2);

							node4.InnerText = copy2;
							node3.AppendChild(node4);
						}
					}
					else
					{
						// disconnect node refer, for wt% and vol%...

						node1 = CutPropNameCheck(cutNodeRef, leftCopy, valueUnit, paramval, paramunit);

						for (int j = 0; j < propColCt; j++)
						{
							string copy1 = "";

							if (xls.GetCellValue(k, propColStart + j) != null)
							{
								copy1 = xls.GetCellValue(k, propColStart + j).ToString().Trim();

								// Apart from "-", values that carry markers are cleaned. "<"
								// values are lowered by 1% and ">" values raised by 1%. For
								// example, ">350" becomes 353.5.
								if (!copy1.Contains("Aromatics") && copy1 != "-")
								{

									// this is a big replace for all the crap...
									copy1 = copy1.Replace("(C)", "").Replace("*", "").Replace("'", "").Replace("(", "").Replace(")", "").Replace("+", "");

									if (copy1.Contains("<"))
									{
										copy1 = copy1.Replace("<", "").Trim();

										copy1 = (Convert.ToDouble(copy1) * 0.99).ToString();
									}

									if (copy1.Contains(">"))
									{
										copy1 = copy1.Replace(">", "").Trim();
										copy1 = (Convert.ToDouble(copy1) * 1.01).ToString();
									}

									node2 = doc.CreateNode("element", @"P" + (cutInfoCt + j).ToString(), "");
									node2.InnerText = copy1.Trim();
									node1.AppendChild(node2);
								}
								else if (copy1.Contains("Aromatics"))
								{
									// An "Aromatics" cell narrows the columns read for the later
									// rows of this call. The cutInfoCt advance still uses the
									// original count.
									propColCt = j;
								}
							}
						}
					}
				}
				else if (leftCopy.Contains("BP Oil") || leftCopy.Contains("="))
				{
					break;
				}
			}

			// The original count, originalPropColCt, is used here, so numbering for the next sheet is
			// unaffected by any narrowing.
			cutInfoCt = cutInfoCt + originalPropColCt;
		}

		public void CutsParser2(int sheetIndex, ref int cutInfoCt, int genrow, int gencol, int propColCt, int propColStart)
		{
			int ilevel = 0;
			int originalPropColCt = propColCt;

			for (int k = genrow; k < 100; k++)
			{
				string leftCopy = "";
				string valueUnit = "";
				string paramunit = "";
				string paramval = "";
				XmlNode node1, node2;

				XmlNode cutNodeRef = doc.DocumentElement.SelectSingleNode("Crude").SelectSingleNode("Cut");

				// In this layout the row after the header holds the end points, which the header
				// row has already consumed, so that row is skipped.
				if (k != (genrow + 1))
				{
					//Count the number of times this has been executed.
					if (xls.GetCellValue(sheetIndex, k, gencol, ref XF) != null)
					{
						leftCopy = xls.GetCellValue(sheetIndex, k, gencol, ref XF).ToString().Trim();

						if (leftCopy != "")
						{
							ilevel = ilevel + 1;
						}
					}

					if (leftCopy != "" && !(leftCopy.Contains("BP Oil") || leftCopy.Contains("=")))
					{
						// two functions here, one the append (rename) cut name field and grab unit along the way
						// have external unit variable equal to what fix returns...

						UnitFixUp(ref leftCopy, ref valueUnit);

						// based on the unitfixup results, then process the attribute name
						// this will send the attribute cut name, value and unit to proper layout
						PropFixUp(ref leftCopy, ref paramunit, ref paramval);

						if (ilevel == 1) // IBP... capitalized name...
						{
							for (int j = cutInfoCt; j < propColCt + cutInfoCt; j++)
							{
								// this will put P# attribute in the cut info index name... 

								XmlAttribute atName;
								atName = doc.CreateAttribute("P" + j.ToString());

								atName.Value = "Cut" + (j + 1).ToString();
								cutNodeRef.Attributes.Append(atName);
							}
						}

						if (k == genrow)
						{
							// IBP first...
							node1 = CutPropNameCheck(cutNodeRef, "IBP", valueUnit, paramval, paramunit);
							XmlNode node3 = CutPropNameCheck(cutNodeRef, "EBP", valueUnit, paramval, paramunit);

							// start and end points are in separate rows here...

							for (int j = 0; j < propColCt; j++)
							{
								string copy1 = "";
								string copy2 = "";

								copy1 = BoilPtParserSeperateCells(xls.ActiveSheet, k, propColStart + j);
								copy2 = BoilPtParserSeperateCells(xls.ActiveSheet, k + 1, propColStart + j);
								node2 = doc.CreateNode("element", @"P" + (cutInfoCt + j).ToString(), "");
								XmlNode node4 = doc.CreateNode("element", @"P" + (cutInfoCt + j).ToString(), "");

								node2.InnerText = copy1;
								node1.AppendChild(node2);

								node4.InnerText = copy2;
								node3.AppendChild(node4);
							}
						}
						else
						{
							// disconnect node refer, for wt% and vol%...

							node1 = CutPropNameCheck(cutNodeRef, leftCopy, valueUnit, paramval, paramunit);

							for (int j = 0; j < propColCt; j++)
							{
								string copy1 = "";

								if (xls.GetCellValue(k, propColStart + j) != null)
								{
									copy1 = xls.GetCellValue(k, propColStart + j).ToString().Trim();

									if (!copy1.Contains("Aromatics") && copy1 != "-")
									{
										// this is a big replace for all the crap...
										copy1 = copy1.Replace("(C)", "").Replace("*", "").Replace("'", "").Replace("(", "").Replace(")", "").Replace("+", "");

										if (copy1.Contains("<"))
										{
											copy1 = copy1.Replace("<", "").Trim();

											copy1 = (Convert.ToDouble(copy1) * 0.99).ToString();
										}

										if (copy1.Contains(">"))
										{
											copy1 = copy1.Replace(">", "").Trim();
											copy1 = (Convert.ToDouble(copy1) * 1.01).ToString();
										}

										node2 = doc.CreateNode("element", @"P" + (cutInfoCt + j).ToString(), "");
										node2.InnerText = copy1.Trim();
										node1.AppendChild(node2);
									}
									else if (copy1.Contains("Aromatics"))
									{
										propColCt = j;
									}
								}
							}
						}
					}
					else if (leftCopy.Contains("BP Oil") || leftCopy.Contains("="))
					{
						break;
					}
				}
			}

			cutInfoCt = cutInfoCt + originalPropColCt;
		}

		/// <summary>
		/// A range is split at its first dash. For example, "85.1-87.1" gives IBP "85.1" and EBP
		/// "87.1". A single value gives the literal EBP "EBP".
		/// </summary>
		public void BoilPtParser(int sheetindex, int row, int col, ref string IBP, ref string EBP)
		{
			// for a range such as 85.1-87.1, the start and end points are split on the dash...

			string t = xls.GetCellValue(sheetindex, row, col, ref XF).ToString().Trim();

			if (t.Contains("-"))
			{
				int index = t.IndexOf('-');

				IBP = t.Substring(0, index);
				EBP = t.Substring(index + 1, t.Length - index - 1);
			}
			else
			{
				IBP = t;
				EBP = "EBP";
			}

			EBP = EBP.Replace("*", "").Trim();
		}

		public string BoilPtParserSeperateCells(int sheetIndex, int row, int col)
		{
			string result = xls.GetCellValue(sheetIndex, row, col, ref XF).ToString().Trim();
			result = result.Replace("*", "").Trim();
			// "FBP" is renamed to "EBP" to match the element name used for end points.
			result = result.Replace("FBP", "EBP").Trim();
			return result;
		}

		/// <summary>
		/// This appends one DistPoint (cut point and yield) to the Cut named Dist{disCutCt},
		/// creating DistillationInput and that Cut on first use. Appending nodes that are already
		/// in the tree moves them to the end rather than duplicating them.
		/// </summary>
		public void DistNodeGen(XmlNode cNode, int disCutCt, string compBasis, string cutPt, string cutVal)
		{
			bool cutExists = false;
			XmlNode distInputNode;
			XmlNode distCutNode;
			XmlNode distPointNode;

			// check for distillationinput subtag...
			if (cNode.SelectSingleNode(@"DistillationInput") == null)
			{
				distInputNode = doc.CreateNode(@"element", @"DistillationInput", "");
			}
			else
			{
				distInputNode = cNode.SelectSingleNode(@"DistillationInput");
			}

			foreach (XmlNode childCut in distInputNode.ChildNodes)
			{
				// Every child here was created with a Name attribute, so this lookup finds one on
				// each.
				if (childCut.Attributes[@"Name"].Value == (@"Dist" + System.Convert.ToString(disCutCt)))
				{
					cutExists = true;
				} 
			}

			if ( cutExists ) 
			{
				String cutPath = @"DistillationInput/Cut[@Name = 'Dist" + System.Convert.ToString(disCutCt) + @"']";

				distCutNode = cNode.SelectSingleNode(cutPath);
			}
			else
			{
				distCutNode = AppendAttr(@"Cut", new string[] { @"Name", @"CompBasis", @"Method", @"FBP", @"IBP", @"Unit", @"TempUnit" }, 
					new string[] { @"Dist" + System.Convert.ToString(disCutCt), compBasis, @"TBP", @"FBP", @"IBP", @"%", @"C" });
			}

			distPointNode = AppendAttr(@"DistPoint", new string[] {@"Value", @"Yield"} , 
				new string[] {cutPt, cutVal} );

			distCutNode.AppendChild(distPointNode);
			distInputNode.AppendChild(distCutNode);
			cNode.AppendChild(distInputNode);
		}

		/// <summary>
		/// This returns the first child that matches on name, Unit and ParameterValue, so the same
		/// property at another temperature or unit gets its own element. ParameterUnit is not
		/// compared.
		/// </summary>
		public XmlNode CutPropNameCheck(XmlNode cutNode, string propName, string propUnit, string paramVal, string paramUnit)
		{
			bool found = false;
			XmlNode node = null;

			foreach (XmlNode tempNode in cutNode.ChildNodes)
			{
				// consider value unit also...

				if (tempNode.Name == propName && tempNode.Attributes[@"Unit"].Value == propUnit && tempNode.Attributes[@"ParameterValue"].Value == paramVal )
				{
					if (!found)
					{
						node = tempNode;
					}

					found = true;
				}
			}

			if (!found)
			{
				node = AppendAttr(propName, new string[] { @"ParameterUnit", @"ParameterValue", @"Unit" }, new string[] { paramUnit, paramVal, propUnit });
				cutNode.AppendChild(node);
			}

			return node;
		}

		/// <summary>
		/// genrow must be 0 on entry, because the search runs only while it is 0 or less. Rows 1-39
		/// of the label column are checked.
		/// </summary>
		public bool FindFormat1GenRowForCutData(int sheetIndex, int gencol, ref int genrow)
		{
			//Find for the start indicator of the format 1.
			//Search from the top left corner.
			for (int i = 1; i < 40 && genrow <= 0; i++)
			{
				if (xls.GetCellValue(sheetIndex, i, gencol, ref XF) != null)
				{
					if ((xls.GetCellValue(sheetIndex, i, gencol, ref XF).ToString().Trim().Contains("TBP cut point")) ||
						(xls.GetCellValue(sheetIndex, i, gencol, ref XF).ToString().Trim().Contains("TBP Cut point")))
					{
						genrow = i;
						break;
					}
				}
			}

			//Returns the result.
			if (genrow == 0)
			{
				return false;
			}
			return true;
		}

		public bool FindFormat2GenRowForCutData(int sheetIndex, int gencol, ref int genrow)
		{
			//Find for the start indicator of the format 2 and 3.
			//Search from the top left corner.
			for (int i = 1; i < 40 && genrow <= 0; i++)
			{
				if (xls.GetCellValue(sheetIndex, i, gencol, ref XF) != null)
				{
					if (xls.GetCellValue(sheetIndex, i, gencol, ref XF).ToString().Trim().ToUpperInvariant().Contains("START"))
					{
						genrow = i;
						break;
					}
				}
			}

			//Returns the result.
			if (genrow == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// This counts the non-empty header cells to the right of the label column, up to column
		/// 14, skipping "Total". Data starts after a "Total" column if there is one, otherwise
		/// right after the labels. Both ref values are added to, not reset.
		/// </summary>
		public void Format1DetailedCutInfoLoc(int sheetIndex, int gencol, ref int genrow, ref int propColCt, ref int propColStart)
		{
			for (int l = gencol + 1; l < 15; l++)
			{
				string lcopy = "";

				if (xls.GetCellValue(sheetIndex, genrow, l, ref XF) != null)
				{
					lcopy = xls.GetCellValue(sheetIndex, genrow, l, ref XF).ToString().Trim();
				}

				if (lcopy != "" && !lcopy.Contains("Total") && l > gencol + 1)
				{
					propColCt += 1;
				}
				else if (lcopy != "" && !lcopy.Contains("Total") && l == gencol + 1)
				{
					propColStart = l;
					propColCt += 1;
				}
				else if (lcopy.Contains("Total"))
				{
					propColStart = l + 1;
				}
			}
		}

		/// <summary>
		/// This is the same as the format 1 version, but it reads up to column 24 and skips "IBP"
		/// instead of "Total".
		/// </summary>
		public void Format2DetailedCutInfoLoc(int sheetIndex, int gencol, ref int genrow, ref int propColCt, ref int propColStart)
		{
			for (int l = gencol + 1; l < 25; l++)
			{
				string lcopy = "";

				if (xls.GetCellValue(sheetIndex, genrow, l, ref XF) != null)
				{
					lcopy = xls.GetCellValue(sheetIndex, genrow, l, ref XF).ToString().Trim();
				}

				if (lcopy != "" && !lcopy.Contains("IBP") && l > gencol + 1)
				{
					propColCt += 1;
				}
				else if (lcopy != "" && !lcopy.Contains("IBP") && l == gencol + 1)
				{
					propColStart = l;
					propColCt += 1;
				}
				else if (lcopy.Contains("IBP"))
				{
					propColStart = l + 1;
				}
			}
		}

		public void PropFixUp(ref string propName, ref string paramunit, ref string paramval)
		{
			int px1 = 0;

			// sometimes it's 'cSt @ 40°C, sometimes 50°C...
			if (propName.Contains(@"°") || propName.Contains(@"º"))
			{
				if (propName.Contains("API") && (propName.Contains("Start") || propName.Contains("End")))
				{
					propName = "TBPcutpoint";
				}
				else if (propName.Contains(@"at"))
				{
					if (propName.Contains(@"º"))
					{
						px1 = propName.IndexOf(@"º");
					}
					else if (propName.Contains(@"°"))
					{
						px1 = propName.IndexOf(@"°");
					}

					// The three characters before the degree sign are taken as the temperature.
					// For example, "Viscosity at 40°C" gives value "40", unit "C" and name
					// "Viscosity". A sign closer than three characters to the start throws.
					// Without " at ", as in "Kinematic viscosity 40°C", the name ends where the
					// temperature starts.
					paramval = propName.Substring(px1 - 3, 3).Trim();
					paramunit = propName.Substring(px1 + 1, 1);

					px1 = propName.Contains(@" at ") ? propName.IndexOf(@" at ") : px1 - 3;
					propName = propName.Substring(0, px1);
				}
				else
				{
					// A label made only of a temperature, such as "50°C", is treated as a
					// viscosity at that temperature.
					px1 = propName.IndexOf(@"°");
					paramval = propName.Substring(0, px1).Trim();
					paramunit = propName.Substring(px1 + 1, 1);

					propName = "Viscosity";
				}
			}
			else if (propName.Contains(@"Wax"))
			{
				propName = "Wax";
			}
			else if (propName.Contains(@"Yield"))
			{
				propName = "Yield";
			}
			else if (propName.Contains(@" at "))
			{
				px1 = propName.IndexOf(@" at ");
				int px2 = propName.IndexOf(@"C");
				// Two characters after " at " are the value, and the first "C" in the name is the
				// unit. For example, "Density at 15C" gives "15" and "C".
				paramval = propName.Substring(px1 + 4, 2);
				paramunit = propName.Substring(px2, 1);
				propName = propName.Substring(0, px1);
			}

			// take out any whitespaces...

			propName = propName.Replace(@"/", @"_");
			propName = propName.Replace(@" ", "");

			propName = propName.Trim();
		}

		/// <summary>
		/// This sets the unit from the first marker found in this order: cSt, ppm, ppb, %, "/", mm,
		/// index words, point. The name is cut just before the unit text. The order matters
		/// because, for example, "ppm" must win over a later "%".
		/// </summary>
		public void UnitFixUp(ref string propName, ref string unit)
		{
			propName = propName.Replace(@"#", "");
			propName = propName.Replace(@"*", "");
			propName = propName.Replace(@"(C)", "");
			propName = propName.Replace(@")", "");
			propName = propName.Replace(@"(", "");

			int index;

			if (propName.Contains(@"cSt"))
			{
				unit = "cSt";

				index = propName.IndexOf(@"cSt");

				propName = propName.Substring(0, index);

				if (propName.IndexOf(@"°") == -1 && propName.Contains(@"C"))
				{
					int indx = propName.IndexOf(@"C");

					// A degree sign is inserted before "C" so that PropFixUp recognises the label
					// as temperature-qualified. For example, "at 40C" becomes "at 40°C". A label
					// with no "C", such as "Viscosity cSt", is left as it is.
					propName = propName.Insert(indx, "°");
				}
			}
			else if (propName.Contains(@"ppm"))
			{
				unit = "ppmwt";

				index = propName.IndexOf(@"ppm");

				propName = propName.Substring(0, index);
			}
			else if (propName.Contains(@"ppb"))
			{
				unit = "ppbwt";

				index = propName.IndexOf(@"ppb");

				propName = propName.Substring(0, index);
			}
			else if (propName.Contains(@"%"))
			{
				if (propName.Contains(@"wt"))
				{
					unit = "wt %";
					propName = propName.Replace(@"% wt", "%wt");

					// A unit written the other way round, as in "wt %", is cut at "wt".
					index = propName.Contains(@"%wt") ? propName.IndexOf(@"%wt") : propName.IndexOf(@"wt");

					propName = propName.Substring(0, index);
				}
				else if (propName.Contains(@"vol"))
				{
					unit = "vol %";
					propName = propName.Replace(@"% vol", "%vol");

					index = propName.Contains(@"%vol") ? propName.IndexOf(@"%vol") : propName.IndexOf(@"vol");

					propName = propName.Substring(0, index);
				}
				else
				{
					// no mix of wt and vol here...

					unit = "%";

					index = propName.IndexOf(@"%");

					propName = propName.Substring(0, index);
				}
			}
			else if (propName.Contains(@"/") && !propName.Contains(@"ASTM"))
			{
				if (propName.Contains("kg"))
				{
					unit = "kg/liter";

					index = propName.IndexOf("kg/");

					propName = propName.Substring(0, index);

					if (propName.IndexOf(@"°") == -1 && propName.Contains(@"C"))
					{
						int indx = propName.IndexOf(@"C");

						propName = propName.Insert(indx, "°");
					}
				}
				else if (propName.Contains(@"lb"))
				{
					unit = "lb/1000bbl";

					index = propName.IndexOf(@"lb/");

					propName = propName.Substring(0, index);
				}
				else if (propName.Contains(@"mm"))
				{
					unit = "mm/10";

					index = propName.IndexOf("mm");

					propName = propName.Substring(0, index);
				}
				else
				{
					unit = "mg KOH/g";

					index = propName.IndexOf("mg");

					propName = propName.Substring(0, index);
				}
			}
			else if (propName.Contains(@"mm"))
			{
				unit = "mm";

				index = propName.IndexOf("mm");

				propName = propName.Substring(0, index);
			}
			else if (propName.Contains(@"Index") || propName.Contains(@"index") || propName.Contains(@"Number") || propName.Contains(@"Colour"))
			{
				unit = "";
			}
			else if (propName.Contains(@"point"))
			{
				unit = "C";
				index = propName.IndexOf("point");
				// The name is kept through "point" and the trailing text is dropped. For example,
				// "Pour point °C" becomes "Pour point".
				propName = propName.Substring(0, index + 5);
			}
			else if (propName.Contains(@"Point"))
			{
				unit = "C";
				index = propName.IndexOf("Point");
				propName = propName.Substring(0, index + 5);
			}
			// note this has to go last, the viscosities show up in two ways, ASTM and oC...
			else if (propName.Contains(@"°"))
			{
				unit = "cSt";
			}
			else if (propName.Contains(@"C"))
			{
				int ind = propName.IndexOf("C");
				propName = propName.Insert(ind, "°");
			}
		}

		/// <summary>
		/// The value array must be at least as long as the name array. Attributes are added in
		/// array order.
		/// </summary>
		public XmlNode AppendAttr(string nodeName, string[] attrName, string[] attrVal)
		{
			XmlNode newNode;
			newNode = doc.CreateNode(@"element", nodeName, "");

			for (int lopCt = 0; lopCt < attrName.Length; lopCt++)
			{
				XmlAttribute newAt;

				newAt = doc.CreateAttribute(attrName[lopCt]);
				newAt.Value = attrVal[lopCt];

				newNode.Attributes.Append(newAt);
			}

			return newNode;
		}
	}
}
