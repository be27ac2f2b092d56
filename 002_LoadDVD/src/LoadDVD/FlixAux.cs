/*
 * Looks up a DVD in the Netflix catalog and records whether and how it can be watched there.
 * CheckNetFlixAvailability checks DNS, then calls OAuthRequest for a signed title search and picks
 * one catalog_title through a cascade of XPath matches. It accepts that title only if the release
 * year agrees, calls OAuthRequest again for format availability, and sets InstantURL. It then
 * opens the title page in a viewer, whose load handler later fills NetflixTrailer. Results travel
 * through the static fields as well as the out parameters, so each call overwrites the state left
 * by the previous one.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace LoadDVD {
    public class FlixAux {
        internal static bool NetflixAvailable = false;
        internal static bool InstantAvailable = false;
        internal static string NetflixURL = "";
        internal static string InstantURL = "";
        internal static string NetflixTrailer = "";
        /// <summary>
        /// Raw text of the last title search in its original case; the lowercased copy is used for
        /// matching.
        /// </summary>
        internal static string NetflixXML = "";
        internal static System.Collections.ArrayList DVDList = new System.Collections.ArrayList();
        private static Settings config = new Settings();

        /// <summary>
        /// Builds a signed GET with only the consumer key and secret; both token arguments are
        /// null. Any exception leaves results as read so far, usually empty, so callers test for an
        /// empty string.
        /// </summary>
        private static void OAuthRequest(string requrl, string term, int max, out string results) {
            results = "";
            OAuth.OAuthBase oauth = new OAuth.OAuthBase();

            string consumerKey = "YOUR_CONSUMER_KEY";
            string consumerSecret = "YOUR_CONSUMER_SECRET";

            Uri url = new Uri(requrl);
            // Parameters are added before signing so they appear in normalizedRequestParameters
            // and are covered by the signature; the term is left out for the availability request.
            if (term!="") oauth.AddQueryParameter("term", term);
            oauth.AddQueryParameter("max_results", max.ToString());

            string normalizedUrl;
            string normalizedRequestParameters;
            string signature = oauth.GenerateSignature(
                url,
                consumerKey,
                consumerSecret,
                    null,
                    null,
                    "GET",
                    oauth.GenerateTimeStamp(),
                    oauth.GenerateNonce(),
                    out normalizedUrl,
                    out normalizedRequestParameters);

            // normalizedRequestParameters already holds the oauth_* values, so only the
            // URL-encoded signature is appended.
            string requesturl = url + "?" + normalizedRequestParameters + "&oauth_signature=" + oauth.UrlEncode(signature);
            Cursor.Current = Cursors.WaitCursor;
            WebResponse response = null;
            try {
                WebRequest request = WebRequest.Create(requesturl);
                response = request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream());
                // Retries an empty body up to 20 times with 100 ms waits, about two seconds in
                // all.
                for (int i = 0; i < 20; i++) {
                    results = sr.ReadToEnd();
                    if (results != "") {
                        break;
                    }
                    Thread.Sleep(100);
                }
                response.Close();
                // Fallback path: loads the same URL in a WebBrowser control and pumps messages
                // with DoEvents until it reports Complete, since the control loads on the UI
                // thread.
                if ((results ?? "") == "") {
                    WebBrowser webreq = new WebBrowser();
                    // Removing the handler before adding it keeps at most one subscription.
                    webreq.DocumentCompleted -= webreq_DocumentCompleted;
                    webreq.DocumentCompleted += webreq_DocumentCompleted;
                    webreq.Url = new Uri(requesturl);
                    webreq.Navigate(requesturl);

                    while (webreq.ReadyState != WebBrowserReadyState.Complete) {
                        Application.DoEvents();
                    }
                    // Serializing the body text gives a utf-16 XML declaration, a string element
                    // and escaped angle brackets; this line and the next strip them back to the
                    // plain text and remove each line break that is followed by a dash.
                    results = SerializeToString(webreq.Document.Body.InnerText).Replace("\r\n-", "");
                    results = results.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "").Replace("<string>", "").Replace("</string>", "").Trim().Replace("&lt;", "<").Replace("&gt;", ">");
                }
            } catch (Exception) {
            } finally {
                if (response != null) response.Close();
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Serializes by the object's runtime type into a StringWriter, which is why the
        /// declaration names utf-16; a null object throws at GetType.
        /// </summary>
        private static string SerializeToString(object obj) {
            XmlSerializer xmlizer = new XmlSerializer(obj.GetType());
            using (StringWriter writer = new StringWriter()) {
                xmlizer.Serialize(writer, obj);
                return writer.ToString();
            }
        }
        private static void webreq_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
            HtmlDocument doc = ((WebBrowser)sender).Document;
        }

        /// <summary>
        /// Returns true only when a title is matched, its year agrees and it has a web page link;
        /// movieurl and instant report the details.
        /// </summary>
        internal static bool CheckNetFlixAvailability(string dvdtitle,string dvdedition,string dvdproductionyear,string dvdrelease,string dvdmedia, out string movieurl, out bool instant) {
            NetflixTrailer = "";
            string results = "";
            string id = "";
            movieurl = "";
            bool found = false;
            instant = false; ;

            XmlDocument xmlDoc = new XmlDocument();

            // Only title and edition are normalized; the two year strings are compared only by
            // equality, so a null never matches.
            if (dvdtitle == null) dvdtitle = "";
            if (dvdedition == null) dvdedition = "";

            // If neither host resolves, the method warns and returns before any request is made.
            try {
                System.Net.Dns.GetHostEntry("www.netflix.com");
            } catch {
                try {
                    System.Net.Dns.GetHostEntry("movies.netflix.com");
                } catch {
                    LoadDVD.DVDProfilerAPI.ShowNotification("Netflix Site Not Reachable", "Warning");
                    return false;
                }
            }
            // Title and response are both lowercased so the exact XPath attribute comparisons
            // ignore case.
            dvdtitle = dvdtitle.ToLower();
            dvdedition = dvdedition.ToLower();

            OAuthRequest("http://api-public.netflix.com/catalog/titles", dvdtitle, 5, out results);
            NetflixXML = results;
            results = results.ToLower();
            // An empty response returns here because LoadXml rejects empty text; malformed XML at
            // the next line is not caught.
            if (results == "") return false;
            xmlDoc.LoadXml(results);

            XmlNode titleNode;

            XmlNode tempxml, idnode, yearnode;
            try {
                // Double quotes in the title and edition become apostrophes because each XPath
                // literal below is delimited by double quotes.
                dvdtitle = dvdtitle.Replace("\"", "'");
                dvdedition = dvdedition.Replace("\"", "'");
                // With an edition, "alien" and "director's cut" try "alien: director's cut", then
                // "alien:director's cut", then plain "alien".
                if (dvdedition != "") {
                    titleNode = xmlDoc.SelectSingleNode("//catalog_titles/catalog_title/title[(@regular=\"" + dvdtitle + ": " + dvdedition + "\") or (@regular=\"" + dvdtitle + ":" + dvdedition + "\")]");
                    if (titleNode == null) {
                        titleNode = xmlDoc.SelectSingleNode("//catalog_titles/catalog_title/title[@regular=\"" + dvdtitle + "\"]");
                    }
                }
                else {
                    // Without an edition, the exact match whose release_year equals the production
                    // year wins; otherwise the first exact match is used.
                    XmlNodeList nodelist = xmlDoc.SelectNodes("//catalog_titles/catalog_title/title[@regular=\"" + dvdtitle + "\"]");
                    titleNode = null;
                    foreach (XmlNode node in nodelist) {
                        tempxml = node.ParentNode;
                        idnode = tempxml.SelectSingleNode("id");
                        yearnode = tempxml.SelectSingleNode("release_year");
                        if (yearnode != null && yearnode.InnerText==dvdproductionyear) {
                            titleNode = node;
                            break;
                        }
                    }

                    if (titleNode == null) titleNode = xmlDoc.SelectSingleNode("//catalog_titles/catalog_title/title[@regular=\"" + dvdtitle + "\"]");
                }


                if (titleNode == null) {
                    // Digits after a space become words, so "rocky 2" is retried as "rocky two".
                    string titlecheck = dvdtitle.Replace(" 1", " one").Replace(" 2"," two").Replace(" 3"," three").Replace(" 4"," four").Replace(" 5"," five");
                    titlecheck = titlecheck.Replace(" 6", " six").Replace(" 7", " seven").Replace(" 8", " eight").Replace(" 9", " nine").Replace(" 0", " zero");
                    titleNode = xmlDoc.SelectSingleNode("//catalog_titles/catalog_title/title[@regular=\"" + titlecheck + "\"]");
                }

                if (titleNode == null) {
                    // The reverse conversion, so "rocky two" is retried as "rocky 2".
                    string titlecheck = dvdtitle.Replace(" one", " 1").Replace(" two"," 2").Replace(" three"," 3").Replace(" four"," 4").Replace(" five"," 5");
                    titlecheck = titlecheck.Replace(" six", " 6").Replace(" seven", " 7").Replace(" eight", " 8").Replace(" nine", " 9").Replace(" zero", " 0");
                    titleNode = xmlDoc.SelectSingleNode("//catalog_titles/catalog_title/title[@regular=\"" + titlecheck + "\"]");
                }
                // Throwing hands control to the catch, which repeats the cascade against the short
                // attribute.
                if (titleNode == null) throw new Exception();
            } catch {
                try {
                    titleNode = xmlDoc.SelectSingleNode("//catalog_titles/catalog_title/title[@short=\"" + dvdtitle + "\"]");
                    if (titleNode == null) {
                        string titlecheck = dvdtitle.Replace(" 1", " one").Replace(" 2", " two").Replace(" 3", " three").Replace(" 4", " four").Replace(" 5", " five");
                        titlecheck = titlecheck.Replace(" 6", " six").Replace(" 7", " seven").Replace(" 8", " eight").Replace(" 9", " nine").Replace(" 0", " zero");
                        titleNode = xmlDoc.SelectSingleNode("//catalog_titles/catalog_title/title[@short=\"" + titlecheck + "\"]");
                    }
                    if (titleNode == null) {
                        string titlecheck = dvdtitle.Replace(" one", " 1").Replace(" two", " 2").Replace(" three", " 3").Replace(" four", " 4").Replace(" five", " 5");
                        titlecheck = titlecheck.Replace(" six", " 6").Replace(" seven", " 7").Replace(" eight", " 8").Replace(" nine", " 9").Replace(" zero", " 0");
                        titleNode = xmlDoc.SelectSingleNode("//catalog_titles/catalog_title/title[@short=\"" + titlecheck + "\"]");
                    }
                    if (titleNode == null) throw new Exception();
                } catch {
                    try {
                        // Last resort: the first title whose regular attribute contains the search
                        // text; if none, the method returns false.
                        titleNode = xmlDoc.SelectSingleNode("//catalog_titles/catalog_title/title[contains(@regular,\"" + dvdtitle + "\")]");
                        if (titleNode == null) throw new Exception();
                    } catch {
                        return found;
                    }
                }
            }


            if (titleNode != null) {
                idnode = titleNode.ParentNode.SelectSingleNode("id");
                yearnode = titleNode.ParentNode.SelectSingleNode("release_year");
                if (idnode != null & yearnode != null) {
                    id = idnode.InnerText;
                    // A candidate counts only if its release_year equals either the release or the
                    // production year and it has an id.
                    if ((yearnode.InnerText == dvdrelease | yearnode.InnerText == dvdproductionyear) & id != "") {
                        try {
                            // idnode is reused for the link element; its href becomes movieurl.
                            idnode = titleNode.ParentNode.SelectSingleNode("link[@rel=\"alternate\" and @title=\"web page\"]");
                        } catch (Exception ex) {
                            MessageBox.Show(ex.Message);
                        }
                        if (idnode != null) movieurl = idnode.Attributes["href"].Value;

                        // The position found in the lowercased copy slices the same span from
                        // NetflixXML, giving back the URL in its original case.
                        int pos = results.IndexOf(movieurl);
                        if (pos >= 0) {
                            movieurl = NetflixXML.Substring(pos, movieurl.Length);
                        }

                        if (id != "") {
                            // The id is the title's full catalog URL, so appending a path segment
                            // forms the availability request.
                            OAuthRequest(id + "/format_availability", "", 5, out results);
                            if (results != "") {
                                xmlDoc.LoadXml(results);
                                // instant is true when any availability category is labelled
                                // instant.
                                XmlNode Format = xmlDoc.SelectSingleNode("//delivery_formats/availability/category[@label=\"instant\"]");
                                instant = Format == null ? false : true;
                                if (instant & movieurl!="") {
                                    // The movie id is the text after the last slash, so a URL
                                    // ending in /12345 gives movieid=12345.
                                    int PosSlash = movieurl.LastIndexOf("/");
                                    string urlid = movieurl.Substring(PosSlash + 1);
                                    InstantURL = "http://movies.netflix.com/WiPlayer?movieid=" + urlid;
                                }
                                else {
                                    // Cleared when not instant or when there is no URL; an empty
                                    // availability response leaves the previous InstantURL
                                    // unchanged.
                                    InstantURL = "";
                                }
                            }
                        }
                    }
                        

                    // Navigation completes later, so NetflixTrailer, cleared at entry, may still
                    // be empty when this returns.
                    if (movieurl != "") {
                        Netflix.NetflixViewer nfv = new Netflix.NetflixViewer();
                        nfv.webResults.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webResults_DocumentCompleted);
                        nfv.webResults.Navigate(movieurl);
                        found = true;
                    }
                    else {
                        // Also reached when the year check failed, because movieurl then stays
                        // empty.
                        NetflixAvailable = false;
                        NetflixTrailer = "";
                        found = false;
                        return found;
                    }

                    found = true;
                }
            }
            else {
                found = false;
            }
            return found;          
        }

        /// <summary>
        /// Removes all spaces from the page HTML, finds trailerUrl:" (12 characters) and takes the
        /// text up to the next quote and comma; a match at index 0 is ignored.
        /// </summary>
        private static void webResults_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
            string results = ((WebBrowser)sender).Document.Body.InnerHtml.ToString();
            int startPos = results.Replace(" ","").IndexOf("trailerUrl:\"");
            if (startPos > 0) {
                results = results.Replace(" ","").Substring(startPos + 12);
                int endPos = results.IndexOf("\",");
                if (endPos > 0) {
                    NetflixTrailer = results.Substring(0, endPos);
                }
            }
        }

        /// <summary>
        /// Shows the unhandled exception's full text in a message box.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            MessageBox.Show("Please report this error in the Forum: " + e.ExceptionObject.ToString(), "NetFlix Error");
        }
    }

}
