namespace LoadDVD
{
    /// <summary>
    /// Where each link category starts on a profile's online page: one entry a page header, in
    /// the page's order, with the category and use letters its links get. An index stays 0 until its header
    /// is found; EndOfFile, the last entry, marks the end of the page.
    /// </summary>
    internal class MyLinksCategories
    {
        internal class Category
        {
            internal string linkCat = "", linkUse = "";
            internal int index;
        }

        internal Category[] cats;
        internal int Official = 0, FanSite = 1, Trailers = 2, Reviews = 3, Rating = 4, GeneralInfo = 5, Games = 6, EndOfFile = 7;

        internal MyLinksCategories()
        {
            cats = new Category[EndOfFile + 1];
            for (int i = 0; i < cats.Length; i++) cats[i] = new Category();
        }
    }
}
