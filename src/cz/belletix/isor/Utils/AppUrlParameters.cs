using System;
using System.Collections;
using System.Web;

namespace cz.belletix.isor.Utils {
	/// <summary>
	/// Třída pro práci s URL parametry aplikace.
	/// </summary>
	public class AppUrlParameters : SortedList {
		/// <summary>
		/// Název parametru - kód záložky v drzáku záložek
		/// </summary>
		public const string IdTabIdent = "IdTab";
		/// <summary>
		/// Název parametru - URL příslušné WEB stránky
		/// </summary>
		public const string PgUrlIdent = "PgUrl";
		/// <summary>
		/// Název parametru - Klíč typu dokumentu
		/// </summary>
		public const string IdFolderTypeIdent = "IdFolderType";
		/// <summary>
		/// Název parametru - Kód typu dokumentu
		/// </summary>
		public const string FolderTypeCodeIdent = "FolderTypeCode";
		/// <summary>
		/// Název parametru - Datum a čas na PC uživatele v době kdy byl parametr (pravděpodobně) vytvořen
		/// </summary>
		public const string ClientTimeIdent = "ClientTime";

		private object mIdFolderType;
		private string mFolderTypeCode;
		private object mClientTime;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public AppUrlParameters() {
		}

		/// <summary>
		/// Konstruktor, který bude kopírovat předavený objekt
		/// Kopíruje se vše kromě ClietTime
		/// </summary>
		/// <param name="toCopy">Objekt, který zkopírujeme</param>
		public AppUrlParameters(AppUrlParameters toCopy) {
			for (int i = 0; i < toCopy.Count; i++) {
				Add(toCopy.GetKey(i), toCopy.GetByIndex(i));
			}
			mIdFolderType = toCopy.mIdFolderType;
			mFolderTypeCode = toCopy.mFolderTypeCode;
		}
		/// <summary>
		/// Přidání parametru a jeho hodnoty
		/// </summary>
		/// <param name="parName">Název parametru</param>
		/// <param name="parValue">Hodnota parametru</param>
		public void AddParameter(string parName, string parValue) {
			if (!string.IsNullOrEmpty(parValue)) {
				Add(parName, parValue);
			}
		}
		/// <summary>
		/// Kód záložky v drzáku záložek
		/// </summary>
		public string IdTab {
			get {
				if (this[IdTabIdent] == null)
					return "";
				else
					return this[IdTabIdent].ToString();
			}
			set {
				this[IdTabIdent] = value;
			}
		}
		/// <summary>
		/// URL příslušné WEB stránky
		/// </summary>
		public string PgUrl {
			get {
				if (this[PgUrlIdent] == null)
					return "";
				else
					return this[PgUrlIdent].ToString();
			}
			set {
				this[PgUrlIdent] = value;
			}
		}
		/// <summary>
		/// Klíč typu dokumentu
		/// </summary>
		public object IdFolderType {
			get {
				return mIdFolderType;
			}
			set {
				mIdFolderType = value == null ? value : Convert.ToInt32(value);
			}
		}
		/// <summary>
		/// Kód typu dokumentu 
		/// </summary>
		public string FolderTypeCode {
			get {
				return mFolderTypeCode;
			}
			set {
				mFolderTypeCode = value;
			}
		}
		/// <summary>
		/// Datum a čas na PC uživatele 
		/// </summary>
		public object ClientSubmitTime {
			get {
				return mClientTime;
			}
			set {
				if (value != null) {
					string[] parts = value.ToString().Split('/');
					mClientTime = new DateTime(
						Format.StringToIntOrDefault(parts[0], 0), Format.StringToIntOrDefault(parts[1], 0), Format.StringToIntOrDefault(parts[2], 0),
						Format.StringToIntOrDefault(parts[3], 0), Format.StringToIntOrDefault(parts[4], 0), Format.StringToIntOrDefault(parts[5], 0));
				}
			}
		}
		/// <summary>
		/// Převod hodnot parametrů na textový řetězec pro URL stránky
		/// </summary>
		/// <returns>Řetětěz naplněný parametry</returns>
		public string GetUrlParamString() {
			return GetUrlParamString(true);
		}
		/// <summary>
		/// Převod hodnot parametrů na textový řetězec pro URL stránky
		/// </summary>
		/// <param name="UrlEncode">True pokud je potřeba udělat URL enkoding</param>
		/// <returns>Řetětěz naplněný parametry</returns>
		public string GetUrlParamString(bool UrlEncode) {

			string Result = "";
			for (int i = 0; i < Count; i++) {
				object ParameterValue = GetByIndex(i);
				if (ParameterValue != null) {
					if (Result.Length > 0) {
						Result += '&';
					}
					if (UrlEncode) {
						Result = Result + GetKey(i) + "=" + HttpContext.Current.Server.UrlEncode(ParameterValue.ToString());
					} else {
						Result = Result + GetKey(i) + "=" + ParameterValue.ToString();
					}
				}
			}
			return Result;
		}
	}
}
