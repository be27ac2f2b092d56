// Stand-in for the catalogue host program's plug-in SDK (the real host can't be had here).
// Only the members that the plug-in calls, with the signatures its callers need.
using System;

namespace Valsafen.DVDProfilerPlugin
{
    /// <summary>What the host calls on a plug-in.</summary>
    public interface IDVDProfilerPlugin
    {
        void Load(IDVDProfilerAPI api);
        void Unload();
        /// <summary>0 error text, 100 menu item id, 101 options, 200/206 ready, 300/301 view plug-in on/off, 400 profile id displayed.</summary>
        void HandleEvent(int EventType, object EventData);
    }

    /// <summary>What the host shows about a plug-in.</summary>
    public interface IDVDProfilerPluginInfo
    {
        string GetName();
        string GetDescription();
        string GetAuthorName();
        string GetAuthorWebsite();
        int GetPluginAPIVersion();
        int GetVersionMajor();
        int GetVersionMinor();
    }

    /// <summary>A host window that holds a plug-in's control.</summary>
    public interface IDVDProfilerPluginHostWindow
    {
        int GetWindowHandle();
        void SetInitialSize(int width, int height);
        void ShowWindow();
        void HideWindow();
        void CloseWindow();
    }

    /// <summary>The host API handed to Load.</summary>
    public interface IDVDProfilerAPI
    {
        string RegisterMenuItem(int formID, int menuID, string path, string caption, int eventID);
        string RegisterMenuItemA(int formID, int menuID, string path, string caption, int eventID, string parentMenu, int shortcutKey, int shortcutShift, bool reserved);
        void UnregisterMenuItem(string token);
        void SetMenuGlyph(string token, byte[] large, byte[] small, string hintTitle, string hintContent);
        void AssignMenuItemToToolbar(string token, string toolbar, bool show);
        void TriggerMenuItem(int formID, int menuID, string path, string caption);
        void RegisterForEvent(int eventType);
        IDVDProfilerPluginHostWindow CreateHostWindow(string caption);
        void FocusMainForm();
        void ShowNotification(string text, string caption);
        string GetLastError();
        IDVDInfo GetDisplayedDVD();
        void DVDByProfileID(out IDVDInfo dvd, string profileID, int p3, int p4);
        bool DisplayDVDPersonalize(IDVDInfo dvd);
        void SaveDVDToCollection(IDVDInfo dvd);
        void ReloadCurrentDVD();
        void SelectDVDByProfileID(string profileID);
        void FlagDVDByProfileID(string profileID, bool flag);
        object GetFlaggedProfileIDs();
        object GetDisplayedProfileIDs(int p);
        void UpdateProfileInListDisplay(string profileID);
        void RequeryDatabase();
        string GetFilterSetAsString(bool p);
        void LoadFilterSetFromString(string filterSet, bool p);
        void GetCastHeadshotInfo(string first, string middle, string last, int birthYear, string profileID, out bool hashead, out bool haspic, out string headshotpath, out string trailerpath);
        void GetCrewHeadshotInfo(string first, string middle, string last, int birthYear, string profileID, out bool hashead, out bool haspic, out string headshotpath, out string trailerpath);
        object GetCastHeadshot(string first, string middle, string last, int birthYear);
        object GetCrewHeadshot(string first, string middle, string last, int birthYear);
        void GetCurrentDatabaseInformation(out string filename, out bool clientofShared, out string gameID);
        string GetDVDProfilerVersion();
        int GetDVDProfilerBuildNumber();
        string GetDefaultOpticalDrive();
        void RunCommandFile(string commandFile);
    }

    /// <summary>One profile of the collection.</summary>
    public interface IDVDInfo
    {
        string GetProfileID();
        string GetFormattedProfileID();
        string GetID();
        string GetTitle();
        string GetSortTitle();
        string GetOriginalTitle();
        string GetEdition();
        string GetOverview();
        int GetProductionYear();
        DateTime GetDVDReleaseDate();
        string GetCollectionNumber();
        string GetNotes();
        void SetNotes(string notes);
        string GetMyLinksXML();
        void SetMyLinksXML(string xml);
        string GetXML(bool full);
        void SetChangesMadeIndicator(bool changed);
        void GetCustomMediaType(out string customMediaType);
        void GetMediaTypes(out bool isDVD, out bool isHDDVD, out bool isBluray);
        int GetDiscCount();
        void GetDiscByIndex(int index, out string DescriptionSideA, out string DescriptionSideB, out string LabelSideA, out string LabelSideB, out string DiscIDSideA, out string DiscIDSideB, out bool DualLayeredSideA, out bool DualLayeredSideB, out string Location, out string Slot);
        void SetDiscByIndex(int index, string DescriptionSideA, string DescriptionSideB, string LabelSideA, string LabelSideB, string DiscIDSideA, string DiscIDSideB, bool DualLayeredSideA, bool DualLayeredSideB, string Location, string Slot);
        void AddDisc(string DescriptionSideA, string DescriptionSideB, string LabelSideA, string LabelSideB, string DiscIDSideA, string DiscIDSideB, bool DualLayeredSideA, bool DualLayeredSideB, string Location, string Slot);
        int GetCastCount();
        int GetCrewCount();
        void GetCastByIndex(int index, out string First, out string Middle, out string Last, out int BYear, out string Alt, out string jobtitle, out bool alternate, out bool dungeons);
        void GetCrewByIndex(int index, out string First, out string Middle, out string Last, out int BYear, out int displayordercrew, out int crewvalue, out string jobtitle);
    }
}
