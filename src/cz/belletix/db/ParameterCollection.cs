using System.Collections.Specialized;

namespace cz.belletix.db
{
    /// <summary>
    /// Ordered name and value pairs that DBLib binds as the :name parameters of a query.
    /// </summary>
    public class ParameterCollection : OrderedDictionary
    {
        public void Add(string name, object value)
        {
            base.Add(name, value);
        }
    }
}
