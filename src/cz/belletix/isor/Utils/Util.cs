using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.isor.Utils;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;


namespace cz.belletix.isor.Utils
{
  /// <summary>
  /// Library of utilities.
  /// </summary>
  public class Util
  {
    /// <summary>
    /// Stringova reprezentace true hodnoty name atributu checkboxu v DB.
    /// </summary>
    public const string dbYes = "Y";
    /// <summary>
    /// Stringova reprezentace false hodnoty name atributu checkboxu v DB.
    /// </summary>
    public const string dbNo = "N";
    private const string LoggedUsers = "LoggedUsers";

    /// <summary>PagesURL.</summary>
    public static string PgUrl
    {
      get { return AppPathWithSlash() + "app/MainFrame.aspx"; }
    }

    public static bool IsSupportedBrowser()
    {
      return ((HttpContext.Current.Request.Browser.Browser == "IE" || HttpContext.Current.Request.Browser.Browser == "InternetExplorer") && HttpContext.Current.Request.Browser.MajorVersion >= 5);
    }

    public static void RblSelectItemByValue(RadioButtonList rbl, string val)
    {
      ListItem item = rbl.Items.FindByValue(val);
      if (item != null)
        item.Selected = true;
    }

    public static void SelectItemByValue(ListItemCollection lic, string value)
    {
      ListItem li = lic.FindByValue(value);
      if (li != null)
      {
        foreach (ListItem i in lic)
        {
          i.Selected = false;
        }
        li.Selected = true;
      }
    }
    public static void SelectItemByText(ListItemCollection lic, string text)
    {
      ListItem li = lic.FindByText(text);
      if (li != null)
      {
        foreach (ListItem i in lic)
        {
          i.Selected = false;
        }
        li.Selected = true;
      }
    }

    public static object CbGetSelectedValue(DropDownList cb)
    {
      return ((cb.SelectedItem != null) ? cb.SelectedItem.Value : DBNull.Value);
    }
    public static object CbGetSelectedIntValue(DropDownList cb)
    {
      return ((cb.SelectedItem != null) ? (object)Convert.ToInt32(cb.SelectedItem.Value) : DBNull.Value);
    }

    public static void CbSelectItemByText(DropDownList cb, string text)
    {
      SelectItemByText(cb.Items, text);
    }

    public static long ConvertObjectToInt64(object num)
    {
      if (num == null || string.IsNullOrEmpty(num.ToString()))
        return long.MinValue;

      return Convert.ToInt64(num);
    }

    public static long? ConvertObjectToNullableLong(object num)
    {
      if (num == null)
        return null;

      try
      {
        return Convert.ToInt64(num);
      }
      catch (Exception)
      {
        return null;
      }
    }

    public static void CbSelectItemByValue(DropDownList cb, string val)
    {
      SelectItemByValue(cb.Items, val);
    }

    /// <summary>
    /// Returns the current output directory with a terminator slash at the end.
    /// </summary>
    /// <returns></returns>
    public static string AppPathWithSlash()
    {
      string app = HttpContext.Current.Request.ApplicationPath;
      if (!(app.EndsWith("/")))
        app = app + "/";
      return app;

    }


    /// <summary>
    /// Cropping leftover part of text
    /// </summary>
    /// <param name="text">cropped text</param>
    /// <param name="maxLength">max length of string</param>
    /// <returns>cropped string</returns>
    public static string CropString(string text, int maxLength)
    {
      if (text.Length <= maxLength)
        return text;

      return text.Remove(maxLength);
    }

    /// <summary>
    /// Converts parameter string into the one readable for java scripting.
    /// quots, apostrophies, NewLine, ..., are escaped.
    /// </summary>
    /// <param name="text">string to convert</param>
    /// <returns>converted string</returns>
    public static string ConvertStringForJS(string text)
    {
      return HttpUtility.JavaScriptStringEncode(text);
    }


    /// <summary>
    /// Breaks the words in the given string based on a given max length of each word.
    /// Only single words (so-called parser1-delimited) whose length exceeds the
    /// '<paramref>max_length</paramref>'-parameter are insterted with break-line-characters.
    /// </summary>
    /// <param name="str_in">input string</param>
    /// <param name="parser1">the word parser, typically a space character</param>
    /// <param name="parser2">the character that gets inserted to the end of the input string</param>
    /// <param name="max_length">maximum length of a word in the resulting string</param>
    /// <returns></returns>
    public static string ParseLongString(string str_in, char parser1, char parser2, int max_length)
    {
      int act_length = 0;
      string result = "";
      for (int i = 0; i < str_in.Length; i++)
      {
        act_length++;
        if (str_in[i].Equals(parser1))
          act_length = 0;

        if (act_length > max_length)
        {
          result = result + str_in[i] + parser2;
          act_length = 0;
        }
        else
          result += str_in[i];
      }
      return result;
    }


    /// <summary>
    /// Universal text parser. Text delimited with '<paramref>parser</paramref>' is 
    /// displayed in separed row of the table. 
    /// </summary>
    /// <param name="ptab_in">table which will be filled in</param>
    /// <param name="str_in">string that will be split</param>
    /// <param name="parser">delimiter</param>
    public static void ParseTextToTable(Table ptab_in, string str_in, char parser)
    {
      str_in = ParseLongString(str_in, ' ', parser, 55);
      string[] arr_local = str_in.Split(parser);

      for (int i = 0; i < arr_local.Length; i++)
      {
        TableRow aRow = new TableRow();
        TableCell aCell = new TableCell();
        aCell.Text = arr_local[i];
        aRow.Cells.Add(aCell);
        ptab_in.Rows.Add(aRow);
      }
    }


    /// <summary>
    /// Universal text parser. Text delimited with '<paramref>parser</paramref>' is
    /// displayed on new line.
    /// </summary>
    /// <param name="plab_in">text in label</param>
    /// <param name="str_in">text that will be split</param>
    /// <param name="parser">delimiter</param>
    public static void ParseTextToLabel(Label plab_in, string str_in, char parser)
    {
      str_in = ParseLongString(str_in, ' ', parser, 55);
      string[] arr_local = str_in.Split(parser);

      string aString = "";
      for (int i = 0; i < arr_local.Length; i++)
      {
        if (aString.Length > 0)
          aString = aString + "<BR>";
        aString = aString + arr_local[i];
      }
      plab_in.Text = aString;
    }


    /// <summary>
    /// Shows alert window with the given text.
    /// </summary>
    /// <param name="aPage">The owner of the function, actual displaying page.</param>
    /// <param name="aText">Text to be displayed.</param>
    public static void Alert(Page aPage, string aText)
    {
      StringBuilder sScript = new StringBuilder();

      sScript.AppendLine("<script language='javascript' type='text/javascript'>");
      sScript.AppendLine("  var txt = '" + ConvertStringForJS(aText) + "';");
      sScript.AppendLine("  setTimeout('alert(txt)',100)");
      sScript.AppendLine("</script>");

      aPage.ClientScript.RegisterStartupScript(aPage.GetType(), "Alert", sScript.ToString());
    }


    /// <summary>
    /// Dialog prompt a user for confirmation. The return value is send via 
    /// javascript to the server-side element where the <paramref name="aInputTypeHiddenId"/> 
    /// parameter denotes the hidden element id.
    /// The return value in the hidden element is bool number - 0 (false = Cancel) and 
    /// 1 (true = OK). If no confirmation is made, the form is not submited.
    /// </summary>
    /// <param name="aPage">Form container.</param>
    /// <param name="aText">Body text to be displayed.</param>
    /// <param name="aInputTypeHiddenId">Hidden element where the return value is stored.</param>
    public static void Confirm(Page aPage, string aText, string aInputTypeHiddenId)
    {
      Confirm(aPage, aText, aInputTypeHiddenId, false);
    }


    /// <summary>
    /// Överladené volání funkce Confirm().
    /// </summary>
    /// <param name="aPage">The owner of the function, actual displaying page.</param>
    /// <param name="aText">Text to be displayed.</param>
    /// <param name="aInputTypeHiddenId">Name of the hidden variable in the page.</param>
    /// <param name="aSubmitOnlyOK">Submit je proveden pouze v příapdě OK.</param>
    public static void Confirm(Page aPage, string aText, string aInputTypeHiddenId, bool aSubmitOnlyOK)
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("<script language='javascript'>");
      sb.AppendFormat("var txtConfirm{0} = '{1}';", aInputTypeHiddenId, ConvertStringForJS(aText));
      sb.AppendFormat("setTimeout('getConfirmResult{0}(txtConfirm{0})',100);", aInputTypeHiddenId);

      sb.AppendFormat("function getConfirmResult{0}(txtPrompt)", aInputTypeHiddenId);
      sb.Append("{");
      sb.Append("var bResul = confirm(txtPrompt);");
      sb.AppendFormat("var oHidden = document.getElementById('{0}');", aInputTypeHiddenId);
      sb.Append("oHidden.value = (bResul ? '1' : '0');");

      // potlaceni submitu pro pripad NE
      if (aSubmitOnlyOK)
        sb.Append("if (bResul)");

      sb.Append("document.forms[0].submit();");
      sb.Append("}");
      sb.Append("</script>");

      aPage.ClientScript.RegisterStartupScript(aPage.GetType(), "Confirm" + aInputTypeHiddenId, sb.ToString());
    }


    /// <summary>
    /// Provided functions creates a calendar window. In html, JavaScript calls onclick="f_showcalendar('<id_of_destination_textbox'>,
    /// just after $lt;body_. This calendar and return provided value is designed for date subsystem.
    /// </summary>
    /// <param name="aPage">Parent page</param>
    public static void SetCalendar(Page aPage)
    {
      if (!(aPage.ClientScript.IsStartupScriptRegistered("Calendar")))
      {
        StringBuilder sScript = new StringBuilder();

        sScript.AppendLine("<script language='javascript'>");
        sScript.AppendLine("  var ret;");
        sScript.AppendLine();
        sScript.AppendLine("  function f_showcalendar(Id,ArrangeId)");
        sScript.AppendLine("  {");
        sScript.AppendLine("    var obj = document.getElementById(Id);");
        sScript.AppendLine("    var objArrange = document.getElementById(ArrangeId);");
        sScript.AppendLine("    var temp = objArrange;");
        sScript.AppendLine("    var scrHeight = screen.availHeight;");
        sScript.AppendLine("    var x = window.screenLeft - document.getElementById('main_uc').scrollLeft + FindElementPositionLeft(obj);");
        sScript.AppendLine("    var y = window.screenTop - document.getElementById('main_uc').scrollTop + FindElementPositionTop(obj);");
        sScript.AppendLine("    if ((y+300)>scrHeight) y -= 260; else y += 23;");
        sScript.AppendLine("    ret = window.open ('Calendar.aspx?date=' + obj.value + '&ret=' + Id ,'Calendar','titlebar=no,scrollbars=no,status=no,toolbar=no,menubar=no,location=no,directories=no,resizable=no,width=250,height=180,left='+x+',top='+y);");
        sScript.AppendLine("    ret.focus();");
        sScript.AppendLine("    return false;");
        sScript.AppendLine("  }");
        sScript.AppendLine();
        sScript.AppendLine("  function f_closecalendar()");
        sScript.AppendLine("  {");
        sScript.AppendLine("    if (ret!=null) ret.close();");
        sScript.AppendLine("  }");
        sScript.AppendLine();
        sScript.AppendLine("  window.onfocus = f_closecalendar;");
        sScript.AppendLine();
        sScript.AppendLine("</script>");

        aPage.ClientScript.RegisterStartupScript(aPage.GetType(), "Calendar", sScript.ToString());
      }
    }


    /// <summary>
    /// Increases the number of the logged users with '<paramref>idUser</paramref>'.
    /// </summary>
    /// <param name="app">Aplikacni promenna.</param>
    /// <param name="sessionId">Session ID.</param>
    /// <param name="idUser">Logged users ID.</param>
    public static void SetSessionLoggedUser(HttpApplicationState app, object sessionId, int idUser)
    {
      lock (app)
      {
        Hashtable htb = (Hashtable)app[LoggedUsers];

        if (htb == null)
          htb = new Hashtable();

        if (htb.ContainsKey(sessionId))
          htb[sessionId] = idUser;
        else
          htb.Add(sessionId, idUser);

        app[LoggedUsers] = htb;
      }
    }


    /// <summary>
    /// Removes a logged user from the application variable storage.
    /// </summary>
    /// <param name="app">Aplikacni promenna.</param>
    /// <param name="sessionId">Session ID.</param>
    public static void RemoveSessionLoggedUser(HttpApplicationState app, object sessionId)
    {
      lock (app)
      {
        Hashtable htb = (Hashtable)app[LoggedUsers];

        if (htb != null)
        {
          if (htb.ContainsKey(sessionId))
            htb.Remove(sessionId);

          app[LoggedUsers] = htb;
        }
      }
    }

    /// <summary>
    /// Determines whether the user is logged.
    /// </summary>
    /// <param name="app">Aplikacni promenna.</param>
    /// <param name="idUser">ID User.</param>
    /// <returns>true if logged, otherwise false.</returns>
    public static bool IsUserLogged(HttpApplicationState app, int idUser)
    {
      Hashtable htb = (Hashtable)app[LoggedUsers];
      return (htb != null && htb.ContainsValue(idUser));
    }




    /// <summary>
    /// Returns given url parameter's value. It should be used when no default value is required.
    /// </summary>
    /// <param name="parName">Parameter's name.</param>
    /// <returns>Value of searching name.</returns>
    public static string GetUrlStringParameter(string parName)
    {
      return GetUrlStringParameter(parName, string.Empty);
    }


    /// <summary>
    /// Returns given url parameter's value.
    /// </summary>
    /// <param name="parName">Parameter's name.</param>
    /// <param name="valDefault">Default parameter, if none given in current url.</param>
    /// <returns>Value of searching name.</returns>
    public static string GetUrlStringParameter(string parName, string valDefault)
    {
      string val = HttpContext.Current.Request.Params[parName];
      return ((val != null) ? val : valDefault);
    }


    /// <summary>
    /// Returns given url parameter's value.
    /// </summary>
    /// <param name="parName">Parameter's name.</param>
    /// <returns>Value of searching name.</returns>
    public static object GetUrlIntParameter(string parName)
    {
      string val = HttpContext.Current.Request.Params[parName];
      return ((val != null) ? (object)Convert.ToInt32(val) : null);
    }


    /// <summary>
    /// Returns given url parameter's value.
    /// </summary>
    /// <param name="parName">Parameter's name.</param>
    /// <param name="valDefault">Default parameter, if none given in current url.</param>
    /// <returns>Value of searching name.</returns>
    public static int GetUrlIntParameter(string parName, int valDefault)
    {
      string val = HttpContext.Current.Request.Params[parName];
      return ((val != null) ? Convert.ToInt32(val) : valDefault);
    }


    /// <summary>
    /// Returns given url parameter's value.
    /// </summary>
    /// <param name="parName">Parameter's name.</param>
    /// <returns>Value of searching name.</returns>
    public static object GetUrlInt64Parameter(string parName)
    {
      string val = HttpContext.Current.Request.Params[parName];
      return ((val != null) ? (object)Convert.ToInt64(val) : null);
    }


    /// <summary>
    /// Returns the base url of the web = host url+context root url
    /// </summary>
    /// <returns>Host url+context root url</returns>
    public static string GetServerAppUrl()
    {
      return GetServerUrl(true);
    }


    /// <summary>
    /// Returns the base server url e.g. "http://localhost:80" optionaly including context root url e.g. http://localhost:80/isor
    /// </summary>
    /// <param name="aWithApp">if false then only server url is returned otherwise the context root is added.</param>
    /// <returns>The base server url including of without context</returns>
    public static string GetServerUrl(bool aWithApp)
    {
      int port = Convert.ToInt32(HttpContext.Current.Request.ServerVariables["SERVER_PORT"]);
      bool secure = HttpContext.Current.Request.IsSecureConnection;
      string ret = (secure ? "https://" : "http://") + HttpContext.Current.Request.ServerVariables["SERVER_NAME"];
      if (port != (secure ? 443 : 80))
        ret = ret + ":" + port.ToString();
      if (aWithApp)
        ret += HttpContext.Current.Request.ApplicationPath;

      if (ret[ret.Length - 1] != '/')
        ret += "/";

      return ret;
    }


    /// <summary>
    /// Returns given url parameter's value.
    /// </summary>
    /// <param name="parName">Parameter's name.</param>
    /// <returns>Value of searching name, returns NULL if missing.</returns>
    public static long? GetUrlLongParameter(string parName)
    {
      string val = 
        HttpContext.Current.Request.Params[parName];
      return val == null ? null : (long?)Convert.ToInt64(val);
    }


    public static DateTime MaxDate
    {
      get { return new DateTime(2999, 1, 1); }
    }

    public static bool IsValid(DateTime from, DateTime to)
    {
      DateTime now = DateTime.Now;
      return (from <= now && now <= to);
    }
    
    public static string YesNoString(string s)
    {
      if (s == dbYes)
        return Resource.GetString("Str_Yes");
      if (s == dbNo)
        return Resource.GetString("Str_No");

      return string.Empty;
    }


    public static void SetDataGridPage(DataGrid grid, object page)
    {
      if (page != null)
      {
        try
        {
          int p = Convert.ToInt32(page);
          grid.CurrentPageIndex = p;
        }
        catch
        {
          grid.CurrentPageIndex = 0;
        }
      }
    }


    /// <summary>
    ///  Retourne le sous ensemble d'un DataTable sous forme d'un DataTable
    /// </summary>
    /// <param name="dtSource">Le datatable initiale</param>
    /// <param name="rowFrom">Premier element à copier</param>
    /// <param name="rowTo">dernier element à copier</param>
    /// <returns></returns>
    public static DataTable SelectFromDataTable(DataTable dtSource, int rowFrom, int rowTo)
    {
      DataTable dtReturn = dtSource.Clone();
      if (dtSource.Rows.Count > 0)
        for (int i = rowFrom - 1; i < rowTo; i++)
        {
          if (i > dtSource.Rows.Count - 1)
            break;
          dtReturn.ImportRow(dtSource.Rows[i]);
        }
      return dtReturn;
    }

    /// <summary>
    /// recupere la valeur d'une regular expression
    /// groupe a recupérer appelé "value"
    /// expression reguliere du type : 
    /// " comptasap_online_portletid=\"(?&lt;value&gt;\w+)\""
    /// </summary>
    /// <param name="Source">chaine de caractere sur laquelle appliquer nre</param>
    /// <param name="RegEx">regular expression</param>
    /// <returns>valeur correspondant au nom du groupe "value"</returns>
    public static string GetValueByRegex(string Source, string RegEx)
    {
      string Result = string.Empty; 
      Regex Reg = new Regex(RegEx);
      Match Mat = Reg.Match(Source);
      if (Mat.Success)
        Result = Mat.Groups["value"].Value;
      return Result;
    }


    public static void AssignDataGridHeaderTexts(DataGrid dgGrid, params string[] arrstFieldsAndResx)
    {
      AssignDataGridHeaderTexts(null, null, dgGrid, arrstFieldsAndResx);
    }


    public static void AssignDataGridHeaderTexts(string stNavigateUrlField, string stNavigateUrlFormatString, DataGrid dgGrid, params string[] arrstFieldsAndResx)
    {
      if (stNavigateUrlField != null || stNavigateUrlFormatString != null)
      {
        if (stNavigateUrlField == null || stNavigateUrlFormatString == null)
          throw new ArgumentException("Inconsistency in URL arguments!");
      }

      if (arrstFieldsAndResx.Length % 2 != 0)
        throw new ArgumentException("Impair number of names and header text resx-strings cannot be accepted!");

      Hashtable htb = new Hashtable(arrstFieldsAndResx.Length / 2);

      for (int i = 0; i < arrstFieldsAndResx.Length; i += 2)
        htb.Add(arrstFieldsAndResx[i], arrstFieldsAndResx[i + 1]);

      HyperLinkColumn hlc;
      BoundColumn bc;
      string stField;
      foreach (DataGridColumn dgc in dgGrid.Columns)
      {
        stField = null;

        switch (dgc.GetType().Name)
        {
          case "TemplateColumn":
            continue;

          case "HyperLinkColumn":
            hlc = (HyperLinkColumn)dgc;
            stField = hlc.DataTextField;
            break;

          case "BoundColumn":
            bc = (BoundColumn)dgc;
            stField = bc.DataField;
            break;

          default:
            throw new NotSupportedException(string.Format("The grid column type of '{0}' is not supported here!", dgc.GetType().Name));
        }

        if (!htb.ContainsKey(stField))
          throw new NotSupportedException(string.Format("The column associated with the field '{0}' is not in the given data grid!", stField));

        dgc.HeaderText = Resource.GetString((string)htb[stField]);

        if (dgc is HyperLinkColumn)
        {
          hlc = (HyperLinkColumn)dgc;
          hlc.DataNavigateUrlField = stNavigateUrlField;
          hlc.DataNavigateUrlFormatString = stNavigateUrlFormatString;
        }
      } // foreach (DataGridColumn dgc in dgGrid.Columns)
    }


    /// <summary>
    /// Kontroluje, zda zadany objekt neni null z pohledu .NET ani DB.
    /// </summary>
    /// <param name="oObj"> Kontrolovaný objekt.</param>
    /// <returns> Je-li true, nejedna se o null ve smyslu .NET ani DB.</returns>
    public static bool NotNull(object oObj)
    {
      return (oObj != null && !(oObj is System.DBNull));
    }


    public static object CbGetSelectedInt64Value(DropDownList cb)
    {
      return ((cb.SelectedItem != null && cb.SelectedValue != String.Empty) ? (object)Convert.ToInt64(cb.SelectedItem.Value) : DBNull.Value);
    }


    /// <summary>
    /// Zadaný pole převede do stringu ve formátu 1,2,3.
    /// </summary>
    /// <param name="arroIDs">Pole ID.</param>
    /// <returns>ID oddělená čárkou, pro null prázdný string.</returns>
    public static string ArrOfIDsToString(object[] arroIDs)
    {
      string stIDs;

      if (arroIDs is object[] && arroIDs.Length > 0)
      {
        StringBuilder sb = new StringBuilder();

        for (int iOrderNum = 0; iOrderNum < arroIDs.Length; iOrderNum++)
        {
          sb.Append(arroIDs[iOrderNum].ToString());
          if (iOrderNum < arroIDs.Length - 1) sb.Append(",");
        }
        stIDs = sb.ToString();
      }
      else
        stIDs = string.Empty;

      return stIDs;
    }

    /// <summary>
    /// Zadaný string obsahující čísla oddělená čárkou 
    /// převede do pole long. Pokud je string prázdný, vrací prázdné pole.
    /// </summary>
    /// <param name="stIDs">String obsahující čísla oddělená čárkou.</param>
    /// <returns>Pole ID.</returns>
    public static object[] StringToArrOfIDs(string stIDs)
    {
      object[] arroIDs;

      if (stIDs == null)
        throw new ArgumentNullException("stIDs", "String with IDs expected!");

      if (stIDs.Trim().Length > 0)
      {
        int iOrderNum;
        char[] delimiters = new char[] { ',' };
        string[] arrIDs = stIDs.Split(delimiters);
        arroIDs = new object[arrIDs.Length];

        for (iOrderNum = 0; iOrderNum < arrIDs.Length; iOrderNum++)
          arroIDs[iOrderNum] = long.Parse(arrIDs[iOrderNum].Trim());
      }
      else
        arroIDs = new object[0];

      return arroIDs;
    }


    /// <summary>
    /// Provides a feature of the focus on the item identified as id in a page defined by pg.
    /// </summary>
    /// <param name="pg">A page where item identified as id is placed.</param>
    /// <param name="id">A desired item that should have a focus.</param>
    public static void Focus(Page pg, string id)
    {
      StringBuilder stbScript = new StringBuilder();

      stbScript.Append("<script language='javascript'>");
      stbScript.Append("document.getElementById('" + ConvertStringForJS(id) + "').focus()");

      stbScript.Append("</script>");

      pg.ClientScript.RegisterStartupScript(pg.GetType(), "Focus", stbScript.ToString());
    }


    /// <summary>
    /// Ovladac zajistujici posun obrazovky na dany prvek.
    /// </summary>
    /// <param name="page">Stranka obsahujici vlozeny ovladac.</param>
    /// <param name="ClientID">Nazev prvku, na ktery se provadi Focus.</param>
    public static void FocusControlOnPageLoad(Page page, string ClientID)
    {
      page.ClientScript.RegisterClientScriptBlock(page.GetType(), "CtrlFocus", "<script> " +

          "\r\n" +
          "\r\n" + "function findPos(obj) {" +
          "\r\n" + "	var curtop = 0;" +
          "\r\n" + "	if (obj.offsetParent) {" +
          "\r\n" + "		do {" +
          "\r\n" + "			curtop += obj.offsetTop;" +
          "\r\n" + "		} while (obj = obj.offsetParent);" +
          "\r\n" + "	return [curtop];" +
          "\r\n" + "	}" +
          "\r\n" + "}" +
          "\r\n" +
          "\r\n" + "function ScrollView()" +
          "\r\n" +
    "\r\n" + "	  {" +
    "\r\n" + "		 var el = document.getElementById('" + ConvertStringForJS(ClientID) + "');" +
    "\r\n" + "		 if (el != null)" +
    "\r\n" + "		 {        " +
    "\r\n" + "			window.scroll(0, findPos(el) - ( window.innerHeight / 2 ));" +
    "\r\n" + "			el.focus();" +
    "\r\n" + "		 }" +
    "\r\n" + "	  }" +
          "\r\n" +
    "\r\n" + "	  window.onload = ScrollView;" +
    "\r\n" +
    "\r\n" + "	  </script>");
    }


    /// <summary>
    /// Provides the open of a new window with the given message before the page is loaded to see it. 
    /// </summary>
    /// <param name="pg">A page whose script displays the new window.</param>
    /// <param name="stTitle">A title of the window.</param>
    /// <param name="stMessage">A message inside of the window.</param>
    public static void WindowOpen(Page pg, string stTitle, string stMessage)
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("<script language='javascript'>");
      sb.AppendFormat("var stWindowOpenTitle = '{0}';", ConvertStringForJS(stTitle));
      sb.AppendFormat("var stWindowOpenMessage = '{0}';", ConvertStringForJS(stMessage));
      sb.AppendFormat("setTimeout('runWindowOpen(stWindowOpenTitle, stWindowOpenMessage)',200);");

      sb.AppendFormat("function runWindowOpen(stTitle, stMessage)");
      sb.Append("{");
      sb.AppendFormat("var oDlg = window.open('{0}', {1}, '{2}');", "", "'_blank'", @"channelmode=no, directories=no, fullscreen=no, width=700, height=300, left=100, top=200, location=no, menubar=no, resizable=yes, scrollbars=yes, status=yes, titlebar=yes, toolbar=no");
      sb.AppendFormat("var oDlgDoc = oDlg.document;");
      sb.AppendFormat("oDlgDoc.write('{0}');", @"<HTML>");
      sb.AppendFormat("oDlgDoc.write('{0}');", @"<HEAD>");
      sb.AppendFormat("oDlgDoc.write('{0}');", @"<TITLE>");
      sb.AppendFormat("oDlgDoc.write({0});", "stTitle");
      sb.AppendFormat("oDlgDoc.write('{0}');", @"</TITLE>");
      sb.AppendFormat("oDlgDoc.write('{0}');", @"</HEAD>");
      sb.AppendFormat("oDlgDoc.write('{0}');", @"<BODY>");
      sb.AppendFormat("oDlgDoc.write('<H2>' + stTitle + '</H2>');");
      sb.AppendFormat("oDlgDoc.write({0});", "stMessage");
      sb.AppendFormat("oDlgDoc.write('{0}');", @"<BR><BR><BR>");
      sb.AppendFormat("oDlgDoc.write('{0}');", ConvertStringForJS(@"<DIV align=""center"">"));
      sb.AppendFormat("oDlgDoc.write('{0}');", ConvertStringForJS(@"<INPUT type=""button"" value=""OK"" onclick=""javascript:window.close()"" style=""width:60px"">"));
      sb.AppendFormat("oDlgDoc.write('{0}');", @"</DIV>");
      sb.AppendFormat("oDlgDoc.write('{0}');", @"</BODY>");
      sb.AppendFormat("oDlgDoc.write('{0}');", @"</HTML>");
      sb.Append("}");

      sb.Append("</script>");

      pg.ClientScript.RegisterStartupScript(pg.GetType(), "WindowOpen", sb.ToString());
    }


    /// <summary>
    /// Scrolls the view of the page to the A tag with the A_Name based locality.
    /// </summary>
    /// <param name="pg">A page with the A tag whose name is A_Name.</param>
    /// <param name="A_Name">A name of the A tag at the pg that shows to the place we want to scroll to.</param>
    public static void Jump(Page pg, string A_Name)
    {
      StringBuilder stbScript = new StringBuilder();

      stbScript.Append("<script language='javascript'>");

      stbScript.Append("document.location.href='#" + ConvertStringForJS(A_Name) + "';");

      stbScript.Append("</script language='javascript'>");

      pg.ClientScript.RegisterStartupScript(pg.GetType(), "JUMP", stbScript.ToString());
    }


    /// <summary>
    /// Kontroluje, zda je zadany objekt null z pohledu .NET nebo DB.
    /// </summary>
    /// <param name="oObj"> Kontrolovaný objekt.</param>
    /// <returns> Je-li true, jedna se o null ve smyslu .NET nebo DB.</returns>
    public static bool IsNullOrDBNull(object oObj)
    {
      return (oObj == null || oObj is System.DBNull);
    }


    /// <summary>
    /// Vypouští vyjímky a převádí neznámý objekt na long?
    /// </summary>
    /// <param name="hodnota">Objekt reprezentující znak  číslo.</param>
    /// <returns>null neni-li objekt převoditelný na long</returns>
    public static long? GetNullableLong(object hodnota)
    {
      try
      {
        return Convert.ToInt64(hodnota);
      }
      catch
      {
        return null;
      }
    }


    /// <summary>
    /// Vypouští vyjímky a převádí neznámý objekt na decimal?
    /// </summary>
    /// <param name="hodnota"> Objekt reprezentující znak  celé nebo desetinné číslo.</param>
    /// <returns>null neni-li objekt převoditelný na decimal</returns>
    public static decimal? GetNullableDecimal(object hodnota)
    {
      try
      {
        return Convert.ToDecimal(hodnota);
      }
      catch
      {
        return null;
      }
    }


    /// <summary>
    /// Vypouští vyjímky a převádí neznámý objekt na DateTime?
    /// </summary>
    /// <param name="hodnota"> Objekt reprezentující datum.</param>
    /// <returns>null neni-li objekt převoditelný na DateTime</returns>
    public static DateTime? GetNullableDate(object hodnota)
    {
      try
      {
        return Convert.ToDateTime(hodnota);
      }
      catch
      {
        return null;
      }
    }


    /// <summary>
    ///  Zobrazení hlášky o probíhajícím dotazu na server
    ///  (pokud server vrací výsledky před vykreslením alertu je nutné natahat 
    ///  výsledky v JS a v IE ho znovu spustit, ve FF stačí pouze přenačíst JS proměnnou - 
    ///  nezkoušeno v safari)
    /// </summary>
    /// <param name="ib">tlačítko</param>
    /// <param name="txtWait">text hlášky</param>
    public static void WaitText(ImageButton ib, string txtWait)
    {
      ib.Attributes.Add("onclick", "f_wait('" + ConvertStringForJS(txtWait) + "');");
    }


    [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
    static extern int GetTempFileName(string pathName, string prefixString,
                                     int unique, StringBuilder TempFileName);


    /// <summary>
    /// Vrací dočasný, unikátní název souboru.
    /// </summary>
    /// <returns>Dočasný, unikátní název souboru.</returns>
    public static string GetTempPathName()
    {
      StringBuilder buffer = new StringBuilder(300);
      GetTempFileName(Path.GetTempPath(), "", 0, buffer);

      return buffer.ToString();
    }


    public static string JoinArray<T>(T[] array, string delimiter, string encaps)
    {
      if (encaps == null) encaps = "";
      StringBuilder result = new StringBuilder();
      for (int i = 0; i < array.Length; i++)
      {
        if (i != 0)
          result.Append(delimiter);
        result.Append(encaps + array[i].ToString() + encaps);
      }
      return result.ToString();
    }

    /// <summary>
    /// Returns path to image according to current culture.
    /// </summary>
    /// <param name="filename">Image filename</param>
    /// <returns></returns>
    public static string GetImagePath(string filename)
    {
      char lastChar = HttpContext.Current.Request.ApplicationPath[(HttpContext.Current.Request.ApplicationPath.Length - 1)];
      if (lastChar.Equals('/')) return HttpContext.Current.Request.ApplicationPath + "images/" + Thread.CurrentThread.CurrentUICulture.Name + "/" + filename;
      else return HttpContext.Current.Request.ApplicationPath + "/images/" + Thread.CurrentThread.CurrentUICulture.Name + "/" + filename;
    }


    /// <summary>
    /// Returns page size used by selected user control from application configuration source.
    /// </summary>
    /// <param name="stUserControlClassShortName">Configuration key name is formed like "PageSize_{stUserControlClassShortName}".</param>
    /// <param name="iDefaultPageSize">Returned default value if no key or the value is incorrect.</param>
    /// <returns>Returned page size.</returns>
    public static int DgGetPageSize(string stUserControlClassShortName, int iDefaultPageSize)
    {
      string stValObj = System.Configuration.ConfigurationManager.AppSettings["PageSize_" + stUserControlClassShortName];

      if (stValObj != null && Format.IsValidUnsignedInteger(stValObj))
      {
        return int.Parse(stValObj);
      }
      else
      {
        return iDefaultPageSize;
      }
    }


    /// <summary>
    /// Resetuje historii navigace.
    /// </summary>
    public static void ResetHistory()
    {
      HttpContext context = HttpContext.Current;
      History historySes = (History)context.Session[History.KEY_HISTORY];

      if (historySes == null) return;

      historySes.RemoveAllHItems();

      context.Session.Add(History.KEY_HISTORY, historySes);
    }


    /// <summary>
    /// Nastavuje historii navigace.
    /// </summary>
    public static void SetHistoryExtra(string aPageId)
    {
      HttpContext context = HttpContext.Current;
      History historySes = (History)context.Session[History.KEY_HISTORY];

      if (historySes == null) return;

      historySes.RemoveHItemsAt(aPageId);

      context.Session.Add(History.KEY_HISTORY, historySes);
    }


    /// <summary>
    /// Nastavuje historii navigace.
    /// </summary>
    /// <param name="aPageId">akt. stránka ID</param>
    /// <param name="aPageUrl">akt. stránka url</param>
    public static void SetHistory(string aPageId, string aPageUrl)
    {
      HttpContext context = HttpContext.Current;
      History historySes = (History)context.Session[History.KEY_HISTORY];

      if (historySes == null) return;

      // url aktualni stranky
      string actFullPgUrl = PgUrl + '?' + context.Request.ServerVariables["QUERY_STRING"];

      string pgId = (string)context.Session[History.KEY_PAGEID];
      string pgFrUrl = (string)context.Session[History.KEY_PAGENAME];
      string fullPgFrUrl = (string)context.Session[History.KEY_FULLURL];

      if (pgId != null && pgId != string.Empty)
      {
        string prevPgUrl = string.Empty;
        string returnUrl = GetUrlStringParameter("ReturnUrl");    // přišlo z externího modulu?  
        if (returnUrl != string.Empty)
        {
          prevPgUrl = returnUrl;
          // Musi se overit, ze navazujici stranka je ta co je ulozena v Session[PageName]
          // Zde osetrim skutecnost kdy se z externího modulu vrátím kliknutím na bod v menu
          Uri refererUri = HttpContext.Current.Request.UrlReferrer;
          if (refererUri != null)
          {
            if (pgFrUrl == null) prevPgUrl = refererUri.PathAndQuery;
            else if (HttpContext.Current.Server.UrlDecode(prevPgUrl).IndexOf(pgFrUrl) == -1) prevPgUrl = refererUri.PathAndQuery;
          }
        }
        else
        {
          NavigationStack ns = NavigationStack.GetNS();

          if (!ns.IsEmpty && ns.GetTopPgUrl() == pgFrUrl)
            prevPgUrl = ns.GetTopFullUrl();
          else
            prevPgUrl = fullPgFrUrl;
        }

        // Stranka ze ktere se jde - navazujici, chci znat prislusnou akt. stranku
        historySes.InsertParamHItem(pgId, prevPgUrl);
      }


      context.Session.Add(History.KEY_PAGEID, aPageId);
      context.Session.Add(History.KEY_PAGENAME, aPageUrl);
      context.Session.Add(History.KEY_FULLURL, actFullPgUrl);

      // Stranka na kterou se prechazi - navazujici
      historySes.InsertHItem(aPageId, string.Empty);

      context.Session.Add(History.KEY_HISTORY, historySes);
    }


    /// <summary>
    /// Cut string if it is too long and must be cutted.
    /// </summary>
    /// <param name="aText">String for cuting.</param>
    /// <param name="aLength">Length that string should be cuted.</param>
    /// <returns>Cutted string.</returns>
    public static string CutString(string aText, int aLength)
    {
      if (aText.Length > aLength)
        return aText.Substring(0, aLength - 3) + "...";
      else
        return aText;
    }

    /// <summary>
    /// Cut string if it is too long and must be cutted.
    /// </summary>
    /// <param name="aText">String for cuting.</param>
    /// <param name="aLength">Length that string should be cuted.</param>
    /// <returns>Cutted string.</returns>
    public static string Substring(string aText, int aLength)
    {
      if (aText.Length > aLength)
        return aText.Substring(0, aLength);
      else
        return aText;
    }


    /// <summary>
    /// Gets subject for sending error messages.
    /// </summary>
    /// <returns>Subject for maintenance informations.</returns>
    public static string GetMaintenanceSubject()
    {
      object oAppSettingsValue = ConfigurationManager.AppSettings["MaintenanceSubject"];
      if (oAppSettingsValue != null)
        return oAppSettingsValue.ToString();
      else
        return string.Empty;
    }


    /// <summary>
    /// Convert object to decimal. If some error occures, default decimal is return.
    /// </summary>
    /// <param name="aNumber">Object that will be convert.</param>
    /// <param name="aDecDef">Return decimal no wmatter if something goes wrong.</param>
    /// <returns>Object number converted to decimal or decimal default.</returns>
    public static decimal ConvertToDecimalDef(object aNumber, decimal aDecDef)
    {
      if (Convert.IsDBNull(aNumber))
        return aDecDef;

      try
      {
        return Convert.ToDecimal(aNumber.ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
      }
      catch
      {
        return aDecDef;
      }
    }

    /// <summary>
    /// Konverze objektu na Int32 s definovanou hodnotou v případě chyby.
    /// </summary>
    /// <param name="aObject"></param>
    /// <param name="aDef"></param>
    /// <returns></returns>
    public static int ConvertToIntDef(Object aObject, int aDef)
    {
      try
      {
        return Convert.ToInt32(aObject);
      }
      catch
      {
        return aDef;
      }
    }


    /// <summary>
    /// Determines whether a string is numeric or not.
    /// </summary>
    /// <param name="sValue"></param>
    /// <returns>True if string is numeric, otherwise false.</returns>
    public static bool IsNumeric(string sValue)
    {
      try
      {
        Convert.ToDouble(sValue);

        return true;
      }
      catch
      {
        return false;
      }
    }


    /// <summary>
    /// Determines whether a string is an integer or not.
    /// </summary>
    /// <param name="sValue"></param>
    /// <returns>True if string is an integer, otherwise false.</returns>
    public static bool IsInteger(string sValue)
    {
      try
      {
        double newValue = Convert.ToDouble(sValue);
        double modulo = Math.Ceiling(newValue);
        return modulo == newValue;
      }
      catch
      {
        return false;
      }
    }


    /// <summary>
    /// Vypoce IDs zaskrtnuých checkboxů v daném datagridu.
    /// </summary>
    /// <param name="dgDataGrid">Datagrid, ve kterém ma IDs vyhledávat.</param>
    /// <param name="stCheckBoxId">Jméno checkboxu, ve kterém se mají ID hledat.</param>
    /// <returns></returns>
    public static string DgGetCheckedIdToString(DataGrid dgDataGrid, string stCheckBoxId)
    {
      string sRet = string.Empty;
      CheckBox cbCheckBox;

      foreach (DataGridItem dgItem in dgDataGrid.Items)
      {
        cbCheckBox = (CheckBox)dgItem.FindControl(stCheckBoxId);
        if (cbCheckBox.Checked)
        {
          if (sRet.Length > 0)
            sRet += ',';

          sRet += dgDataGrid.DataKeys[dgItem.ItemIndex];
        }
      }

      return sRet;
    }


    /// <summary>
    /// Vrací odkaz na prvek DataGridItem dle předaného primárního klíce.
    /// </summary>
    /// <param name="dgDataGrid">Objekt DataGrid, ve kterém se řádek má vyhledat.</param>
    /// <param name="oID">Hledané ID, ne null.</param>
    /// <returns></returns>
    public static DataGridItem DgGetRowWithGivenPrimaryKey(DataGrid dgDataGrid, object oID)
    {
      DataGridItem dgItem = null;

      // Ochranná část.
      if (dgDataGrid == null)
        throw new ArgumentNullException("dgDataGrid", "A reference to an existing data grid expected!");

      if (oID == null)
        throw new ArgumentNullException("oID", "Primary key value expected!");

      // Procházení řádků.
      foreach (DataGridItem dgItemTemp in dgDataGrid.Items)
      {
        if (dgDataGrid.DataKeys[dgItemTemp.ItemIndex].ToString().ToLower().Trim() == oID.ToString().ToLower().Trim())
        {
          dgItem = dgItemTemp;
          break;
        }
      }

      return dgItem;
    }


    /// <summary>
    /// Vrací DataGridItem, v němž se nachází zaškrtnutý prvek radio-button.
    /// Vzorový prvek radio-button by se ve sloupci gridu měl nacházet asi takto:
    ///
    ///  <asp:TemplateColumn>
    ///    <ItemTemplate>
	  ///      <asp:RadioButton ID="dgrbutton" Runat="server"></asp:RadioButton>&nbsp;
    ///    </ItemTemplate>
    ///  </asp:TemplateColumn>
    ///  
    /// </summary>
    /// <param name="dgDataGrid">Datagrid, ve němž se má zaškrtnutý prvek vyhledávat.</param>
    /// <param name="stRadioButtonId">Selektor, která se má při vyhledávání uplatnit.</param>
    /// <returns></returns>
    public static DataGridItem DgGetRowMarkedWithRadioButton(DataGrid dgDataGrid, string stRadioButtonId)
    {
      DataGridItem dgItem = null;

      // Ochranná část.
      if (dgDataGrid == null)
        throw new ArgumentNullException("dgDataGrid", "A reference to an existing data grid expected!");

      if (stRadioButtonId == null)
        throw new ArgumentNullException("stRadioButtonId", "A name for radio buttons elements exptected!");

      if (dgDataGrid != null && dgDataGrid.Items.Count > 0 && !(dgDataGrid.Items[0].FindControl(stRadioButtonId) is RadioButton))
        throw new ArgumentException(string.Format("The given data grid does NOT contain a \"radio-button\"-column with the id of '{0}'!", stRadioButtonId), "dgDataGrid");

      // Procházení všech řádků.
      RadioButton rbButton;

      foreach (DataGridItem dgItemTemp in dgDataGrid.Items)
      {
        rbButton = (RadioButton)dgItemTemp.FindControl(stRadioButtonId);
        if (rbButton.Checked)
        {
          dgItem = dgItemTemp;
          break;
        }
      }

      return dgItem;
    }


    /// <summary>
    /// Je poskytnut Midas obchodního partnera právnické osoby platný?  
    /// </summary>
    /// <param name="partnerMidas">Midas obchodního partnera.</param>
    /// <returns>True nebo false.</returns>
    public static bool IsValidMidasOrNull(string partnerMidas)
    {
      if (partnerMidas.Length == 0)
        return true;

      if (partnerMidas.Length != 6)
        return false;

      try
      {
        Convert.ToInt32(partnerMidas);
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }


    /// <summary>
    /// Je poskytnut Tradesite obchodního partnera právnické osoby platný?  
    /// </summary>
    /// <param name="partnerTS">Tradesite obchodního partnera.</param>
    /// <returns>True nebo false.</returns>
    public static bool IsValidTSOrNull(string partnerTS)
    {
      if (partnerTS.Length == 0)
        return true;

      if (partnerTS.Length != 7)
        return false;

      try
      {
        Convert.ToInt32(partnerTS);
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }


    /// <summary>
    /// Je poskytnuto icNumber právě právnické osoby platné?  
    /// </summary>
    /// <param name="icNumber">IC právně právnické osoby.</param>
    /// <returns>True nebo false.</returns>
    public static bool IsValidIcNumber(string icNumber)
    {
      if (icNumber.Length != 8)
        return false;

      try
      {
        Convert.ToInt32(icNumber);
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }


    /// <summary>
    /// Je poskytnuto rcNumber platné?  
    /// </summary>
    /// <param name="rcNumber">RC</param>
    /// <returns>True nebo false.</returns>
    public static bool IsValidRcNumber(string rcNumber)
    {
      if (rcNumber.Length != 10 && rcNumber.Length != 11)
        return false;

      if (rcNumber.Substring(6, 1) != "/")
        return false;

      try
      {
        Convert.ToInt32(rcNumber.Substring(0, 6));
        Convert.ToInt32(rcNumber.Substring(7));
      }
      catch (Exception)
      {
        return false;
      }

      return true;

    }


    /// <summary>
    /// Returns given web parameter's value.
    /// </summary>
    /// <param name="parName">Parameter's name.</param>
    /// <param name="valDefault">Default parameter, if none given.</param>
    /// <returns>Value of searching name.</returns>
    public static string GetWebStringParameter(string parName, string valDefault)
    {
      string val = System.Configuration.ConfigurationManager.AppSettings[parName];
      return ((val != null) ? val : valDefault);
    }




    /// <summary>
    /// Nahradí tecku za carku.
    /// </summary>
    /// <param name="stVal">Plus/minus konstanta, celočíselná nebo desetinná.</param>
    /// <returns></returns>
    public static string ReplacePointByComma(string stVal)
    {
      return stVal.Replace(".", ",");
    }


    /// <summary>
    /// Cut string if it is too long.
    /// </summary>
    /// <param name="str_in">Input string</param>
    /// <param name="max_length">Max number of characters</param>
    /// <param name="str_end">String that should be added to the end of modified string.</param>
    /// <returns>modified string</returns>
    public static string CutString(string str_in, int max_length, string str_end)
    {
      if (str_in.Length > max_length)
        return (str_in.Substring(0, max_length) + str_end);
      else
        return str_in;
    }

    /// <summary>
    /// Vraci upraveny text dlouhy default 23 znaku zaboraci misto dostatek.
    /// </summary>
    /// <param name="fullText">Text k upravě.</param>
    /// <param name="limit">Nastavení maximální délky vraceného textu.</param>
    /// <returns>Upraveny textem delky max. 23 znaků.</returns>
    public static string TextToTab(string fullText, int limit=23)
    {
      return fullText.Length <= limit ? fullText : 
              fullText.Remove(limit - 4) + " ...";
    }



    /// <summary>
    /// Removes diacritics from string.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string RemoveDiacritics(string s)
    {
      s = s.Normalize(NormalizationForm.FormD);
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < s.Length; i++)
      {
        if (CharUnicodeInfo.GetUnicodeCategory(s[i]) != UnicodeCategory.NonSpacingMark)
          sb.Append(s[i]);
      }
      return sb.ToString();
    }
  }
}
