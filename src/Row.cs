/// <summary>
/// One line of a text table: its ID and the text in each language, in the order of the header row.
/// </summary>
public class Row {
    public string ID;
    public string en;
    public string fr;
    public string es;
    public string it;
    public string pl;
    public string pt;

    public Row(string ID, string en, string fr, string es, string it, string pl, string pt) {
        this.ID = ID;
        this.en = en;
        this.fr = fr;
        this.es = es;
        this.it = it;
        this.pl = pl;
        this.pt = pt;
    }

    /// <param name="languageCode">One of the header row's language codes, such as "fr".</param>
    public string GetStringData(string languageCode) {
        switch (languageCode) {
            case "en": return en;
            case "fr": return fr;
            case "es": return es;
            case "it": return it;
            case "pl": return pl;
            case "pt": return pt;
            default: return string.Empty;
        }
    }
}
