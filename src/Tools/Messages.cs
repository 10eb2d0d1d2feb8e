/*
 * Collects the string keys that screens use for Intent extras, together with the fixed Turkish
 * texts shown in warnings and labels. A key must be the same on the PutExtra side and on the
 * reading side, as with the sync extras MainActivity sends to TransferActivity. The texts come
 * either as const fields or as methods that return a literal.
 */
namespace SolriRel.Tools
{
    /// <summary>
    /// Intent extra keys and the fixed UI texts.
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// Changing a key's value breaks any intent built with the old value, because the reading
        /// screen then finds no extra and gets its default.
        /// </summary>
        public const string INT_POIID = "poiid";
        public const string INT_POIDESCRIPTION = "poidescription";
        public const string INT_POICUSTOMFORMID = "poicustomformid";
        public const string INT_ISCUSTOMERINFO = "iscustomerinfo";
        public const string INT_ISMERCHINFO = "ismerchinfo";
        public const string INT_CUSTOMFORMID = "customformid";
        public const string INT_CUSTOMDESC = "customdesc";
        public const string INT_SAVEENABLED = "saveenabled";
        public const string INT_ISCUSTOMMULTI = "iscustommulti";
        /// <summary>
        /// The main screen's sync passes 0 here and -1 under INT_MID.
        /// </summary>
        public const string INT_VTYP = "vtyp";
        public const string INT_ISGETLASTDATA = "isgetlastdata";
        public const string INT_ISGETDEF = "isgetdef";
        public const string INT_ISMERCH = "ismerch";
        public const string INT_MID = "mid";
        public const string INT_ISMANAGER = "ismanager";

        /// <summary>
        /// The const texts are copied into each call site at compile time, while the methods below
        /// are called at run time.
        /// </summary>
        public const string TXT_SELECTITEM = "Seçiniz";
        public const string WARN_MANDATORYDUTYEXISTS2 = "Cevaplanmamış zorunlu görevler var!";
        public const string WARN_NEWPOICUSTOMFORMNOTFOUND = "Yeni nokta formu bulunamadı!";
        /// <summary>
        /// Ends in a colon and a space so the name of the unfilled form can be appended after it.
        /// </summary>
        public const string WARN_MANDATORYFORMEXISTS = "Doldurulmamış zorunlu form var: ";
        public const string WARN_GPSONEXIT = "Ziyareti bitirmeden önce noktanın konumunu kaydediniz!";
        public const string WARN_CANNOTDELETELOOKMODE = "İzleme modunda kayıt silinemez!";

        public static string TXT_LOADING() { return "Yükleniyor"; }
        public static string TXT_PLEASEWAIT() { return "Lütfen bekleyiniz..."; }
        public static string TXT_SAVING() { return "Kaydediliyor"; }
        public static string TXT_EDIT() { return "Düzenle"; }
        public static string TXT_DELETE() { return "Sil"; }
        public static string TXT_VISIT() { return "Ziyaret Et"; }
        public static string TXT_POIINFO() { return "Nokta Bilgileri"; }
        public static string TXT_WHEREISPOI() { return "Nokta Nerede?"; }
        public static string TXT_VISITINFO() { return "Ziyaret Bilgileri"; }
        public static string TXT_ALLRECORDS() { return "Tüm Kayıtlar"; }
        public static string TXT_FILTER() { return "Filtre"; }
        /// <summary>
        /// TSurvey.LoadSurvey throws this text when surveyquestions.xml gives no table.
        /// </summary>
        public static string WARN_FILENOTFOUND() { return "Dosya bulunamadı"; }
        public static string WARN_POICUSTOMFORMNOTFOUND() { return "Nokta bilgi formu bulunamadı!"; }
        public static string WARN_MANDATORYDUTYEXISTS() { return "Cevaplanmamış zorunlu görevler var, ziyaret bitirilemez!"; }
        /// <summary>
        /// Holds a {0} placeholder for string.Format: formatting it with 30 puts a limit of 30 days
        /// into the text.
        /// </summary>
        public static string WARN_DATEENDSTARTE() { return "Tarih aralığı {0} günden uzun olamaz!"; }
        public static string WARN_DATEENDSTARTSMALL() { return "Bitiş tarihi başlangıç tarihinden önce olamaz!"; }
        public static string WARN_DATESMALLTODAY() { return "Tarih bugünden önce olamaz!"; }
        public static string WARN_ISNOTADATE() { return "Geçerli bir tarih değil!"; }
        public static string WARN_OBJECTNOTFOUND() { return "Nesne bulunamadı"; }
    }
}
