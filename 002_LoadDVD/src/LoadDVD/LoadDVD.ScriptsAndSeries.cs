/*
 * Sends IR codes, starts external playback scripts and expands series and placeholder text for DVD
 * profiles. PlayKey sends a code either through a configured external program or through a
 * USB-UIRT controller. PlayFromDisk and rs232 build a quoted argument line from disc details and
 * pass it to a script. IfSeriesInNotes turns the [series] block for a disc into an episode file
 * list, which IfEpisodeSubMenu makes into menu items whose clicks set subDisc and disc before
 * calling HandleMenuClick. SubstVars expands %...% placeholders for the IR, series and path code,
 * and the other methods refresh settings and notes and embed the Player in a host window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Valsafen.DVDProfilerPlugin;
using UsbUirt;

namespace LoadDVD {
	public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo {

		#region IDVDProfilerPlugin Members

		/// <summary>
		/// Returns 0 once the code is handed on and -1 when the USB-UIRT transmit throws. The
		/// external-program path returns 0 whatever OpenFile reports, and -1 only when the command
		/// has no recognizable extension.
		/// </summary>
		public int PlayKey(string irCode) {
			// use UsbUirt to play a key
			int ret = -1;
			Settings config = new Settings();
			config.Reload();
			// The external program is used only when UseAltIR and ProVersion are both true; the
			// non-short-circuit & evaluates both operands.
			if (config.UseAltIR & ProVersion) {
				// start batch file to send IR code
				string dloc = System.Windows.Forms.Application.StartupPath + @"\Plugins\LoadDVD\ldvdIRC.txt";
				// The code is also left in ldvdIRC.txt under the plugin folder; a failed write is
				// ignored and the program is still started.
				try { File.WriteAllText(dloc, irCode); }
				catch {};
				string filePath = config.alternateIR;
				Match ext = Regex.Match(filePath, @"\.\w{3}(\s|$)");
				int index = ext.Success ? ext.Index : -1;
				// Without a three-letter extension, the IR code is shown in a message box instead
				// and -1 is returned.
				if (index < 0) { MessageBox.Show(irCode,"Invalid IR Driver Executable File Name"); }
				else {
					string opResult = "";
					// This assumes a three-letter extension: the first dot followed by three
					// letters and a space or the end, so dots in folder names are passed over.
					// For example, "send.exe -c %irc%" gives index 4, so the path is "send.exe"
					// and the arguments are "-c %irc%".
					filePath = filePath.Substring(0,index + 4);
					string args = config.alternateIR.Substring(index + 4).Trim();
					// Season 0 and episode 0 turn %sn% and %epn% into "00"; %irc% is then replaced
					// by the quoted IR code.
					SubstVars(ref args, dvdid, disc, 0, 0);
					args = args.Replace("%irc%", "\"" + irCode + "\"");
					// A missing executable is skipped silently. A .bat file whose text contains
					// "pause" anywhere is opened with 1 as the fourth OpenFile argument, and
					// everything else with 0.
					if (File.Exists(filePath)) {
						if (filePath.ToLower().Contains(".bat")) {
							string bat = System.IO.File.ReadAllText(filePath);
							if (bat.ToLower().Contains("pause")) {
								ret = Methods.OpenFile(filePath,"open",args.Trim(),1, 0, ref opResult);
							}
							else {
								ret = Methods.OpenFile(filePath,"open",args.Trim(),0, 0, ref opResult);
							}
						}
						else {
							ret = Methods.OpenFile(filePath,"open",args.Trim(),0, 0, ref opResult);
						}
					}
					ret = 0;
				}
			}
			else	{
				
				CodeFormat Format = CodeFormat.Pronto;
				Controller c=new Controller();
				
				try {
					// Pronto format, with avEngine.usbZone prepended to the code, a repeat count
					// of 4 and no inactivity wait.
					c.Transmit(avEngine.usbZone + irCode, Format,4, TimeSpan.Zero);
					ret = 0;
				}
				catch (Exception) {
					// Any failure, such as no device attached, becomes a notification and a result
					// of -1.
					ret = -1;
					LoadDVD.DVDProfilerAPI.ShowNotification("USBUIRT Not Connected","I/O Error");
				}
				// Dispose follows the catch, so the controller is released after both outcomes.
				c.Dispose();
			}
			return ret;
		}

		/// <summary>
		/// Builds the arguments quoted discinfo, profileid, one-based disc, numeric slot, quoted
		/// labelinfo, quoted file path, quoted disc type, then the rest of Location after the
		/// keyword.
		/// </summary>
		public static void PlayFromDisk(string discSide, string location, IDVDInfo dvdid, int disc, string notes, string discinfo,string profileid,string labelinfo,string Location,string Slot, int showhide) {
			int index,playi,newSlot,opresult;
			string args,opResult="";
			index = location.IndexOf("play");
			playi = index + "play".Length;
			// The incoming showhide is discarded, and only "play/s" makes it 1. For "play/s -x",
			// IndexOf gives 0 and playi becomes 6, just past "/s". Without "play", playi is 3.
			showhide = 0;
			index = location.IndexOf("play/s");
			if (index >=0 ) { showhide=1;playi = index + "play".Length + 2; }
			// Prefixing "0" normalizes the slot: " 12 " becomes "012" and then "12", and an empty
			// slot becomes "0". Non-digit text makes Convert.ToInt32 throw a FormatException.
			newSlot = Convert.ToInt32("0" + Slot.Trim());
			Slot = Convert.ToString(newSlot);

			string discType = "";
			bool HD, BD, DVD;
			dvdid.GetMediaTypes(out DVD, out HD, out BD);
			// Blu-ray wins over HD DVD, and anything else, including no flag at all, is reported
			// as "DVD".
			if (BD) { discType = "BluRay"; }
			else if (HD) { discType = "HD"; }
			else { discType = "DVD"; }

			string filepath = Methods.GetFilePath(ref disc, ref notes);
			// Side "A" uses GetFilePath and any other side uses GetFilePathSideB. The path is then
			// lowercased and stripped of quotes so it is quoted exactly once in args.
			if (discSide == "A") { filepath = Methods.GetFilePath(ref disc, ref notes); }
			else { filepath = Methods.GetFilePathSideB(ref disc, ref notes); }
			filepath = filepath.ToLower().Replace("\"","");

			// The tail comes from Location, not location, starting at playi, so Location must be
			// at least playi characters long. With Location "play -f", playi is 4 and the line
			// ends in "DVD" followed by " -f".
			args = '"' + discinfo + '"' + " " + profileid.ToString() + " " + (disc + 1).ToString() + " " + Slot + " " + '"' + labelinfo + '"' + " " + '"' + filepath + '"' + " " + '"' + discType + '"' + " " + Location.Substring(playi);
			// The .bat script wins, and the .wsf script runs only when no .bat exists. Nothing
			// happens when neither is present.
			if (File.Exists(c.mcpath + "PlayFromDisk.bat")) {
				opresult = Methods.OpenFile(c.mcpath + "PlayFromDisk.bat", "open", args, showhide, 0, ref opResult);
			}
			else if (File.Exists(c.mcpath + "PlayFromDisk.wsf")) {
				opresult = Methods.OpenFile(c.mcpath + "PlayFromDisk.wsf", "open", args, showhide, 0, ref opResult);
			}
		}

		/// <summary>
		/// Uses the same argument layout as PlayFromDisk, keyed on "rs232", and always opens
		/// rs232.bat. The file path is passed as GetFilePath returns it, without lowercasing or
		/// quote removal.
		/// </summary>
		public static void rs232(string location, IDVDInfo dvdid, int disc, string notes, string discinfo,string profileid,string labelinfo,string Location,string Slot, int showhide) {
			int index,playi,newSlot,opresult;
			string args,opResult="";
			index = location.IndexOf("rs232");
			playi = index + "rs232".Length;
			// "rs232" gives showhide 0 and "rs232/s" gives 1. When neither appears, the caller's
			// value is kept and playi is 4.
			if (index >=0 ) { showhide=0; }
			index = location.IndexOf("rs232/s");
			if (index >= 0) { showhide = 1; playi = index + "rs232".Length + 2; }
			newSlot = Convert.ToInt32("0" + Slot.Trim());
			Slot = Convert.ToString(newSlot);

			string discType = "";
			bool HD, BD, DVD;
			dvdid.GetMediaTypes(out DVD, out HD, out BD);
			if (BD) { discType = "BluRay"; }
			else if (HD) { discType = "HD"; }
			else { discType = "DVD"; }
			
			string filepath = Methods.GetFilePath(ref disc, ref notes);
			args = '"' + discinfo + '"' + " " + profileid.ToString() + " " + (disc + 1).ToString() + " " + Slot + " " + '"' + labelinfo + '"' + " " + '"' + filepath + '"' + " " + '"' + discType + '"' + " " + Location.Substring(playi);
			opresult = Methods.OpenFile(c.mcpath + "rs232.bat", "open", args, showhide, 0, ref opResult);
		}

		/// <summary>
		/// Shows the options dialog modally, then rebuilds VAIOlist row for row from the first
		/// three columns of the dialog's list. Every row must have at least three subitems.
		/// </summary>
		private void GetSetOptions() {
			string profileid = "";
			// If the lookup throws, the ID stays empty and the requery and list refresh at the end
			// are skipped.
			try {
				profileid = DVDProfilerAPI.GetDisplayedDVD().GetProfileID();
			} catch {
			}
			SetOptions frm = new SetOptions();
			// One array is reused for all rows, and each ListViewItem builds its own subitems from
			// it when it is constructed.
			string[] item = new string[3];
			frm.CreateControl();
			frm.Options();
			// Only the location is applied, at the origin; the zero width and height are ignored
			// because of BoundsSpecified.Location.
			frm.SetBounds(0, 0, 0, 0, BoundsSpecified.Location);
			frm.Dock = DockStyle.None;
			frm.ShowDialog();
			VAIOlist.Items.Clear();
			for (int i = 0; i < frm.listView1.Items.Count; i++) {
				item[0] = frm.listView1.Items[i].SubItems[0].Text;
				item[1] = frm.listView1.Items[i].SubItems[1].Text;
				item[2] = frm.listView1.Items[i].SubItems[2].Text;
				ListViewItem vi = new ListViewItem(item);
				VAIOlist.Items.Insert(i,vi);
			}
			frm.Dispose();
			if (profileid != "") {
				DVDProfilerAPI.RequeryDatabase();
				DVDProfilerAPI.UpdateProfileInListDisplay(profileid);
			}
		}

		/// <summary>
		/// Same dialog and list copy as GetSetOptions, but it always requeries and never refreshes
		/// a single profile entry.
		/// </summary>
		private void GetSetOptionsOld() {
			SetOptions frm = new SetOptions();
			string[] item = new string[3];
			frm.CreateControl();
			frm.Options();
			frm.SetBounds(0, 0, 0, 0, BoundsSpecified.Location);
			frm.Dock = DockStyle.None;
			frm.ShowDialog();
			VAIOlist.Items.Clear();
			for (int i = 0; i < frm.listView1.Items.Count; i++) {
				item[0] = frm.listView1.Items[i].SubItems[0].Text;
				item[1] = frm.listView1.Items[i].SubItems[1].Text;
				item[2] = frm.listView1.Items[i].SubItems[2].Text;
				ListViewItem vi = new ListViewItem(item);
				VAIOlist.Items.Insert(i,vi);
			}
			frm.Dispose();
			DVDProfilerAPI.RequeryDatabase();
		}

		/// <summary>
		/// Returns true with one item per episode file when the notes hold a series block for this
		/// disc, and false with an empty array otherwise.
		/// </summary>
		private bool IfEpisodeSubMenu(int disc,out ToolStripMenuItem[] episodes) {
			episodes = new ToolStripMenuItem[]{};
			bool ret = false;
			int season = 0;
			System.Collections.ArrayList files = new System.Collections.ArrayList();
			System.Collections.ArrayList epinums = new System.Collections.ArrayList();
			
			if (IfSeriesInNotes(disc,out files, out epinums, out season)) {
				episodes = new ToolStripMenuItem[files.Count];
				for (int i = 0; i < files.Count; i++) {
					episodes[i] = new ToolStripMenuItem();
					episodes[i].Text = Path.GetFileName((string)files[i]);
					episodes[i].Image = LoadDVDResources.note16;
					// The Tag is the item's index in the file list; episode_MouseDown copies it
					// into subDisc.
					episodes[i].Tag = i;
					// Detaching before attaching keeps at most one episode_MouseDown subscription
					// per item.
					episodes[i].MouseDown -= new MouseEventHandler(episode_MouseDown);
					episodes[i].MouseDown += new MouseEventHandler(episode_MouseDown);
				}

				return true;
			}
			return ret;
		}

		private void episode_MouseDown(object sender, MouseEventArgs e) {
			subDisc = (int)((ToolStripMenuItem)sender).Tag;
			ToolStripItem mi =  ((ToolStripMenuItem)sender).OwnerItem;
			// An item without an OwnerItem uses disc 0 and c.cDropDown. Otherwise the parent's Tag
			// decides both the disc and the menu id, as in ti_MouseDown.
			if (mi == null) {
				disc = 0;
				HandleMenuClick(c.cDropDown);
			}
			else {

				int vtag = (int)mi.Tag;
				int rem = 0;
				// Tags pair up per disc: vtag 4 and vtag 5 both give 4/2 - 1 = 1, the second disc,
				// and the remainder is dropped.
				disc = Math.DivRem(vtag,2,out rem) - 1;
				HandleMenuClick(vtag + c.cMenuAIDPlay);
			}
		}

		private void ti_MouseDown(object sender, MouseEventArgs e) {
			// -1 marks that no episode was chosen, since episode items carry indexes from 0.
			subDisc = -1;
			int vtag = (int)((ToolStripMenuItem)sender).Tag;
			int rem = 0;
			disc = Math.DivRem(vtag,2,out rem) - 1;
			HandleMenuClick(vtag + c.cMenuAIDPlay);
		}


		/// <summary>
		/// Returns true for the first series block whose disc attribute equals disc + 1, with files
		/// and epinums filled in parallel. season starts at 1 and keeps the last season attribute
		/// read, even one from a block for another disc.
		/// </summary>
		private bool IfSeriesInNotes(int disc, out ArrayList files, out ArrayList epinums, out int season) {
			Regex pserie = new Regex(@"(?i)\[series", RegexOptions.IgnoreCase);
			Regex pepsfolder = new Regex(@"(?i)(?x)episodes=""folder""", RegexOptions.IgnoreCase);
			Regex pepslist = new Regex(@"(?i)(?x)episodes=""", RegexOptions.IgnoreCase);
			Regex pendserie = new Regex(@"(?i)\[/series\]", RegexOptions.IgnoreCase);

			files = new ArrayList();
			season = 1;
			epinums = new ArrayList();
			ArrayList series = new ArrayList();
			if ((dvdid.GetNotes()) != null) {
				// Removing line breaks first lets a block written over several lines be matched
				// and parsed as one string.
				string notes = dvdid.GetNotes().Replace("\r","").Replace("\n","");
				if (pserie.IsMatch(notes)) {
					int st,end;
					// Each pass takes the text from the first "[series" through the next
					// "[/series]" and continues after it. An opening tag with no closing tag ends
					// the scan, and that block is dropped.
					while (pserie.IsMatch(notes)) {
						st = 0;
						end = pserie.Match(notes).Index;
						if (pendserie.IsMatch(notes,end)) {
							st = pendserie.Match(notes,end).Index;
							series.Add(notes.Substring(end,st-end + "[/series]".Length));
							notes = notes.Substring(st + "[/series]".Length);
						}
						else {
							break;
						}
					}
					foreach (string serie in series) {
						// '[series disc="1" episodes="1,2"]C:\s%sn%e%epn%.avi[/series]' becomes a
						// series element this way. Malformed markup makes LoadXml throw an
						// XmlException.
						string serieElem = serie.Replace("[","<").Replace("]",">");
						XmlDocument serieDoc = new XmlDocument();
						serieDoc.LoadXml(serieElem);
						// A block without a disc attribute counts as disc 1. An unparsable season
						// or disc value becomes 0 through TryParse.
						int diskNum = 1;
						XmlNode serieNode = serieDoc.SelectSingleNode("series");
						if (serieNode != null) {
							// Get Season Number
							if (serieNode.Attributes["season"] != null) {
								int.TryParse(serieNode.Attributes["season"].Value, out season);
							}
							// get Disk Number
							if (serieNode.Attributes["disc"] != null) {
								if (serieNode.Attributes["disc"].Value != null) {
									int.TryParse(serieNode.Attributes["disc"].Value, out diskNum);
								}
							}
							// check files
							if (diskNum == disc + 1) {
								// get episodes [series episodes=""]
								if (serieNode.Attributes["episodes"] != null) {
									if (serieNode.Attributes["episodes"].Value != null) {
										// In folder mode, the inner text names a directory, and
										// each file in it becomes an episode numbered 1, 2, 3 in
										// the order GetFiles returns them.
										if (serieNode.Attributes["episodes"].Value.ToLower().Trim() == "folder") {
											if (serieNode.InnerText != null) {
												string dirpath = serieNode.InnerText;
												
												// substitute variables for episode
												SubstVars(ref dirpath, dvdid, disc,season, 0);
												dirpath = dirpath.Replace("\"","");
												if (Directory.Exists(dirpath)) {
													files.AddRange(Directory.GetFiles(dirpath)); 
													for (int k = 0; k < files.Count; k++) {
														epinums.Add(k+1);
													}
												}
											}
										}
										else {
											// Otherwise, each comma-separated entry is kept as a
											// string and paired with its own copy of the path
											// template, so episodes="1,2" gives two file entries.
											string[] eps = serieNode.Attributes["episodes"].Value.ToLower().Trim().Split(',');
											foreach (string episode in eps) {
												epinums.Add(episode);
												 files.Add(serieNode.InnerText);
											}
										}
									}
								}
								// substitute variables
								for (int j = 0; j < files.Count; j++) {
									string file = (string)files[j];
									SubstVars(ref file, dvdid, disc,season, epinums[j]);
									files[j] = file.Replace("\"","");
								}
								// The first block for the requested disc ends the search. Without
								// an episodes attribute, true is still returned with an empty
								// files list.
								return true;
							}
						}
						else {
							// The XPath is case-sensitive, so a block opened as [SERIES passes the
							// regex but ends here. The scan then moves on to the next block.
							MessageBox.Show(serie,"Series Specification Error");
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Replaces placeholders in order: season and episode, then disc, profile and note fields,
		/// then the positional %n values, and last the %_% switch. Replace is case-sensitive, so
		/// most names are handled in two spellings. Everything after the episode step needs at
		/// least one disc.
		/// </summary>
		private void SubstVars(ref string str, IDVDInfo dvdid, int disc, int season, object episode ) {
			if (season < 10) { str = str.Replace("%sn%", "0" + season.ToString()); }
			else { str = str.Replace("%sn%", season.ToString()); }
			// An int episode is padded like the season, and any other value is cast to string.
			if (episode.GetType() == typeof(int)) {
				if ((int)episode < 10) { str = str.Replace("%epn%", "0" + episode.ToString()); }
				else { str = str.Replace("%epn%", episode.ToString()); }

			}
			else {
				str = str.Replace("%epn%", (string)episode);
			}
			
		
        	string discDescriptionA = "";
			string discDescriptionB = "";
			string discLabelA = "";
			string discLabelB = "";
			string discProfileIDSideA = "";
			string discProfileIDSideB = "";
			bool discSideASide1 = false;
			bool discSideASide2 = false;
			string discInDrive = "";
			string slot = "";

			bool DVD, BD, HD;
			string customMediaType = "";
			string MediaType = "";
			dvdid.GetCustomMediaType(out customMediaType);
			dvdid.GetMediaTypes(out DVD, out HD, out BD);
			// Combos are checked first: DVD with HD gives "HDCombo" and DVD with BD gives
			// "BDCombo". With no flag set, MediaType stays empty.
			if (DVD & HD) { MediaType = "HDCombo"; }
			else if (DVD & BD) { MediaType = "BDCombo"; }
			else if (DVD) { MediaType = "DVD"; }
			else if (BD) { MediaType = "BluRay"; }
			else if (HD) { MediaType = "HDDVD"; }

			if (dvdid.GetDiscCount() > 0) {
				// An index outside 0..GetDiscCount()-1 leaves %slot%, %location%, %disc% and the
				// side placeholders unreplaced, and discInDrive stays empty.
				if ((disc >= 0 & disc < dvdid.GetDiscCount()) ) {
					dvdid.GetDiscByIndex(disc, out discDescriptionA, out discDescriptionB, out discLabelA, out discLabelB, out discProfileIDSideA, out discProfileIDSideB, out discSideASide1, out discSideASide2, out discInDrive, out slot);
					if (slot == null) slot = "0"; if (discInDrive == null) discInDrive = "";
					str = str.Replace("%slot%", slot);
					str = str.Replace("%location%", "\"" + discInDrive + "\"").Replace("%disc%", (1 + disc).ToString());
					str = str.Replace("%descriptionSideA%", "\"" + discDescriptionA + "\"").Replace("%descriptiondSideB%", "\"" + discDescriptionB + "\"");
					str = str.Replace("%labelSideA%", "\"" + discLabelA + "\"").Replace("%labelSideB%", "\"" + discLabelB + "\"");
					str = str.Replace("%discIDSideA%", "\"" + discProfileIDSideA + "\"").Replace("%discIDSideB%", "\"" + discProfileIDSideB + "\"");
					str = str.Replace("%descriptionsidea%", "\"" + discDescriptionA + "\"").Replace("%descriptiondsideb%", "\"" + discDescriptionB + "\"");
					str = str.Replace("%labelsidea%", "\"" + discLabelA + "\"").Replace("%labelsideb%", "\"" + discLabelB + "\"");
					str = str.Replace("%discidsidea%","\"" +  discProfileIDSideA + "\"").Replace("%discidsideb%", "\"" + discProfileIDSideB + "\"");
				}
				str = str.Replace("%title%", "\"" + dvdid.GetTitle() + "\"").Replace("%sortTitle%", "\"" + dvdid.GetSortTitle() + "\"");
				str = str.Replace("%customMediaType%", "\"" + customMediaType + "\"").Replace("%mediaType%", "\"" + MediaType + "\"");
				// The profile ID and collection number go in unquoted, unlike the text fields.
				str = str.Replace("%profileID%", dvdid.GetProfileID()).Replace("%collection#%", dvdid.GetCollectionNumber());
				
				str = str.Replace("%title%","\"" + dvdid.GetTitle() + "\"").Replace("%sorttitle%", "\"" + dvdid.GetSortTitle() + "\"");
				str = str.Replace("%custommediatype%", "\"" + customMediaType + "\"").Replace("%mediatype%", "\"" + MediaType + "\"");
				str = str.Replace("%profileid%", dvdid.GetProfileID()).Replace("%collection#%", dvdid.GetCollectionNumber());


				string notes = "";
				try { notes = dvdid.GetNotes() == null ? "" : dvdid.GetNotes(); }
				catch { notes = "";};
				string overview = "";
				try { overview = dvdid.GetOverview() == null ? "" : dvdid.GetOverview(); }
				catch { overview = ""; };
				string edition = "";
				try { edition = dvdid.GetEdition() == null ? "" : dvdid.GetEdition(); }
				catch { edition = ""; };


				// GetFilePath takes disc and notes by ref, so it may change the values used
				// afterward.
				string filepath = Methods.GetFilePath(ref disc, ref notes);
				str = str.Replace("%filepath%", "\"" + filepath + "\"");
				str = str.Replace("%notes%", "\"" + notes + "\"");
				str = str.Replace("%overview%", "\"" + overview + "\"");
				str = str.Replace("%edition%", "\"" + edition + "\"");
				
				config.Reload();

				if (discInDrive != null) {
					// Positional values are expanded when alternate IR is on or the location
					// starts with "play", "rs232" or "usbirt" in any letter case.
					if (config.UseAltIR | discInDrive.ToLower().IndexOf("play") == 0 | discInDrive.ToLower().IndexOf("rs232") == 0 | discInDrive.ToLower().IndexOf("usbirt") == 0 ) {
						string theName = "";
						// theName follows Play5Value: side A label, side A disc ID, sort title or
						// title. Any other setting leaves it empty.
						try { if (config.Play5Value == "Disc Label - SideA") theName = discLabelA == null ? "" : discLabelA; }
						catch (Exception) { theName = dvdid.GetTitle(); }
						try { if (config.Play5Value == "Disc ID - SideA") theName = discProfileIDSideA == null ? "" : discProfileIDSideA; }
						catch (Exception) { theName = dvdid.GetTitle(); }
						if (config.Play5Value == "Sort Title") { theName = dvdid.GetSortTitle(); }
						else if (config.Play5Value == "Title") { theName = dvdid.GetTitle(); }

						try { slot = slot == null ? "" : slot; }
						catch { slot = ""; };
						int newSlot = Convert.ToInt32("0" + slot.Trim());
						slot = Convert.ToString(newSlot);
						string loc = slot;
						// loc is the numeric slot unless PlayValue is off, in which case the
						// collection number is used.
						if (!config.PlayValue) loc = dvdid.GetCollectionNumber() == null ? "" : dvdid.GetCollectionNumber();

						ArrayList varlist = new ArrayList();
						if (config.UseAltIR) {
							// Token n of the location replaces %n, and token 0 is skipped, so
							// "play a b" sets %1 to "a" and %2 to "b".
							varlist.AddRange(discInDrive.Trim().Split(' '));
							for (int i = 1; i < varlist.Count; i++) {
								str = str.Replace("%" + i.ToString(), (string)varlist[i]);
							}
						}
						else {
							// %1 to %7 are fixed, with %2 to %4 bare and the rest quoted. Location
							// tokens start at index 8, and token n fills %(n+7), so "play/s 3 x"
							// gives %8 = "3" and %9 = "x".
							varlist.AddRange(new string[]{"",discDescriptionA, dvdid.GetProfileID(),(disc + 1).ToString(),loc,theName,filepath,MediaType});
							varlist.AddRange(discInDrive.Trim().Split(' '));
							for (int i = 1; i < 8; i++) {
								if (i < 2 | i > 4) { str = str.Replace("%" + i.ToString(), "\"" + (string)varlist[i] + "\""); }
								else { str = str.Replace("%" + i.ToString(), (string)varlist[i]); }
							}
							for (int i = 9; i < varlist.Count; i++) {
								str = str.Replace("%" + (i-1).ToString(), (string)varlist[i]);
							}
						}
					}
				}
				// Removes the marker and turns every space, including those inside inserted
				// values, into an underscore: "%_%My Title" gives "My_Title".
				if (str.Contains("%_%")) str = str.Replace("%_%","").Replace(" ","_");
			}
		}

		 /// <summary>
		 /// Reloads the profile, appends any non-empty text to its notes and opens the personalize
		 /// dialog. The profile is saved, requeried, refreshed and reselected only when the dialog
		 /// returns true.
		 /// </summary>
		 internal static void NotesEdit(string append) {
			LoadDVD.DVDProfilerAPI.DVDByProfileID(out dvdid, dvdid.GetProfileID(), -1, -1);
			if (append != "") dvdid.SetNotes(dvdid.GetNotes() + append);
			if (LoadDVD.DVDProfilerAPI.DisplayDVDPersonalize(dvdid)) { 	
				// Reading the ID before saving lets the same profile be refreshed and selected
				// after the requery.
				string profileid = dvdid.GetProfileID();
				LoadDVD.DVDProfilerAPI.SaveDVDToCollection(dvdid);
				LoadDVD.DVDProfilerAPI.RequeryDatabase();
				LoadDVD.DVDProfilerAPI.UpdateProfileInListDisplay(profileid);
				LoadDVD.DVDProfilerAPI.SelectDVDByProfileID(profileid);
			}
		}

		 private void BuildPlayer(ArrayList playlist, bool useURL, int disc, string notes) {
			// A disposed player is made anew at the origin. A live one keeps its position, although
			// only the location is applied later.
			if (player.IsDisposed) {
				player = new Player();
				bounds[0] = 0;
				bounds[1] = 0;
				bounds[2] = 0;
				bounds[3] = 0;
			}
			else {
				bounds[0] = player.Location.X;
				bounds[1] = player.Location.Y;
				bounds[2] = player.Size.Height;
				bounds[3] = player.Size.Width;
			}
			ShowPlayer(useURL, playlist,dvdid,disc);
		}

		/// <summary>
		/// Recreates the host window when it is missing or its handle query throws, then reparents
		/// the player into it with SetParent and loads the playlist.
		/// </summary>
		internal void ShowPlayer(bool useURL, ArrayList playlist, IDVDInfo dvdid, int disc) {
			try {
				throw new Exception();
			}
			catch {
			}
			string notes = "";
				if (HostWin == null) HostWin = DVDProfilerAPI.CreateHostWindow("Media Player");
				try { HostWin.GetWindowHandle(); }
				catch { HostWin = DVDProfilerAPI.CreateHostWindow("Media Player"); }
				SetParent(player.Handle, (IntPtr)HostWin.GetWindowHandle());
				player.HostWindow = HostWin;
				player.Show();
				// Only the stored location is applied, and the host window is then sized to the
				// player's current width and height.
				player.SetBounds(bounds[0],bounds[1],bounds[2],bounds[3],BoundsSpecified.Location);
				HostWin.SetInitialSize(player.Width, player.Height);
				// The dvdid argument is replaced by the displayed profile, whose notes go to
				// PlaylistMgr.
				dvdid = DVDProfilerAPI.GetDisplayedDVD();
				notes = dvdid.GetNotes();
				// Player.currentitem is passed by ref, so the playlist call can change it.
				if(useURL) 
					player.PlaylistMgr(ref playlist,pl.useURL,ref Player.currentitem, disc, notes);
				else
					player.PlaylistMgr(ref playlist,pl.setcurrent,ref Player.currentitem, disc, notes);
				HostWin.ShowWindow();
				// Fill docking is set after the window is shown, and focus then returns to the
				// main form.
				player.Dock = DockStyle.Fill;
				DVDProfilerAPI.FocusMainForm();
		}

		/// <summary>
		/// Uses the same hosting steps as ShowPlayer but builds the playlist from filepath. Here
		/// the dvdid assignment sets the class field to the displayed profile.
		/// </summary>
		private void ShowPlayerFile(bool useURL, ArrayList playlist, string filepath) {
			try {
				throw new Exception();
			}
			catch {
			}
			string notes = "";
				if (HostWin == null) HostWin = DVDProfilerAPI.CreateHostWindow("Media Player");
				try { HostWin.GetWindowHandle(); }
				catch { HostWin = DVDProfilerAPI.CreateHostWindow("Media Player"); }
				SetParent(player.Handle, (IntPtr)HostWin.GetWindowHandle());
				player.HostWindow = HostWin;
				player.Show();
				player.SetBounds(bounds[0],bounds[1],bounds[2],bounds[3],BoundsSpecified.Location);
				HostWin.SetInitialSize(player.Width, player.Height);
				dvdid = DVDProfilerAPI.GetDisplayedDVD();
				notes = dvdid.GetNotes();
				if (useURL)
					player.PlaylistFile(ref playlist, pl.useURL, ref Player.currentitem, filepath);
				else
					player.PlaylistFile(ref playlist, pl.setcurrent, ref Player.currentitem, filepath);
				HostWin.ShowWindow();
				player.Dock = DockStyle.Fill;
				DVDProfilerAPI.FocusMainForm();
		}
		
		#endregion
	}
}
