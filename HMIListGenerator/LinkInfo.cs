/*
 * Holds one link found by Load: its source region, target region and link name, plus the history
 * values in force where it was read, which are kept private and only set here.
 */
namespace HMIListGenerator
{
    public class LinkInfo
    {
        private string[] actualHistory;
        public string actualregionname;
        public string targetregionname;
        public string linkname;

        public LinkInfo(string[] actualHistory_, string actualregionname_, string targetregionname_, string linkname_)
        {
            actualHistory = actualHistory_;
            actualregionname = actualregionname_;
            targetregionname = targetregionname_;
            linkname = linkname_;
        }
    }
}
