/*
 * Holds one region's name and its four history slots; all start as "0", which Crawl reads as
 * empty, and Crawl overwrites them before Save writes them out.
 */
namespace HMIListGenerator
{
    public class RegionInfo
    {
        public string actualHistory1;
        public string actualHistory2;
        public string actualHistory3;
        public string actualHistory4;
        public string actualregionname;

        public RegionInfo(string actualregionname_)
        {
            actualregionname = actualregionname_;
            actualHistory1 = "0";
            actualHistory2 = "0";
            actualHistory3 = "0";
            actualHistory4 = "0";
        }
    }
}
