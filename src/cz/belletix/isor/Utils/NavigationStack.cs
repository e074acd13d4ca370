using System;
using System.Web;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Zasobnik navstivenych URL-adres pro navigaci zpet
    /// </summary>
    public class NavigationStack
    {
        private const string sessionKeyNavigationStack = "NavigationStack";

        #region Internal classes

        /// <summary>
        /// Struktura zaznamu (informaci) o jedne URL-adrese
        /// </summary>
        public class UrlInfo
        {
            private string m_stPgUrl;
            private string m_stFullUrl;

            /// <summary>
            /// Adresa stranky (bez URL parametru)
            /// </summary>
            public string PgUrl
            {
                get { return m_stPgUrl; }
                set { m_stPgUrl = value; }
            }
            /// <summary>
            /// Plna adresa stranky (vcetnen URL parametru)
            /// </summary>
            public string FullUrl
            {
                get { return m_stFullUrl; }
                set { m_stFullUrl = value; }
            }

            /// <summary>
            /// Konstruktor
            /// </summary>
            /// <param name="stPgUrl">Adresa stranky (bez URL parametru)</param>
            /// <param name="stFullUrl">Plna adresa stranky (vcetnen URL parametru)</param>
            public UrlInfo(string stPgUrl, string stFullUrl)
            {
                m_stPgUrl = stPgUrl;
                m_stFullUrl = stFullUrl;
            }
            /// <summary>
            /// Konstruktor
            /// </summary>
            /// <param name="auparams">Objekt s informacemi o URL-adrese</param>
            public UrlInfo(AppUrlParameters auparams)
            {
                m_stPgUrl = auparams.PgUrl;
                m_stFullUrl = Util.PgUrl + "?" + auparams.GetUrlParamString(false);
            }
        }

        #endregion

        private System.Collections.Stack m_stack;

        /// <summary>
        /// Urovne zanoreni (s kolika hodnotami je zaplnen zasobnik)
        /// </summary>
        public int NestingLevel { get { return m_stack.Count; } }
        /// <summary>
        /// Je zasobnik(historie zaznamu) prazdny?
        /// </summary>
        public bool IsEmpty { get { return m_stack.Count == 0; } }
        /// <summary>
        /// Zasobnik je prazdny nebo obsahuje jenom adresu pageUrl
        /// </summary>
        public bool IsOnlyThisPage(string pageUrl)
        {
            return m_stack.Count == 0 || (m_stack.Count == 1 && ((UrlInfo)m_stack.Peek()).PgUrl == pageUrl);
        }
        /// <summary>
        /// Vrati objekt NavigationStack z aktualni session (pokud v ni neni, vytvori jej)
        /// </summary>
        /// <returns>Objekt NavigationStack aktualni session.</returns>
        public static NavigationStack GetNS()
        {
            NavigationStack ns = null;

            System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session; 

            if (Session[sessionKeyNavigationStack] != null)             // Objekt NS v session jiz existuje
            {
                ns = (NavigationStack)(Session[sessionKeyNavigationStack]);    // Nacteni existujiciho objektu
            }
            else
            {
                ns = new NavigationStack();                                 // Vytvoreni noveho objektu
                Session.Add(sessionKeyNavigationStack, ns);                    // Ulozeni objektu do session
            }
            return ns;
        }

        private NavigationStack()
        {
            m_stack = new System.Collections.Stack();
        }

        /// <summary>
        /// Uloží novou URL-adresu na vrchol zásobníku.
        /// </summary>
        /// <param name="stPgUrl">Nová adresa stránky (bez URL parametrů)</param>
        /// <param name="stFullUrl">Plná URL-adresa (včetně URL parametrů)</param>
        /// <returns>Úroveň zanoření (nové URL je na této úrovni)</returns>
        public int PushUrl(string stPgUrl, string stFullUrl)
        {
            m_stack.Push(new UrlInfo(stPgUrl, stFullUrl));
            return m_stack.Count;
        }
        /// <summary>
        /// Uloží novou URL-adresu na vrchol zásobníku.
        /// </summary>
        /// <param name="auparams">Nová URL-adresa, tvarovaná jako instance datové struktury AppUrlParameters</param>
        /// <returns>Úroveň zanoření (nové URL je na této úrovni)</returns>
        public int PushUrl(AppUrlParameters auparams)
        {
            m_stack.Push(new UrlInfo(auparams));
            return m_stack.Count;
        }
        /// <summary>
        /// Uloží novou URL-adresu na vrchol zásobníku, ale pouze, pokud se neshoduje s adresou uložendou na vrcholu již nyní (pak jen o tuto hodnotu změní)
        /// </summary>
        /// <param name="stPgUrl">Nová adresa stránky (bez URL parametrů)</param>
        /// <param name="stFullUrl">Plná URL-adresa (včetně URL parametrů)</param>
        /// <returns>Úroveň zanoření (nové URL je na této úrovni)</returns>
        public int PushOrSetTopUrl(string stPgUrl, string stFullUrl)
        {
            return PushOrSetTopUrl(new UrlInfo(stPgUrl, stFullUrl));
        }
        /// <summary>
        /// Uloží novou URL-adresu na vrchol zásobníku, ale pouze, pokud se neshoduje s adresou uložendou na vrcholu již nyní (pak jen o tuto hodnotu změní)
        /// </summary>
        /// <param name="stPgUrl">Nová adresa stránky (bez URL parametrů)</param>
        /// <param name="stFullUrl">Plná URL-adresa (včetně URL parametrů)</param>
        /// <returns>Úroveň zanoření (nové URL je na této úrovni)</returns>
        public int PushOrSetTopUrlWithParams(string stPgUrl, string stFullUrl)
        {
            return PushOrSetTopUrlWithParams(new UrlInfo(stPgUrl, stFullUrl));
        }
        /// <summary>
        /// Uloží novou URL-adresu na vrchol zásobníku, ale pouze, pokud se neshoduje s adresou uložendou na vrcholu již nyní (pak jen o tuto hodnotu změní)
        /// </summary>
        /// <param name="auparams">Nová URL-adresa, tvarovaná jako instance datové struktury AppUrlParameters</param>
        /// <returns>Úroveň zanoření (nové URL je na této úrovni)</returns>
        public int PushOrSetTopUrl(AppUrlParameters auparams)
        {
            return PushOrSetTopUrl(new UrlInfo(auparams));
        }
        /// <summary>
        /// Uloží novou URL-adresu na vrchol zásobníku, ale pouze, pokud se neshoduje s adresou uložendou na vrcholu již nyní (pak jen o tuto hodnotu změní)
        /// </summary>
        /// <param name="auparams">Nová URL-adresa, tvarovaná jako instance datové struktury AppUrlParameters</param>
        /// <returns>Úroveň zanoření (nové URL je na této úrovni)</returns>
        public int PushOrSetTopUrlWithParams(AppUrlParameters auparams)
        {
            return PushOrSetTopUrlWithParams(new UrlInfo(auparams));
        }
        /// <summary>
        /// Uloží novou URL-adresu na vrchol zásobníku, ale pouze, pokud se neshoduje s adresou uložendou na vrcholu již nyní (pak jen o tuto hodnotu změní)
        /// </summary>
        /// <param name="uiUrlToSet">Informace o nové adrese, dodané jako instance datové struktury UrlInfo</param>
        /// <returns>Úroveň zanoření (nové URL je na této úrovni)</returns>
        public int PushOrSetTopUrl(NavigationStack.UrlInfo uiUrlToSet)
        {
            if (m_stack.Count > 0 && ((UrlInfo)(m_stack.Peek())).PgUrl == uiUrlToSet.PgUrl)
            {
                ((UrlInfo)(m_stack.Peek())).FullUrl = uiUrlToSet.FullUrl;
            }
            else
            {
                m_stack.Push(uiUrlToSet);
            }
            return m_stack.Count;
        }

        /// <summary>
        /// Uloží novou URL-adresu na vrchol zásobníku, ale pouze, pokud se neshoduje s adresou uložendou na vrcholu již nyní (pak jen o tuto hodnotu změní)
        /// </summary>
        /// <param name="uiUrlToSet">Informace o nové adrese, dodané jako instance datové struktury UrlInfo</param>
        /// <returns>Úroveň zanoření (nové URL je na této úrovni)</returns>
        public int PushOrSetTopUrlWithParams(NavigationStack.UrlInfo uiUrlToSet)
        {
            if (m_stack.Count > 0 && ((UrlInfo)(m_stack.Peek())).FullUrl == uiUrlToSet.FullUrl)
            {
                ((UrlInfo)(m_stack.Peek())).FullUrl = uiUrlToSet.FullUrl;
            }
            else
            {
                m_stack.Push(uiUrlToSet);
            }
            return m_stack.Count;
        }

        /// <summary>
        /// Vrati plnou URL-adresu z vrcholu zasobniku (vcetne URL parametru)
        /// </summary>
        /// <returns>Plna URL-adresa uchovana na vrcholu zasobniku.</returns>
        public string GetTopFullUrl()
        {
            return ((UrlInfo)(m_stack.Peek())).FullUrl;
        }
        /// <summary>
        /// Vrati adresu stranky(bez url parametru) ze zasobniku
        /// </summary>
        /// <returns>Adresa stranky (bez url parametru) uchovana na vrcholu zasobniku</returns>
        public string GetTopPgUrl()
        {
            return ((UrlInfo)(m_stack.Peek())).PgUrl;
        }
        /// <summary>
        /// Vrati informaci o URL ze zasobniku jako UrlInfo
        /// </summary>
        /// <returns>Informaci o URL ze zasobniku jako UrlInfo</returns>
        public UrlInfo GetTopUrlInfo()
        {
            return (UrlInfo)(m_stack.Peek());
        }
        /// <summary>
        /// Urci, zda-li na vrcholu zasobniku je URL-adresa, pro kterou je danou strankou samotnou.
        /// </summary>
        /// <param name="stPgUrl">URL adresa stranky (bez url parametru) s kterou se porovnava url na vrcholu zasobniku</param>
        /// <returns>Na vrcholu misto v zasobniku je URL-adresa, pro kterou je danou strankou samotnou.</returns>
        public bool OnTopIs(string stPgUrl)
        {
            return m_stack.Count > 0 && ((UrlInfo)(m_stack.Peek())).PgUrl.ToLower() == stPgUrl.ToLower();
        }
        /// <summary>
        /// Nastavi novou plnou URL-adresu (vcetne url parametru) na vrchol zasobniku
        /// </summary>
        /// <param name="stFullUrl">Nova URL-adresa, tvarovana jako plna URL</param>
        public void SetTopUrl(string stFullUrl)
        {
            ((UrlInfo)(m_stack.Peek())).FullUrl = stFullUrl;
        }
        /// <summary>
        /// Nastavi novou adresu, bez url parametru a plnou URL-adresu (vcetne url parametru) na vrchol zasobniku
        /// </summary>
        /// <param name="stPgUrl">Nova URL-adresa, tvarovana jako adresa stranky</param>
        /// <param name="stFullUrl">Nova URL-adresa, tvarovana jako plna URL</param>
        public void SetTopUrl(string stPgUrl, string stFullUrl)
        {
            ((UrlInfo)(m_stack.Peek())).PgUrl = stPgUrl;
            ((UrlInfo)(m_stack.Peek())).FullUrl = stFullUrl;
        }
        /// <summary>
        /// Nastavi novou adresu, bez url parametru a plnou URL-adresu (vcetne url parametru) na vrchol zasobniku
        /// </summary>
        /// <param name="auparams">Nova URL-adresa, tvarovana jako instance datove struktury AppUrlParameters</param>
        public void SetTopUrl(AppUrlParameters auparams)
        {
            ((UrlInfo)(m_stack.Peek())).PgUrl = auparams.PgUrl;
            ((UrlInfo)(m_stack.Peek())).FullUrl = Util.PgUrl + "?" + auparams.GetUrlParamString(false);
        }

        /// <summary>
        /// Vyjme URL z vrcholu zasobniku a vrati je.
        /// </summary>
        /// <returns>Vrati URL-adresu z vrcholu zasobniku (a vyjme jej z nej).</returns>
        public string PopUrl()
        {
            return ((UrlInfo)(m_stack.Pop())).FullUrl;
        }
        /// <summary>
        /// Vyjme URL nejvyssim prvkem zasobniku za predpokladu, ze nejvyssi URL-adresa v zasobniku je rozna od te, kterou dodava aktualni stranka.
        /// Exception: pokud zasobnik neobsahuje jinou adresu nez adresu aktualni stranky
        /// </summary>
        /// <param name="stCurrentPgUrl">Aktualni URL-adresa stranky</param>
        /// <returns>Nalezena zpetna URL-adresa.</returns>
        public string PopUrl(string stCurrentPgUrl)
        {
            return PopUrl(stCurrentPgUrl, (string)null);
        }

        /// <summary>
        /// Vyjme URL nejvyssim prvkem zasobniku za predpokladu, ze nejvyssi URL-adresa v zasobniku je rozna od te, kterou dodava aktualni stranka.
        /// </summary>
        /// <param name="stCurrentPgUrl">Aktualni URL-adresa stranky</param>
        public string PopUrlFullUrl(string stCurrentPgUrl)
        {
            return PopUrlFullUrl(stCurrentPgUrl, null);
        }

        /// <summary>
        /// Vyjme URL nejvyssim prvkem zasobniku za predpokladu, ze nejvyssi URL-adresa v zasobniku je rozna od te, kterou dodava aktualni stranka.
        /// </summary>
        /// <param name="stCurrentPgUrl">Aktualni URL-adresa stranky</param>
        /// <param name="aupAlternateUrlParams">Alternativni URL-adresa, kterou bude funkce vracet, pokud zasobnik URL nebude mit odkud vybrat</param>
        public string PopUrl(string stCurrentPgUrl, AppUrlParameters aupAlternateUrlParams)
        {
            return PopUrl(stCurrentPgUrl, Util.PgUrl + "?" + aupAlternateUrlParams.GetUrlParamString(false));
        }

        /// <summary>
        /// Vyjme URL nejvyssim prvkem zasobniku za predpokladu, ze nejvyssi URL-adresa v zasobniku je rozna od te, kterou dodava aktualni stranka.
        /// </summary>
        /// <param name="stCurrentPgUrl">Aktualni URL-adresa stranky</param>
        /// <param name="stReturnUrlWhenStackIsEmpty">Alternativni URL-adresa, kterou metoda vrati, pokud zasobnik obsahue jen URL aktualni stranky</param>
        /// <returns>Nalezena zpetna URL-adresa; pokud ji nelze najit a alternativa neni zadana, vyhodi InvalidOperationException.</returns>
        public string PopUrl(string stCurrentPgUrl, string stReturnUrlWhenStackIsEmpty)
        {
            string stFullUrl = null;
            while (m_stack.Count > 0 && ((UrlInfo)(m_stack.Peek())).PgUrl == stCurrentPgUrl)
            {
                m_stack.Pop();
            }
            if (m_stack.Count > 0)
            {
                stFullUrl = ((UrlInfo)(m_stack.Pop())).FullUrl;
            }
            else if (stReturnUrlWhenStackIsEmpty != null && stReturnUrlWhenStackIsEmpty.Trim().Length > 0)
            {
                stFullUrl = stReturnUrlWhenStackIsEmpty;
            }
            else
            {
                throw new System.InvalidOperationException("The URL-navigation stack is empty and no alternative has been given!");
            }
            return stFullUrl;
        }
        public string PopUrlWithParam(string aCurrentPgUrl, string aParamName, AppUrlParameters aParams)
        {
            string retVal = null;
            string vParam = aParamName + "=" + aParams[aParamName].ToString();
            while (m_stack.Count > 0 && ((UrlInfo)(m_stack.Peek())).PgUrl == aCurrentPgUrl
                && (((UrlInfo)(m_stack.Peek())).FullUrl.Replace('?', '&') + "&").IndexOf("&" + vParam + "&") > -1)
            {
                m_stack.Pop();
            }
            if (m_stack.Count > 0)
            {
                retVal = ((UrlInfo)(m_stack.Pop())).FullUrl;
            }
            else
            {
                throw new System.InvalidOperationException("The URL-navigation stack is empty and no alternative has been given!");
            }
            return retVal;
        }

        /// <summary>
        /// Vyjme URL nejvyssim prvkem zasobniku za predpokladu, ze nejvyssi URL-adresa v zasobniku je rozna od te, kterou dodava aktualni stranka
        /// </summary>
        /// <param name="stCurrentPgUrl">Aktualni URL-adresa stranky</param>
        /// <param name="stReturnUrlWhenStackIsEmpty">Alternativni URL-adresa, kterou metoda vrati, pokud zasobnik obsahue jen URL aktualni stranky</param>
        /// <returns>Nalezena zpetna URL-adresa; pokud ji nelze najit a alternativa neni zadana, vyhodi InvalidOperationException.</returns>
        public string PopUrlFullUrl(string stCurrentPgUrl, string stReturnUrlWhenStackIsEmpty)
        {
            string stFullUrl = null;

            while (m_stack.Count > 0 && ((UrlInfo)(m_stack.Peek())).FullUrl == stCurrentPgUrl)
            {
                m_stack.Pop();
            }
            if (m_stack.Count > 0)
            {
                stFullUrl = ((UrlInfo)(m_stack.Pop())).FullUrl;
            }
            else if (stReturnUrlWhenStackIsEmpty != null && stReturnUrlWhenStackIsEmpty.Trim().Length > 0)
            {
                stFullUrl = stReturnUrlWhenStackIsEmpty;
            }
            else
            {
                throw new System.InvalidOperationException("The URL-navigation stack is empty and no alternative has been given!");
            }
            return stFullUrl;
        }

        public string FindUrlPopItAndCutRest(string stPgUrl)
        {
            return FindUrlAndCutRest(stPgUrl, false);
        }

        public string FindUrlAndMakeItTop(string stPgUrl)
        {
            return FindUrlAndCutRest(stPgUrl, true);
        }

        /// <summary>
        /// Vyhleda ve vsech zaznamech v zasobniku adresu a odriza vsechna nadrazena URL-zaznamy.
        /// </summary>
        /// <param name="stPgUrl">Adresa stránky k vyhledání bez URL parametrů.</param>
        /// <param name="bKeepOnTop">True: Po vyjmuti nalezeneho URL z vrcholu bude URL-adresa v zásobníku vrácena na místo v zásobníku; false: vyjme takové URL</param>
        /// <returns>Provede se "pop", tj. je vyjmuta URL-adresa nejvyšší na zásobníku pokud je adresa, o které je položen argument stPgUrl. Jinak vraci null.</returns>
        private string FindUrlAndCutRest(string stPgUrl, bool bKeepOnTop)
        {
            string stFullUrl = null;

            foreach (UrlInfo uitem in m_stack)
            {
                if (uitem.PgUrl == stPgUrl)
                {
                    stFullUrl = uitem.FullUrl;
                    break;
                }
            }
            if (stFullUrl != null)
            {
                while (m_stack.Count > 0 && ((UrlInfo)(m_stack.Peek())).PgUrl != stPgUrl)
                {
                    m_stack.Pop();
                }
                if (m_stack.Count > 0)
                {
                    if (bKeepOnTop)
                        stFullUrl = ((UrlInfo)(m_stack.Peek())).FullUrl;
                    else
                        stFullUrl = ((UrlInfo)(m_stack.Pop())).FullUrl;
                }
            }
            return stFullUrl;
        }
        /// <summary>
        /// Zkasuje cely obsah zásobníku
        /// </summary>
        public void Clear()
        {
            m_stack.Clear();
        }
    }
}
