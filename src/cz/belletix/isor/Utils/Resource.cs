using System.Reflection;
using System.Resources;
using System.Threading;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Trida, ktera pristup do resource souboru.
    /// </summary>
    public class Resource
    {
        /// <summary>
        /// Manager zabezpecujici pristup do resource souboru.
        /// </summary>
        static private ResourceManager resMan
            = new ResourceManager("Utils.res.Resource",
               Assembly.GetExecutingAssembly());
        /// <summary>
        /// Vraci z resourced souboru pozadovaný textový reťezec.
        /// </summary>
        /// <param name="name">Klíč pro daný text v resource souboru</param>
        /// <returns>Vraci z resourced souboru pozadovaný textový reťezec.</returns>
        public static string GetString(string name)
        {
            string s = resMan.GetString(name);

            return s ?? "";
        }
        /// <summary>
        /// Funce pro ziskani cesty k obrazkum pro stale resp. pro dynamicke generovane grafy.
        /// </summary>
        /// <param name="filename">Jmeno pozadovaneho souboru.</param>
        /// <returns>Cesta k pozadovanemu souboru</returns>
        public static string GetImagePath(string filename)
        {
            return Util.AppPathWithSlash() + "images/" + Thread.CurrentThread.CurrentUICulture.Name + "/" + filename;
        }

        /// <summary>
        /// Funce pro ziskani cesty k excelum
        /// </summary>
        /// <param name="filename">Jmeno pozadovaneho souboru.</param>
        /// <returns>Cesta k pozadovanemu souboru</returns>
        public static string GetExcelPath(string filename)
        {
            return Util.AppPathWithSlash() + "Excels/" + filename;
        }
    }
}
