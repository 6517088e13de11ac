/*
 * Builds download links from Google Drive file or spreadsheet IDs. It decodes a stored URL
 * template with Decrypt.Text, then appends the ID or fills the spreadsheet and sheet placeholders.
 */
using UnityEngine;

namespace Online
{
    public class GoogleDrive : MonoBehaviour
    {
        public static string GetDownloadLink(string ID)
        {
            return Decrypt.Text("cru|l\u0013$)e~v_n(fcpNgc/opD$sb3zQ{isx\"Mdqo`pHo hh\"", "") + ID;
        }

        public static string GetSheetDownloadLink(string ID, string sheetID = "0")
        {
            return Decrypt.Text("cru|l\u0013$)ec|Z%ancxEn(bcr\u0006xvsi~MxndikZ$b.WLyYC@HWzNCUSVmV)dtoFyr>jp[fgu1|Z} fe{\u0014PUIIZ}TOEQ"
                , "").Replace("[SPREADHSEET_ID]", ID).Replace("[SHEET_ID]", sheetID);
        }
    }
}
