/// <summary>
/// Holds one language's game code, whether it is enabled, and the code used for translation.
/// GetLangByType maps each listed Language value to a fixed entry; for example, tw gives ("tw",
/// disabled, "zh-TW"), and xd_zh shares "zh-CN" with zh. Among the listed values, only tw, gv_en
/// and th are disabled.
/// </summary>
public class LanguageType {
	public string gameLang_;
	public bool enable_;
	public string tranlateLang_;

	public LanguageType(string gameLang,bool enable,string tranlateLang){
		gameLang_ = gameLang;
		enable_ = enable;
		tranlateLang_ = tranlateLang;
	}

	/// <summary>
	/// Any Language value without a case leaves res null, so callers get null back for it.
	/// </summary>
	public static LanguageType GetLangByType(Language type){
		LanguageType res = null;
		switch (type) {
		case Language.zh:
			res = new LanguageType ("zh", true, "zh-CN");
			break;
		case Language.tw:
			res = new LanguageType ("tw", false, "zh-TW");
			break;
		case Language.r2_en:
			res = new LanguageType ("r2_en", true, "en");
			break;
		case Language.gv_en:
			res = new LanguageType ("gv_en", false, "en");
			break;
		case Language.ru:
			res = new LanguageType ("ru", true, "ru");
			break;
		case Language.tr:
			res = new LanguageType ("tr", true, "tr");
			break;
		case Language.fr:
			res = new LanguageType ("fr", true, "fr");
			break;
		case Language.de:
			res = new LanguageType ("de", true, "de");
			break;
		case Language.th:
			res = new LanguageType ("th", false, "th");
			break;
		case Language.pt:
			res = new LanguageType ("pt", true, "pt");
			break;
		case Language.es:
			res = new LanguageType ("es", true, "es");
			break;
		case Language.xd_zh:
			res = new LanguageType ("xd_zh", true, "zh-CN");
			break;
		case Language.en:
			res = new LanguageType ("en", true, "en");
			break;
		
		case Language.ar:
			res = new LanguageType ("ar", true, "ar");
			break;
		case Language.id:
			res = new LanguageType("id", true, "id");
			break;
		}
		return res;
	}

	public string GetGameLang(){
		return gameLang_;
	}

	public string GetTranlateLang(){
		return tranlateLang_;
	}

	public bool GetEnable(){
		return enable_;
	}
}
