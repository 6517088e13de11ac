/*
 * Keeps one lazily created table of Discord widget labels in six languages as two parallel lists,
 * where rowIDs holds each row's key and Rows holds the row at the same index. The private
 * constructor fills both through AddRow, and GetRow finds a key's position in rowIDs to return the
 * matching row.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Discord Widget Database
/// </summary>
public sealed class DiscordWidget : DB {
    private DiscordWidget() {
        // The first row uses the ID "ID" and stores the language codes themselves, giving the
        // column order every later row follows; {name} and {num} stay in the text as literal
        // tokens.
        AddRow("ID", "en", "fr", "es", "it", "pl", "pt");
        AddRow("serverName", "{name} server", "Serveur {name}", "Servidor {name}", "Server {name}", "Serwer {name}", "Servidor {name}");
        AddRow("join", "Join", "Rejoindre", "Unirse", "Unisciti", "Dołącz", "Juntar-se");
        AddRow("joinUs", "Join us on Discord!", "Rejoignez nous sur Discord!", "¡Únete a nuestro Discord!", "Unisciti a noi su Discord!", "Dołącz do nas na Discordzie!", "Junte-se a nós no Discord!");
        AddRow("voiceChannels", "VOICE CHANNELS", "SALONS AUDIOS", "CANALES DE VOZ", "CANALI VOCALI", "KANAŁY GŁOSOWE", "CANAIS DE VOZ");
        AddRow("membersOnline", "{num} MEMBERS ONLINE", "{num} MEMBRES EN LIGNE", "{num} MIEMBROS CONECTADOS", "{num} MEMBRI ONLINE", "{num} CZŁONKÓW ONLINE", "{num} MEMBROS ONLINE");
        AddRow("playing", "Playing {name}", "Joue à {name}", "Jugando a {name}", "Giocando a {name}", "Gra w {name}", "Jogando {name}");
        AddRow("listening", "Listening to {name}", "Écoute {name}", "Escuchando {name}", "Ascoltando {name}", "Słucha {name}", "Ouvindo {name}");
    }

    /// <param name="in_RowString">
    /// Row to search for in <see cref="rowIDs"/>.
    /// </param>
    /// <returns>
    /// Returns a row from <see cref="Rows"/>.
    /// </returns>
    public Row GetRow(string in_RowString) {
        Row row = null;

        // An unknown key logs an error and returns null, so callers must handle a null row.
        if (!rowIDs.Contains(in_RowString)) {
            Debug.LogError(in_RowString + " is not a member of the IDs enumeration.");
            return row;
        }
        // IndexOf returns the first match, so a duplicate ID always resolves to the earlier row.
        row = Rows[rowIDs.IndexOf(in_RowString)];
        return row;
    }

    private void AddRow(string ID, string en, string fr, string es, string it, string pl, string pt) {
        // Both lists are appended together so their indexes stay aligned.
        rowIDs.Add(ID);
        Rows.Add(new Row(ID, en, fr, es, it, pl, pt));
    }

    #region "ToolBox Editor"
    public List<Row> Rows = new List<Row>();
    public List<string> rowIDs = new List<string>();
    #endregion "ToolBox Editor"

    // Database instance
    public static DiscordWidget Instance {
        get {
            return NestedDB.instance;
        }
    }

    private class NestedDB {
        /// <summary>
        /// The explicit static constructor keeps the instance from being built before Instance is
        /// first read.
        /// </summary>
        static NestedDB() { }
        internal static readonly DiscordWidget instance = new DiscordWidget();
    }
}
