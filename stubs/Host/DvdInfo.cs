// Stand-in for the catalogue host program (the real one can't be had here): one profile of the collection,
// read and changed through IDVDInfo. It works on a copy of the profile's <DVD> element; the host writes the
// copy back to the collection file on SaveDVDToCollection. The format is in the README ("Host stand-in").
using System;
using System.Linq;
using System.Xml.Linq;
using Valsafen.DVDProfilerPlugin;

namespace Host
{
    /// <summary>A copy of one profile of the collection.</summary>
    public class DvdInfo : IDVDInfo
    {
        /// <summary>The attributes of a &lt;Disc&gt;, in the order of GetDiscByIndex's values.</summary>
        static readonly string[] DiscFields = { "DescriptionSideA", "DescriptionSideB", "LabelSideA", "LabelSideB", "DiscIDSideA", "DiscIDSideB", "DualLayeredSideA", "DualLayeredSideB", "Location", "Slot" };

        public readonly XElement X;
        public bool ChangesMade;

        public DvdInfo(XElement profile)
        {
            X = new XElement(profile);
        }

        string Get(string name) => (string)X.Element(name);
        static string Attr(XElement e, string name) => (string)e.Attribute(name) ?? "";
        static bool Flag(XElement e, string name) => (bool?)e?.Attribute(name) ?? false;
        static int Number(XElement e, string name) => (int?)e.Attribute(name) ?? 0;

        public string GetProfileID() => Get("ID");
        public string GetID() => Get("UPC");
        public string GetTitle() => Get("Title");
        public string GetSortTitle() => Get("SortTitle");
        public string GetOriginalTitle() => Get("OriginalTitle");
        public string GetEdition() => Get("Edition");
        public string GetOverview() => Get("Overview");
        public int GetProductionYear() => (int?)X.Element("ProductionYear") ?? 0;
        public DateTime GetDVDReleaseDate() => (DateTime?)X.Element("ReleaseDate") ?? DateTime.MinValue;
        public string GetCollectionNumber() => Get("CollectionNumber");
        public string GetNotes() => Get("Notes");
        public void SetNotes(string notes) => X.SetElementValue("Notes", notes);
        public void SetChangesMadeIndicator(bool changed) => ChangesMade = changed;
        public void GetCustomMediaType(out string customMediaType) => customMediaType = Get("CustomMediaType") ?? "";

        /// <summary>A 12-digit UPC id as 0-12345-67890-1, any other id as it is.</summary>
        public string GetFormattedProfileID()
        {
            string id = GetProfileID() ?? "";
            return id.Length == 12 && id.All(char.IsDigit) ? id.Substring(0, 1) + "-" + id.Substring(1, 5) + "-" + id.Substring(6, 5) + "-" + id.Substring(11) : id;
        }

        public void GetMediaTypes(out bool isDVD, out bool isHDDVD, out bool isBluray)
        {
            XElement m = X.Element("MediaTypes");
            isDVD = Flag(m, "DVD");
            isHDDVD = Flag(m, "HDDVD");
            isBluray = Flag(m, "BluRay");
        }

        /// <summary>The &lt;CustomLinks&gt; element of &lt;MyLinks&gt;, or null when there is none.</summary>
        public string GetMyLinksXML() => X.Element("MyLinks")?.Element("CustomLinks")?.ToString(SaveOptions.DisableFormatting);

        /// <summary>Replaces the My Links with the given &lt;CustomLinks&gt;; null or "" removes them.</summary>
        public void SetMyLinksXML(string xml)
        {
            X.Element("MyLinks")?.Remove();
            if (!string.IsNullOrEmpty(xml)) X.Add(new XElement("MyLinks", XElement.Parse(xml)));
        }

        /// <summary>The profile as &lt;DVD&gt;, with each My Links &lt;L&gt; as a &lt;UserLink&gt;.</summary>
        public string GetXML(bool full)
        {
            XElement x = new XElement(X);
            foreach (XElement link in x.Elements("MyLinks").Descendants("L").ToList()) link.Name = "UserLink";
            return x.ToString(SaveOptions.DisableFormatting);
        }

        XElement Disc(int index) => X.Elements("Discs").Elements("Disc").ElementAt(index);
        static XElement MakeDisc(params object[] values) => new XElement("Disc", DiscFields.Select((n, i) => new XAttribute(n, values[i] ?? "")));

        public int GetDiscCount() => X.Elements("Discs").Elements("Disc").Count();

        public void GetDiscByIndex(int index, out string DescriptionSideA, out string DescriptionSideB, out string LabelSideA, out string LabelSideB, out string DiscIDSideA, out string DiscIDSideB, out bool DualLayeredSideA, out bool DualLayeredSideB, out string Location, out string Slot)
        {
            XElement d = Disc(index);
            DescriptionSideA = Attr(d, "DescriptionSideA");
            DescriptionSideB = Attr(d, "DescriptionSideB");
            LabelSideA = Attr(d, "LabelSideA");
            LabelSideB = Attr(d, "LabelSideB");
            DiscIDSideA = Attr(d, "DiscIDSideA");
            DiscIDSideB = Attr(d, "DiscIDSideB");
            DualLayeredSideA = Flag(d, "DualLayeredSideA");
            DualLayeredSideB = Flag(d, "DualLayeredSideB");
            Location = Attr(d, "Location");
            Slot = Attr(d, "Slot");
        }

        public void SetDiscByIndex(int index, string DescriptionSideA, string DescriptionSideB, string LabelSideA, string LabelSideB, string DiscIDSideA, string DiscIDSideB, bool DualLayeredSideA, bool DualLayeredSideB, string Location, string Slot)
        {
            Disc(index).ReplaceWith(MakeDisc(DescriptionSideA, DescriptionSideB, LabelSideA, LabelSideB, DiscIDSideA, DiscIDSideB, DualLayeredSideA, DualLayeredSideB, Location, Slot));
        }

        public void AddDisc(string DescriptionSideA, string DescriptionSideB, string LabelSideA, string LabelSideB, string DiscIDSideA, string DiscIDSideB, bool DualLayeredSideA, bool DualLayeredSideB, string Location, string Slot)
        {
            if (X.Element("Discs") == null) X.Add(new XElement("Discs"));
            X.Element("Discs").Add(MakeDisc(DescriptionSideA, DescriptionSideB, LabelSideA, LabelSideB, DiscIDSideA, DiscIDSideB, DualLayeredSideA, DualLayeredSideB, Location, Slot));
        }

        XElement Person(string list, int index) => X.Elements(list).Elements("Person").ElementAt(index);
        public int GetCastCount() => X.Elements("Cast").Elements("Person").Count();
        public int GetCrewCount() => X.Elements("Crew").Elements("Person").Count();

        public void GetCastByIndex(int index, out string First, out string Middle, out string Last, out int BYear, out string Alt, out string jobtitle, out bool alternate, out bool dungeons)
        {
            XElement p = Person("Cast", index);
            First = Attr(p, "First");
            Middle = Attr(p, "Middle");
            Last = Attr(p, "Last");
            BYear = Number(p, "BirthYear");
            Alt = Attr(p, "Alt");
            jobtitle = Attr(p, "Job");
            alternate = Flag(p, "Alternate");
            dungeons = Flag(p, "Dungeons");
        }

        public void GetCrewByIndex(int index, out string First, out string Middle, out string Last, out int BYear, out int displayordercrew, out int crewvalue, out string jobtitle)
        {
            XElement p = Person("Crew", index);
            First = Attr(p, "First");
            Middle = Attr(p, "Middle");
            Last = Attr(p, "Last");
            BYear = Number(p, "BirthYear");
            displayordercrew = Number(p, "DisplayOrder");
            crewvalue = Number(p, "CrewValue");
            jobtitle = Attr(p, "Job");
        }
    }
}
