/*
 * Holds the UI texts as one string array per message, with one slot per language. The GET_ methods
 * return the slot picked by App.Current.langinx, which they read again on every call, so changing
 * it switches the texts at once. Every array here has one element, so 0 is the only index the
 * getters accept. A new language needs an element added at the same position in every array.
 */
namespace SolriRel
{
    /// <summary>
    /// UI texts, one entry per language, indexed by App.Current.langinx (0 = Turkish).
    /// </summary>
    public static class Language
    {
        /// <summary>
        /// The seven entries from here on are the weekday names in order, from Monday through
        /// Sunday.
        /// </summary>
        public static string[] MSG_PZT = { "Pazartesi" };
        public static string[] MSG_SAL = { "Salı" };
        public static string[] MSG_CAR = { "Çarşamba" };
        public static string[] MSG_PER = { "Perşembe" };
        public static string[] MSG_CUM = { "Cuma" };
        public static string[] MSG_CMT = { "Cumartesi" };
        public static string[] MSG_PAZ = { "Pazar" };
        public static string[] MSG_ALL = { "Tümü" };
        public static string[] MSG_YENINOKTA = { "Yeni Noktalar" };
        public static string[] MSG_EVET = { "Evet" };
        public static string[] MSG_HAYIR = { "Hayır" };
        public static string[] MSG_KONUMALINAMDI = { "Konum alınamadı!" };
        public static string[] MSG_KONUMALINDI = { "Konum alındı." };
        public static string[] MSG_KONUMALINIYOR = { "Konum alınıyor..." };
        /// <summary>
        /// Ends in a colon and a space so the error's own text can follow it directly.
        /// </summary>
        public static string[] MSG_KONUMHATA = { "Konum hatası: " };
        public static string[] MSG_KONUMKAPTKR = { "Konum servisi kapalı! Açıp tekrar deneyin." };
        public static string[] MSG_KONUMVARMRK = { "Noktanın konumu zaten kayıtlı! Değişiklik için merkezle görüşün." };
        /// <summary>
        /// Asks the user to press the location button a second time: the first press fetches the
        /// position and the second saves it.
        /// </summary>
        public static string[] MSG_KONUMGELDI = { "Konum bilgisi geldi. Kaydetmek için konum düğmesine tekrar basınız." };
        public static string[] MSG_VERESLDEVAM = { "Veri eşitleme yapılacak. Devam edilsin mi?" };
        public static string[] MSG_ZIYFORMACIL = { "Ziyaret formu açılıyor..." };
        public static string[] MSG_ZIYSON = { "Ziyaret sonlandırılsın mı?" };
        public static string[] MSG_ZIYZORFORMACIL = { "Zorunlu ziyaret formu açılıyor..." };
        /// <summary>
        /// Starts with a space and has no subject, so it is a suffix placed after a field name: a
        /// field called Adres gives "Adres için veri girişi yapınız!".
        /// </summary>
        public static string[] MSG_VERIGIRYAP = { " için veri girişi yapınız!" };
        /// <summary>
        /// This entry and the ones down to MSG_SAVEING, like MSG_VERIGIRYAP above, have no GET_
        /// method in this class, so reading them means indexing the array with App.Current.langinx
        /// directly.
        /// </summary>
        public static string[] MSG_ZORALANDEGER = { "Zorunlu alanlara değer giriniz!" };
        public static string[] MSG_DEGERAYNIOLMALI = { "Değerler aynı olmalı" };
        /// <summary>
        /// Also a suffix with a leading space, placed after the name of whatever was not found.
        /// </summary>
        public static string[] MSG_BULUNAMADI = { " bulunamadı!" };
        public static string[] MSG_CIKMAKEMIN = { "Çıkmak istediğinize emin misiniz?" };
        public static string[] MSG_SAVEING = { "Kaydetmek istiyor musunuz?" };

        /// <summary>
        /// Each getter indexes its array with langinx without a check, so while the arrays hold one
        /// entry, a langinx other than 0 throws IndexOutOfRangeException.
        /// </summary>
        public static string GET_MSG_PZT() { return MSG_PZT[App.Current.langinx]; }
        public static string GET_MSG_SAL() { return MSG_SAL[App.Current.langinx]; }
        public static string GET_MSG_CAR() { return MSG_CAR[App.Current.langinx]; }
        public static string GET_MSG_PER() { return MSG_PER[App.Current.langinx]; }
        public static string GET_MSG_CUM() { return MSG_CUM[App.Current.langinx]; }
        public static string GET_MSG_CMT() { return MSG_CMT[App.Current.langinx]; }
        public static string GET_MSG_PAZ() { return MSG_PAZ[App.Current.langinx]; }
        public static string GET_MSG_ALL() { return MSG_ALL[App.Current.langinx]; }
        public static string GET_MSG_YENINOKTA() { return MSG_YENINOKTA[App.Current.langinx]; }
        public static string GET_MSG_EVET() { return MSG_EVET[App.Current.langinx]; }
        public static string GET_MSG_HAYIR() { return MSG_HAYIR[App.Current.langinx]; }
        public static string GET_MSG_KONUMALINAMDI() { return MSG_KONUMALINAMDI[App.Current.langinx]; }
        public static string GET_MSG_KONUMALINDI() { return MSG_KONUMALINDI[App.Current.langinx]; }
        public static string GET_MSG_KONUMALINIYOR() { return MSG_KONUMALINIYOR[App.Current.langinx]; }
        public static string GET_MSG_KONUMHATA() { return MSG_KONUMHATA[App.Current.langinx]; }
        public static string GET_MSG_KONUMKAPTKR() { return MSG_KONUMKAPTKR[App.Current.langinx]; }
        public static string GET_MSG_KONUMVARMRK() { return MSG_KONUMVARMRK[App.Current.langinx]; }
        public static string GET_MSG_KONUMGELDI() { return MSG_KONUMGELDI[App.Current.langinx]; }
        public static string GET_MSG_VERESLDEVAM() { return MSG_VERESLDEVAM[App.Current.langinx]; }
        public static string GET_MSG_ZIYFORMACIL() { return MSG_ZIYFORMACIL[App.Current.langinx]; }
        public static string GET_MSG_ZIYSON() { return MSG_ZIYSON[App.Current.langinx]; }
        public static string GET_MSG_ZIYZORFORMACIL() { return MSG_ZIYZORFORMACIL[App.Current.langinx]; }
    }
}
