using System;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Historie zobrazovaneho dialogu vyuzivajici pole me statickych promenne, ktere definuji dialogy, zaznamenavaji se jejich ID a volitelne param pro zobrazeni pozadovaneho dialogu.
    /// </summary>
    public class History
    {
        /// <summary>
        /// key do session, pod kterym se ulozi instance dotycne tridy.
        /// </summary>
        public static String KEY_HISTORY = "FieldOfHistory_keyDeclarator";

        /// <summary>
        /// key do session, pod kterym se bude ulozeny nazev IDcka zobrazovaneho dialogu
        /// </summary>
        public static String KEY_PAGENAME = "HistoryPageName_keyDeclarator";
        public static String KEY_PAGEID = "HistoryPageId_keyDeclarator";
        public static String KEY_FULLURL = "HistoryPageFullUrl_keyDeclarator";


        private const int MXI = 50; //maximalni pocet zaznamu v poli, hodnota by mela byt vetsi nez COFH.
        private const int COFH = 5; // velikost (pocet zaznamu) historie, v ktere se budou konkretni dialogy hledat

        private H_Item[] pole = null;


        /// <summary>
        /// Vytvori instanci tridy, inicializuje pole na akt. velikost. 
        /// </summary>
        public History()
        {
            pole = new H_Item[MXI];

            for (int i = 0; i < MXI; i++)
            {
                pole[i] = new H_Item(); //INICIALIZACE POLE NA AKTUALNI VELIKOST
                pole[i].pageId = "";
            }
        }

        /// <summary>
        /// Prida dialog na prvni volne misto, existuje-li danej dialog s jakymkoliv paramem, nahradi ho za aktualni volani dialogu
        /// </summary>
        /// <param name="pageId">id dialogu</param>
        /// <param name="pageParam">param dialogu</param>
        public void InsertHItem(String pageId, String pageParam)
        {
            var firstEmptyPosition = MXI;
            for (var i = 0; i < MXI; i++)
            {
                if (pole[i].pageId == pageId)
                {
                    for (var j = i; j < MXI; j++)
                    {
                        pole[j].pageId = "";
                        pole[j].pageParam = "";
                    }
                }

                if ((pole[i].pageId == "") && (i < firstEmptyPosition))
                {
                    firstEmptyPosition = i;
                }

            }


            if (firstEmptyPosition == MXI)
            {
                for (var j = 0; j < MXI; j++)
                {
                    pole[j].pageId = "";
                    pole[j].pageParam = "";
                }

                firstEmptyPosition = 0;
            }


            pole[firstEmptyPosition].pageId = pageId;
            pole[firstEmptyPosition].pageParam = pageParam;
        }

        /// <summary>
        /// Z indexu vraci lokaci v historii, v ktere je index daneho url
        /// </summary>
        /// <param name="indexCOFH">index daneho dialogu v historii.</param>
        public H_Item GetHItem(int indexCOFH)
        {
            int firstEmptyPosition = MXI;
            int i;
            for (i = 0; i < MXI; i++)
            {
                if ((pole[i].pageId == "") && (i < firstEmptyPosition))
                    firstEmptyPosition = i;
            }
            int pom = firstEmptyPosition - COFH;
            if (pom < 0)
                pom = 0;
            pom = pom + indexCOFH;
            if (pom >= 0 && pom < MXI)
            {
                if (pole[pom].pageId != "")
                {
                    return pole[pom];
                }
            }
            return null;
        }

        public void InsertParamHItem(String pageId, String pageParam)
        {
            for (int i = 0; i < MXI; i++)
            {
                if ((pole[i].pageId == pageId) && (pole[i].pageParam == ""))
                {
                    pole[i].pageParam = pageParam;
                }
            }
        }

        /// <summary>
        /// removuje kompletni zaznamy v historii.
        /// </summary>
        public void RemoveAllHItems()
        {
            for (int i = 0; i < MXI; i++)
            {
                pole[i].pageId = "";
                pole[i].pageParam = "";
            }
        }

        /// <summary>
        /// Vyhleda v historii zaznamy daneho pageId a vsechny zaznamy od pozice, na ktere se nachazi nalezeny pageId, smaze.
        /// </summary>
        /// <param name="pageId">hledane pageId</param>
        public void RemoveHItemsAt(String pageId)
        {
            for (int i = 0; i < MXI; i++)
            {
                if (pole[i].pageId == pageId)
                {
                    for (int j = i; j < MXI; j++)
                    {
                        pole[j].pageId = "";
                        pole[j].pageParam = "";
                    }
                }
            }
        }

    }
}
