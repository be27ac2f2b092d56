/*
 * Imports a user-chosen CSV file into profiles in the host collection, one profile per data row.
 * ImportMedia checks every row and locates the header columns, then hands each data row to
 * ImportWork, which pads the disc list and sets the disc's location, slot and notes before saving.
 * ImportMyLinks collects each row's link as an XML element built by FormatLink, grouping them per
 * profile code in a sorted list, then writes each group into that profile's custom links in a
 * second pass. Both keep the progress form responsive by pumping the message loop, stop when the
 * cancel button's Tag becomes "cancel", and share DVDsNotFound, which is cleared at the start and
 * reported at the end.
 */
using Valsafen.DVDProfilerPlugin;
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Net.Sockets; 
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Management;
using System.Web;
using System.Windows.Forms;
using System.DirectoryServices;
using Microsoft.VisualBasic.FileIO;
using AxWMPLib;
using WMPLib;
using System.Xml.Serialization;

namespace LoadDVD
{
	public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo
	{
		/// <summary>
		/// Applies one CSV row to one profile, where idisc is the 1-based disc number. A code that
		/// can't be found is only appended to DVDsNotFound. Disc errors and save errors each raise
		/// a notification without stopping the caller's loop.
		/// </summary>
		internal void ImportWork(int idisc, string upcean, string verb, string slot, string notes)
		{
			IDVDInfo dvd = null;
            string diDescriptionSideA = "";
            string diDescriptionSideB = "";
            string diLabelSideA = "";
            string diLabelSideB = "";
            string diDiscIDSideA = "";
            string diDiscIDSideB = "";
            string diSlot = "";
            string diLocation = "";
            bool diDualLayeredSideA = false;
            bool diDualLayeredSideB = false;
			// The code is upper-cased before both the lookup and the not-found report, so both use
			// the same form.
			upcean = upcean.ToUpper();
			
			// A failed lookup is swallowed, which leaves dvd null, so the next check reports the
			// code as not found.
			try { DVDProfilerAPI.DVDByProfileID(out dvd, upcean, -1, -1); }
            catch { }
			
			// Nothing removes duplicates here, so a missing code that appears on three rows is
			// listed three times.
			if(dvd == null || dvd.GetProfileID() == null) { DVDsNotFound = DVDsNotFound + upcean + "\r\n"; return; }
            if (dvd.GetNotes() == null || dvd.GetNotes() == "")
            {
                dvd.SetNotes(notes);
            }
            else
            {
                // The new notes go on a new line after any existing notes. For example, existing
                // "old" and new "x" give "old\r\nx".
                dvd.SetNotes((dvd.GetNotes() + "\r\n" + notes).TrimStart());
            }
			
			// For example, idisc 3 on a profile with one disc gives discToAdd 2, so two discs are
			// appended. GetDiscCount is re-read on every pass, so "Main Feature" only goes to a
			// disc added while the profile has no discs yet.
			int discToAdd = idisc - dvd.GetDiscCount();
            int discCount = dvd.GetDiscCount();
            if (discToAdd > 0)
            {
                for (int id = 0; id < discToAdd; id++)
                {
                    if (dvd.GetDiscCount() == 0)
                    {
                        // diLocation is still empty at this point, so added discs start with no
                        // location; the CSV value is written in the block below.
                        dvd.AddDisc("Main Feature", "", "", "", "", "", false, false, diLocation, "");
                    }
                    else
                    {
                        dvd.AddDisc("Bonus Materials", "", "", "", "", "", false, false, diLocation, "");
                    }
                }
            }
			
			try
            {
                // All fields are read so that SetDiscByIndex can write them back unchanged, apart
                // from location, slot and an empty side-A label. Any exception here only raises a
                // notification, and the save below still runs.
                dvd.GetDiscByIndex(idisc - 1, out diDescriptionSideA, out diDescriptionSideB, out diLabelSideA, out diLabelSideB, out diDiscIDSideA, out diDiscIDSideB, out diDualLayeredSideA, out diDualLayeredSideB, out diLocation, out diSlot);
				// An empty CSV value keeps the disc's current value. The verb argument fills the
				// disc's location field and the slot argument fills its slot field.
				if(verb!="") diLocation = verb;
				if(slot!="") diSlot = slot;
                // A disc with no side-A label is given "Digital Media".
                if (diLabelSideA == "" | diLabelSideA == null) diLabelSideA = "Digital Media";
				dvd.SetDiscByIndex(idisc - 1, diDescriptionSideA, diDescriptionSideB, diLabelSideA, diLabelSideB, diDiscIDSideA, diDiscIDSideB, diDualLayeredSideA, diDualLayeredSideB, diLocation, diSlot);

            }
            catch (Exception ex) { DVDProfilerAPI.ShowNotification(ex.Message, "Error Updating Disc Information: " + upcean); }
            
            // Save DVD and Disk Info to database
			try
            {
                // The profile is saved first, then fetched again by its code, so the change
                // indicator and the flag are set on the freshly loaded object. An exception skips
                // the remaining steps for this profile only.
                DVDProfilerAPI.SaveDVDToCollection(dvd);

                DVDProfilerAPI.DVDByProfileID(out dvd, upcean, -1, -1);
                DVDProfilerAPI.ReloadCurrentDVD();

                dvd.SetChangesMadeIndicator(true);
                DVDProfilerAPI.FlagDVDByProfileID(upcean, true);
                DVDProfilerAPI.UpdateProfileInListDisplay(upcean);
            }
            catch (Exception ex) { DVDProfilerAPI.ShowNotification(ex.Message, "Error Saving DVD: " + upcean); }
            
		}
		
		/// <summary>
		/// Reads the whole file before touching any profile, so a bad header or a short row aborts
		/// the import with no changes. Each header must contain "upcean" or "profileID", "location"
		/// or "verb", "disc", "slot" and "notes", matched exactly and case-sensitively. Every data
		/// row then goes through ImportWork on the UI thread.
		/// </summary>
		internal void ImportMedia()
		{
			Bulk_Import BulkImportForm = new Bulk_Import();
			BackgroundWorker importworker = new BackgroundWorker();
			OpenFileDialog openFileDialog1 = new OpenFileDialog();

			openFileDialog1.FileName = "";
			openFileDialog1.Title = "Select CSV File";
			openFileDialog1.CheckFileExists = true;
			openFileDialog1.CheckPathExists = true;
			openFileDialog1.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
			
			// Keeps the selected profile's code so it can be reloaded and reselected after
			// RequeryDatabase at the end.
			string sCurrentUPC = dvdid.GetProfileID();
						
			// Cancelling the dialog returns before DVDsNotFound or any profile is touched.
			if (System.Windows.Forms.DialogResult.OK != openFileDialog1.ShowDialog()) { BulkImportForm.Close(); return; }
			DVDsNotFound = "";
			
			BulkImportForm = new Bulk_Import();
			BulkImportForm.CreateControl();
			BulkImportForm.Text = "Bulk Import of LoadDVD FilePaths From CSV";
			BulkImportForm.Show();
			
			importworker.DoWork -= new DoWorkEventHandler(importworker_DoWork);
			importworker.ProgressChanged -= new ProgressChangedEventHandler(importworker_ProgressChanged);
			importworker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(importworker_RunWorkerCompleted);
			
			importworker.DoWork += new DoWorkEventHandler(importworker_DoWork);
			importworker.ProgressChanged += new ProgressChangedEventHandler(importworker_ProgressChanged);
			importworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(importworker_RunWorkerCompleted);

			importworker.WorkerReportsProgress = true;
			importworker.WorkerSupportsCancellation = true;

			Stream FileContents = new MemoryStream(System.IO.File.ReadAllBytes(openFileDialog1.FileName));
            Stream FileContents2 = new MemoryStream(System.IO.File.ReadAllBytes(openFileDialog1.FileName));
			// The parser decodes with code page 1252, and the true argument lets a byte order mark
			// choose the encoding instead.
			TextFieldParser TFColl = new TextFieldParser(FileContents2, Encoding.GetEncoding(1252), true);
			int rowCount = 0;
			TFColl.TextFieldType = FieldType.Delimited;
			TFColl.SetDelimiters(",");
			TFColl.HasFieldsEnclosedInQuotes = true;
			ArrayList arrList = new ArrayList();
            int colUpc = 0;
			int colDisc = 0;
			int colLocation = 0;
			int colSlot = 0;
			int colNotes = 0;
			
			try
			{
				while (!TFColl.EndOfData)
				{
					
					ArrayList rowArray = new ArrayList();
					rowArray.AddRange(TFColl.ReadFields());
					
					// The check covers every row, header included, so one short row anywhere stops
					// the import before any profile changes.
					if(rowArray.Count < 5) throw new Exception("Too few feilds.");	
					// Only the first stored row is treated as the header. When both "upcean" and
					// "profileID" are present, "upcean" wins.
					if(arrList.Count == 0)
					{
						if(rowArray.IndexOf("upcean") < 0)
						{
							if(rowArray.IndexOf("profileID") < 0)
							{
								throw new Exception("profileID not found.");
							}
							colUpc = rowArray.IndexOf("profileID");
						}
						else
						{
							colUpc = rowArray.IndexOf("upcean");
						}
						if (rowArray.IndexOf("location") >= 0)
						{
							// set colLocation to be the column index of location
							colLocation = rowArray.IndexOf("location");
						}
						else
						{
							if (rowArray.IndexOf("verb") >= 0)
							{
								//Legacy support - fall back to the verb column.
								colLocation = rowArray.IndexOf("verb");
							}
							else
							{
							    throw new Exception("location value not found.");
							}
						}
						if(rowArray.IndexOf("disc")<0) throw new Exception("disc not found.");
						if(rowArray.IndexOf("slot")<0) throw new Exception("slot not found.");
						if(rowArray.IndexOf("notes")<0) throw new Exception("notes not found.");
						colDisc = rowArray.IndexOf("disc");
						colSlot = rowArray.IndexOf("slot"); 
						colNotes = rowArray.IndexOf("notes");
					}	
					arrList.Add(rowArray);
					rowCount++;

				}
				TFColl.Close();
				// An empty file closes quietly. A file with only a header skips the loop below and
				// reports Finished.
				if(rowCount==0) { BulkImportForm.Close(); return; }
			}
			catch (Exception ex)
			{ 
				MessageBox.Show(ex.Message, "Error Reading CSV File."); 
				BulkImportForm.Close(); 
				return;
			}
				
			BulkImportForm.progressBar1.Value = 0;

			try
			{			
				// Starts at 1 to skip the header. Progress example: 11 stored rows, so at i = 5
				// the bar shows 100 * 5 / 11 = 45.
				for (int i=1; i < arrList.Count; i++ )
				{
					string[] rowCells = new string[((ArrayList)arrList[i]).Count];
					((ArrayList)arrList[i]).CopyTo(rowCells,0);
					int iDisc = 0;
					// Removes a leading apostrophe, then a surrounding quote, from the code cell.
					if(rowCells[colUpc].StartsWith("'", StringComparison.Ordinal)) rowCells[colUpc] = rowCells[colUpc].Substring(1);
					if(rowCells[colUpc].StartsWith("\"", StringComparison.Ordinal)) rowCells[colUpc] = rowCells[colUpc].Substring(1);
					if(rowCells[colUpc].EndsWith("\"", StringComparison.Ordinal)) rowCells[colUpc] = rowCells[colUpc].Substring(0, rowCells[colUpc].Length - 1);
					
					string sUpc = rowCells[colUpc];
					string sDisc = rowCells[colDisc];
					// Location and slot lose every single and double quote anywhere in the text.
					// Notes only lose one leading and one trailing double quote.
					string sLocation = rowCells[colLocation].Replace("'", "").Replace("\"", "");
					string sSlot = rowCells[colSlot].Replace("'","").Replace("\"","");
					if(rowCells[colNotes].StartsWith("\"", StringComparison.Ordinal)) rowCells[colNotes] = rowCells[colNotes].Substring(1);
					if(rowCells[colNotes].EndsWith("\"", StringComparison.Ordinal)) rowCells[colNotes] = rowCells[colNotes].Substring(0, rowCells[colNotes].Length - 1);
					string sNotes = rowCells[colNotes];
					// A non-numeric disc cell falls back to disc 1 with a notification, and the
					// row is still imported.
					if(!int.TryParse(sDisc, out iDisc)) //fail
					{
						DVDProfilerAPI.ShowNotification("Disc not numeric - setting to '1': " + sUpc, "Error");
						sDisc = "01";
						iDisc = 1;
					}	
			
					// The location column value goes into ImportWork's verb parameter.
					ImportWork(iDisc, sUpc, sLocation, sSlot, sNotes);
			
					System.Windows.Forms.Application.DoEvents();
					BulkImportForm.progressBar1.Value = (100 * i / arrList.Count);

                    //check for cancel
					if ((String)BulkImportForm.cancel.Tag == "cancel")
					{ 
						break;
					}
				}
				BulkImportForm.Close();
				System.Windows.Forms.Application.DoEvents();
				// The form is already closed, but its cancel Tag is still read to pick the final
				// message.
				if ((String)BulkImportForm.cancel.Tag == "cancel")
				{ 
					DVDProfilerAPI.ShowNotification("Operation Cancelled by User.", "Stopped.");
				}
				else
				{
					if(DVDsNotFound=="") 
						DVDProfilerAPI.ShowNotification("Finished", "Bulk Import Complete.");
					else
						MessageBox.Show("Finished - UPCs Not Found:\r\n--------------------------------\r\n" + DVDsNotFound, "Bulk Import Complete.");
				}
				
				// Refreshes the host's data, then reloads and reselects the profile that was
				// current before the import.
				DVDProfilerAPI.RequeryDatabase();
				DVDProfilerAPI.DVDByProfileID(out dvdid, sCurrentUPC, -1, -1);
			DVDProfilerAPI.SelectDVDByProfileID(sCurrentUPC);
			}
			catch (Exception ex) 
			{ 
				// For example, a data row with fewer fields than the highest header column index
				// ends up here. This path skips the requery and reselection done after a normal
				// finish.
				if ((String)BulkImportForm.cancel.Tag == "cancel")
				{ 
					DVDProfilerAPI.ShowNotification("Operation Cancelled by User.", "Stopped.");
				}
				else
				{
					DVDProfilerAPI.ShowNotification(ex.Message, "Error Reading CSV File."); 
				}
				
				BulkImportForm.Close(); 
				return;
			}
			BulkImportForm.Close();

		}

		/// <summary>
		/// Appends one &lt;L .../&gt; element to link rather than replacing it, so repeated calls
		/// build a sequence. url and desc are inserted as given; the caller strips double quotes
		/// and has already escaped &amp;, &lt; and &gt;. Example: url "u", desc "d", empty cat and
		/// use give &lt;L URL="u" D="d" C="0" U="0" /&gt;.
		/// </summary>
		internal void FormatLink(ref string link, string desc, string url, string cat, string use)
		{
			//Original Format:
			// <L URL="http://www.amazon.com" D="Amazon.com" C="0"/>
			
			link += "<L URL=\"" + url + "\" D=\"" + desc + "\" C=";
			// Only the first two letters of cat matter, in any case, and an empty cat counts as
			// "N". For example "OF" gives "1", "OT" gives "8", a lone "O" gives "1", "RA" gives
			// "5", "RE" or a lone "R" gives "4", "GA" gives "7", and "GE" or a lone "G" gives "6".
			// Other letters give "3".
			string iCat = cat.Length > 0 ? cat.Substring(0,1).ToUpper() : "N";
			switch (iCat)
			{
				case "N":
				link += "\"0\" ";
				break;
				case "O":
				if(cat.Length > 1)
				{
					if (cat.Substring(1, 1).ToUpper() == "F")
					{
						link += "\"1\" ";
					}
					else if (cat.Substring(1, 1).ToUpper() == "T")
					{
						link += "\"8\" ";
					}
					else
					{
						link += "\"3\" ";
					}
				}
				else
				{
					link += "\"1\" ";
				}
				break;
				case "F":
				link += "\"2\" ";
				break;
				case "T":
				link += "\"3\" ";	
				break;
				case "R":
				if(cat.Length > 1)
				{
					if (cat.Substring(1, 1).ToUpper() == "A")
					{
						link += "\"5\" ";
					}
					else
					{
						if (cat.Substring(1, 1).ToUpper() == "E")
						{
							link += "\"4\" ";
						}
						else
						{
							link += "\"3\" ";
						}
					}
				}
				else
				{
					link += "\"4\" ";
				}
				break;
				case "G":
				if(cat.Length > 1)
				{
					if (cat.Substring(1, 1).ToUpper() == "E")
					{
						link += "\"6\" ";
					}
					else
					{
						if (cat.Substring(1, 1).ToUpper() == "A")
						{
							link += "\"7\" ";
						}
						else
						{
							link += "\"3\" ";
						}
					}
				}
				else
				{
					link += "\"6\" ";
				}
				break;
				default:
				link += "\"3\" ";
				break;
			}
			// The first letter of use picks U: N, T, I, R and M give "0" to "4", and anything
			// else, including an empty string, gives "0".
			string iUse = use.Length > 0 ? use.Substring(0,1).ToUpper() : "N";
			link += "U=";
			switch (iUse)
			{
				case "N":
				link += "\"0\" ";
				break;
				case "T":
				link += "\"1\" ";
				break;
				case "I":
				link += "\"2\" ";
				break;
				case "R":
				link += "\"3\" ";
				break;
				case "M":
				link += "\"4\" ";
				break;
				default:
				link += "\"0\" ";
				break;
			}
			link += "/>";
		}
		
		/// <summary>
		/// Two passes. The first gathers the formatted links per profile code and records codes
		/// that can't be found. The second writes each profile's links, added to its existing links
		/// unless the clear-links box is checked, and saves that profile.
		/// </summary>
		internal void ImportMyLinks()
		{
			Bulk_Import BulkImportForm = new Bulk_Import();

			BackgroundWorker worker = new BackgroundWorker();
			
			OpenFileDialog openFileDialog1 = new OpenFileDialog();

			openFileDialog1.FileName = "";
			openFileDialog1.Title = "Select CSV File";
			openFileDialog1.CheckFileExists = true;
			openFileDialog1.CheckPathExists = true;
			openFileDialog1.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
			string sCurrentUPC = dvdid.GetProfileID();
		
			if (System.Windows.Forms.DialogResult.OK != openFileDialog1.ShowDialog()) { BulkImportForm.Close(); return; }
			DVDsNotFound = "";
			// Maps each upper-cased, dash-free code to the concatenated link elements from all of
			// its rows.
			SortedList mylinkit = new SortedList();
			
			BulkImportForm = new Bulk_Import();
			BulkImportForm.CreateControl();
			BulkImportForm.Text = "Import of My Links From CSV";
			BulkImportForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			BulkImportForm.cancel.Visible = true;
			BulkImportForm.start.Visible = true;
			BulkImportForm.clearlinks.Visible = true;
			
			BulkImportForm.start.Click -= new EventHandler(start_Click);
			BulkImportForm.start.Click += new EventHandler(start_Click);
			
			BulkImportForm.Show();
						
			// Spins the message loop on the UI thread until the start button's Tag is no longer
			// "pending", bringing the form forward on each pass.
			while(((string)BulkImportForm.start.Tag) == "pending") 
			{
				Application.DoEvents();
				BulkImportForm.BringToFront();
			}
			
			System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
			string fileContent = System.IO.File.ReadAllText(openFileDialog1.FileName,Encoding.GetEncoding(1252));
			// The & is replaced first so the entities added for < and > are not escaped again; for
			// example "a<b&c" becomes "a&#60;b&#38;c". This applies to the whole file, header and
			// codes included.
			fileContent = fileContent.Replace("&","&#38;").Replace("<","&#60;").Replace(">","&#62;");
			byte[] byteArray = asciiEncoding.GetBytes(fileContent);
			Stream FileContents = new MemoryStream(byteArray);
			TextFieldParser TFColl = new TextFieldParser(FileContents, Encoding.GetEncoding(1252), true);
			int rowCount = 0;
			TFColl.TextFieldType = FieldType.Delimited;
			TFColl.SetDelimiters(",");
			TFColl.HasFieldsEnclosedInQuotes = true;
			ArrayList arrList = new ArrayList();
			int colUpc = -1;
			int colCat = -1;
			int colLink = -1;
			int colUse = -1;
			int colText = -1;
			
			try
			{
				while (!TFColl.EndOfData)
				{
					
					ArrayList rowArray = new ArrayList();
					// A row the parser can't read leaves rowArray empty. The Count > 1 check drops
					// it, and single-field rows too, but both still count in rowCount.
					try
					{
						rowArray.AddRange(TFColl.ReadFields());
					}
					catch (Exception ex)
					{}
					if(rowArray.Count > 1)
					{	
						// The header is trimmed and lower-cased, so matching is case-insensitive,
						// unlike ImportMedia. Only the code column is required; the other columns
						// stay -1 when absent.
						if(arrList.Count == 0)
						{
							for(var i=0;i<rowArray.Count;i++)
							{
								rowArray[i] = ((string)rowArray[i]).Trim().ToLower();
							}
							if(rowArray.IndexOf("upcean") < 0)
							{
								if(rowArray.IndexOf("profileid") < 0)
								{
									throw new Exception("profileID not found.");
								}
								colUpc = rowArray.IndexOf("profileid");
							}
							else
							{
								colUpc = rowArray.IndexOf("upcean");
							}
							if(rowArray.IndexOf("linkurl")>=0) colLink = rowArray.IndexOf("linkurl");
							if(rowArray.IndexOf("linkcat")>=0) colCat = rowArray.IndexOf("linkcat");
							if(rowArray.IndexOf("linkdesc")>=0) colText = rowArray.IndexOf("linkdesc");
							if(rowArray.IndexOf("linkuse")>=0) colUse = rowArray.IndexOf("linkuse");

						}	
						arrList.Add(rowArray);
					}
					rowCount++;
				}
				TFColl.Close();
				if(rowCount==0) { BulkImportForm.Close(); return; }
			}
			catch (Exception ex)
			{ 
				MessageBox.Show(ex.Message, "Error Reading CSV File."); 
				BulkImportForm.Close(); 
				return;
			}

			BulkImportForm.progressBar1.Value = 0;
			
			try
			{			
				String sThisLink = "";
				// The first pass checks for cancel before each row, so nothing is saved if it
				// stops here.
				for(var i=1;i<arrList.Count;i++)
				{
					//check for cancel
					if ((String)BulkImportForm.cancel.Tag == "cancel")
					{ 
						break;
					}
					string[] rowCells = new string[((ArrayList)arrList[i]).Count];
					((ArrayList)arrList[i]).CopyTo(rowCells,0);
										
					if(rowCells[colUpc].StartsWith("'", StringComparison.Ordinal)) rowCells[colUpc] = rowCells[colUpc].Substring(1);
					if(rowCells[colUpc].StartsWith("\"", StringComparison.Ordinal)) rowCells[colUpc] = rowCells[colUpc].Substring(1);
					if(rowCells[colUpc].EndsWith("\"", StringComparison.Ordinal)) rowCells[colUpc] = rowCells[colUpc].Substring(0, rowCells[colUpc].Length - 1);
					
					// Example: a cell "'12-34ab" loses its apostrophe above and becomes "1234AB".
					string sUpc = rowCells[colUpc].Replace("-","").ToUpper();
					string sLink = rowCells[colLink];
					// An empty or absent description uses the URL instead. An absent or empty
					// category becomes "T" (C "3"). An absent use column becomes "T" (U "1"), but
					// an empty use cell stays empty and gives U "0".
					string sText = colText < 0 ? "" : rowCells[colText];
					if(sText=="") sText = sLink;
					string sCat = colCat < 0 ? "T" : rowCells[colCat];
					string sUse = colUse < 0 ? "T" : rowCells[colUse];
					if(sCat=="") sCat = "T";
					sText = sText.Replace("\"","");
					sLink = sLink.Replace("\"","");
					// Rows with a blank code are skipped without being reported.
					if(sUpc!="")
					{
						try
						{
							IDVDInfo dvd;
							DVDProfilerAPI.DVDByProfileID(out dvd, sUpc, -1, -1);
							if(dvd == null || dvd.GetProfileID() == null)
							{
								if(!DVDsNotFound.Contains(sUpc)) DVDsNotFound = DVDsNotFound + sUpc + "\r\n"; 
							}
							else
							{
								try
								{
									// The existing string is taken out, extended and re-added,
									// because SortedList.Add throws on a key that is already
									// present.
									if(mylinkit.Contains(sUpc))
									{
										sThisLink = (String)mylinkit.GetByIndex(mylinkit.IndexOfKey(sUpc));
										mylinkit.Remove(sUpc);
									}
									else
									{
										sThisLink = "";
									}
									FormatLink(ref sThisLink, sText, sLink, sCat, sUse);
									mylinkit.Add(sUpc, sThisLink);
                                    // Display progress:
									BulkImportForm.progressBar1.Value = (100 * i / arrList.Count);
									BulkImportForm.progressBar1.BringToFront();
									BulkImportForm.BringToFront();
									System.Windows.Forms.Application.DoEvents();
								}
								
								catch (Exception ex) { DVDProfilerAPI.ShowNotification(ex.Message, "Error Updating MyLinks: " + sUpc); }
								
								
							}
						}
					catch 
					{
						// A lookup that throws is reported the same way as a code that wasn't
						// found.
						if(!DVDsNotFound.Contains(sUpc)) DVDsNotFound = DVDsNotFound + sUpc + "\r\n"; 
					}
					}
				}
				BulkImportForm.progressBar1.Value = 100;
				BulkImportForm.progressBar1.BringToFront();
				BulkImportForm.BringToFront();
				System.Windows.Forms.Application.DoEvents();
				// The full bar stays on screen for two seconds, and no UI events are handled
				// during the pause.
				System.Threading.Thread.Sleep(2000);
				BulkImportForm.progressBar1.Value = 0;
				int icount = 1;
				// Keys come in sorted order. Example: existing "<CustomLinks>A</CustomLinks>" plus
				// new B gives "<CustomLinks>AB</CustomLinks>", and a null existing value counts as
				// empty.
				foreach(String key in mylinkit.GetKeyList())
				{
					IDVDInfo dvd;
					DVDProfilerAPI.DVDByProfileID(out dvd, key, -1, -1);
					if(BulkImportForm.clearlinks.Checked)
					{
						sThisLink = "";
					}
					else
					{
					    sThisLink = (dvd.GetMyLinksXML()??"").Replace("<CustomLinks>","").Replace("</CustomLinks>","");
                    }
                    sThisLink += (String)mylinkit.GetByIndex(mylinkit.IndexOfKey(key));
                    sThisLink = "<CustomLinks>" + sThisLink + "</CustomLinks>";
					
					dvd.SetMyLinksXML(sThisLink);
					dvd.SetChangesMadeIndicator(true);
					DVDProfilerAPI.FlagDVDByProfileID(key, true);
					DVDProfilerAPI.SaveDVDToCollection(dvd);
					// The second-pass progress counts profiles, not CSV rows.
					BulkImportForm.progressBar1.Value = (100 * icount / mylinkit.Count);
					BulkImportForm.progressBar1.BringToFront();
					BulkImportForm.BringToFront();
					System.Windows.Forms.Application.DoEvents();
					icount++;
					//check for cancel
					if ((String)BulkImportForm.cancel.Tag == "cancel")
					{ 
						break;
					}
				}
				BulkImportForm.progressBar1.Value = 100;
				BulkImportForm.progressBar1.BringToFront();
				BulkImportForm.BringToFront();
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(2000);
				if ((String)BulkImportForm.cancel.Tag == "cancel")
				{ 
					DVDProfilerAPI.ShowNotification("Operation Cancelled by User.", "Stopped.");
				}
				else
				{
					if(DVDsNotFound=="") 
						DVDProfilerAPI.ShowNotification("Finished", "Bulk Import Complete.");
					else
						MessageBox.Show("Finished - UPCs Not Found:\r\n--------------------------------\r\n" + DVDsNotFound, "Bulk Import Complete.");
				}
			}
			catch (Exception ex) 
			{ 
				// This failure path also refreshes the data and reselects the profile held in
				// sCurrentUPC before returning.
				if ((String)BulkImportForm.cancel.Tag == "cancel")
				{ 
					DVDProfilerAPI.ShowNotification("Operation Cancelled by User.", "Stopped.");
				}
				else
				{
					DVDProfilerAPI.ShowNotification(ex.Message, "Error Reading CSV File."); 
				}
				BulkImportForm.Close(); 
				DVDProfilerAPI.RequeryDatabase();
				DVDProfilerAPI.DVDByProfileID(out dvdid, sCurrentUPC, -1, -1);
			DVDProfilerAPI.SelectDVDByProfileID(sCurrentUPC);
				return;
			}
			BulkImportForm.Close(); 

		}
		/// <summary>
		/// Hides the clicked button and shows the control named "cancel" in the same parent; no Tag
		/// is changed here.
		/// </summary>
		private void start_Click(object sender, EventArgs e)
		{
			((Button)sender).Visible = false;
			((Button)sender).Parent.Controls["cancel"].Visible = true;
		}
	}
}
