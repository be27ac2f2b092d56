using System;

namespace LoadDVD
{
    /// <summary>
    /// Where each link category starts on a profile's online page (job P25); a placeholder until
    /// that job lands.
    /// </summary>
    internal class MyLinksCategories
    {
        internal class Category
        {
            internal string linkCat, linkUse;
            internal int index;
        }

        internal Category[] cats;
        internal int Official, FanSite, Trailers, Reviews, Rating, GeneralInfo, Games, EndOfFile;

        internal MyLinksCategories() { throw new NotImplementedException(); }
    }
}
