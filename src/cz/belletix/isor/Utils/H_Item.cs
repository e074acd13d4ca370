/*
 * Holds a page identifier and its parameter as public strings.
 */
using System.Web;

namespace cz.belletix.isor.Utils
{
    public class H_Item
    {
        public string pageId;
        public string pageParam;

    }
}
