/*
 * Holds the launcher's text table as a singleton that is built on first use. The private
 * constructor fills Rows and rowIDs in step through AddRow, one Row per text ID, with its English,
 * French, Spanish, Italian, Polish and Portuguese strings. GetRow finds a row by its ID through
 * the parallel rowIDs list. Row.GetStringData then picks one cell by language code.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Launcher Database
/// </summary>
public sealed class Patchkit : DB {
    /// <summary>
    /// The constructor is private, so the only instance is the one NestedDB makes. Each AddRow call
    /// appends one row, in this order.
    /// </summary>
    private Patchkit() {
        // The first row is a header: the ID, then the language codes in the same order as the
        // AddRow parameters. Empty cells fall back to the first language.
        AddRow("ID", "en", "fr", "es", "it", "pl", "pt");
        // Keep placeholders such as {num}, {cur} and {lat} unchanged in every translation.
        AddRow("title", "Rentavex Launcher", "Rentavex Launcher", "", "", "", "");
        AddRow("credits", "Rentavex Launcher {num} - by the Rentavex team", "Rentavex Launcher {num} - par l'équipe Rentavex", "", "", "", "");
        AddRow("settings", "settings", "paramètres", "", "", "", "");
        AddRow("back", "back", "retour", "", "", "", "");
        AddRow("dataSecurity", "data security", "sécurité des données", "", "", "", "");
        AddRow("languageSelection", "language selection", "choix de la langue", "", "", "", "");
        AddRow("autoRefresh", "Auto refresh", "Actualisation automatique", "", "", "", "");
        AddRow("closeAfterPlay", "Close the launcher after play", "Fermer le launcher après avoir lancé le jeu", "", "", "", "");
        AddRow("discordRPC", "Discord Rich Presence", "Discord Rich Presence", "", "", "", "");
        AddRow("discordRPC_enabled", "Show my activity on Discord", "Afficher mon activité sur Discord", "", "", "", "");
        AddRow("discordRPC_down", "Show downloads", "Afficher les téléchargements", "", "", "", "");
        AddRow("discordRPC_downInfo", "Show download progress", "Afficher la progression des téléchargements", "", "", "", "");
        AddRow("discordRPC_upd", "Show launcher updates", "Afficher les mises à jour du launcher", "", "", "", "");
        AddRow("discordRPC_updInfo", "Show launcher update progress", "Afficher la progression des mises à jour du launcher", "", "", "", "");
        AddRow("discordRPC_playing", "Show the game being played", "Afficher le jeu en cours", "", "", "", "");
        AddRow("rentavexSelfUpdater", "Rentavex Launcher updates", "mises à jour du Rentavex Launcher", "", "", "", "");
        AddRow("rentavexUpdated", "The Rentavex Launcher is up to date ({cur})", "Le Rentavex Launcher est à jour ({cur})", "", "", "", "");
        AddRow("rentavexObsolete", "A new version of the Rentavex Launcher is available.", "Une nouvelle version du Rentavex Launcher est disponible.", "", "", "", "");
        AddRow("rentavexUnsupported", "This version of the Rentavex Launcher is no longer supported: please update it.", "Cette version du Rentavex Launcher n'est plus prise en charge : veuillez la mettre à jour.", "", "", "", "");
        AddRow("rentavexDeprecated", "The Rentavex Launcher is deprecated: please download its replacement.", "Le Rentavex Launcher est abandonné : veuillez télécharger son remplaçant.", "", "", "", "");
        AddRow("rentavexUpdatedBTN", "Up to date", "À jour", "", "", "", "");
        AddRow("rentavexObsoleteBTN", "Update available", "Mise à jour disponible", "", "", "", "");
        AddRow("rentavexDeprecatedBTN", "Deprecated", "Abandonné", "", "", "", "");
        AddRow("updateRentavex", "Update the Rentavex Launcher to continue", "Mettez à jour le Rentavex Launcher pour continuer", "", "", "", "");
        AddRow("noConnexion", "No connection", "Pas de connexion", "", "", "", "");
        AddRow("connecting", "Connecting...", "Connexion...", "", "", "", "");
        AddRow("unavailable", "Unavailable", "Indisponible", "", "", "", "");
        AddRow("uninstalled", "Not installed", "Non installé", "", "", "", "");
        AddRow("updated", "Up to date", "À jour", "", "", "", "");
        AddRow("obsolete", "An update is available", "Une mise à jour est disponible", "", "", "", "");
        AddRow("obsoleteCurLat", "Current: {cur} - Latest: {lat}", "Actuelle : {cur} - Dernière : {lat}", "", "", "", "");
        AddRow("downloading", "Downloading", "Téléchargement", "", "", "", "");
        AddRow("installing", "Installing {lat}...", "Installation de {lat}...", "", "", "", "");
        AddRow("installed", "Installed", "Installé", "", "", "", "");
        AddRow("beta", "Beta version", "Version bêta", "", "", "", "");
        AddRow("error", "Error", "Erreur", "", "", "", "");
        AddRow("play", "PLAY", "JOUER", "", "", "", "");
        AddRow("refresh", "refresh", "actualiser", "", "", "", "");
        AddRow("install", "install", "installer", "", "", "", "");
        AddRow("update", "update", "mettre à jour", "", "", "", "");
        AddRow("repair", "repair", "réparer", "", "", "", "");
        AddRow("uninstall", "uninstall", "désinstaller", "", "", "", "");
        AddRow("cancel", "cancel", "annuler", "", "", "", "");
        AddRow("quit", "quit", "quitter", "", "", "", "");
        AddRow("yes", "yes", "oui", "", "", "", "");
        AddRow("no", "no", "non", "", "", "", "");
        AddRow("ok", "ok", "ok", "", "", "", "");
        AddRow("quitQuestion", "quit?", "quitter ?", "", "", "", "");
        AddRow("quitDownloadingMSG", "A download is in progress: quitting now cancels it.", "Un téléchargement est en cours : quitter maintenant l'annule.", "", "", "", "");
        AddRow("quitInstallingMSG", "An installation is in progress: quitting now cancels it.", "Une installation est en cours : quitter maintenant l'annule.", "", "", "", "");
        AddRow("uninstallCheck", "Do you really want to uninstall the game?", "Voulez-vous vraiment désinstaller le jeu ?", "", "", "", "");
        AddRow("cancelDownload", "Cancel the download?", "Annuler le téléchargement ?", "", "", "", "");
        AddRow("cancelInstall", "Cancel the installation?", "Annuler l'installation ?", "", "", "", "");
        AddRow("installFinish", "The game is running: the installation goes on once it is closed.", "Le jeu est lancé : l'installation reprendra une fois qu'il sera fermé.", "", "", "", "");
        AddRow("uninstallFinish", "The game is running: it is uninstalled once it is closed.", "Le jeu est lancé : il sera désinstallé une fois fermé.", "", "", "", "");
        AddRow("waitingCloseGame", "Waiting for the game to close...", "En attente de la fermeture du jeu...", "", "", "", "");
        AddRow("downloadIncomplete", "The download is incomplete: please try again.", "Le téléchargement est incomplet : veuillez réessayer.", "", "", "", "");
        AddRow("passwordAsk", "This installation is protected: enter its password.", "Cette installation est protégée : entrez son mot de passe.", "", "", "", "");
        AddRow("passwordCheck", "Check", "Vérifier", "", "", "", "");
        AddRow("passwordErr", "Wrong password", "Mot de passe incorrect", "", "", "", "");
        // NetworkButton labels: the lowercase TypeNetworkButton names.
        AddRow("discord", "Discord", "Discord", "", "", "", "");
        AddRow("youtube", "YouTube", "YouTube", "", "", "", "");
        AddRow("reddit", "Reddit", "Reddit", "", "", "", "");
        AddRow("facebook", "Facebook", "Facebook", "", "", "", "");
        AddRow("changelog", "Changelog", "Notes de version", "", "", "", "");
        AddRow("forum", "Forum", "Forum", "", "", "", "");
        AddRow("website", "Website", "Site web", "", "", "", "");
        AddRow("trailer", "Trailer", "Bande-annonce", "", "", "", "");
    }

    /// <param name="in_RowString">
    /// Row to search for in <see cref="rowIDs"/>.
    /// </param>
    /// <returns>
    /// Returns a row from <see cref="Rows"/>.
    /// </returns>
    public Row GetRow(string in_RowString) {
        // Looks up the ID in rowIDs and takes the Row at the same index. For example,
        // GetRow("play") gives the row whose GetStringData("fr") is JOUER, and GetRow("ID") gives
        // the header row, whose cells are the language codes.
        Row row = null;

        // An unknown ID logs an error and gives null, so callers must handle null. A repeated ID
        // would give its first row, since IndexOf stops at the first match.
        if (!rowIDs.Contains(in_RowString)) {
            Debug.LogError(in_RowString + " is not a member of the IDs enumeration.");
            return row;
        }
        row = Rows[rowIDs.IndexOf(in_RowString)];
        return row;
    }

    /// <summary>
    /// Appends to rowIDs and Rows together, which keeps the two lists the same length and in step.
    /// Adding to one list without the other would break GetRow's index match.
    /// </summary>
    private void AddRow(string ID, string en, string fr, string es, string it, string pl, string pt) {
        rowIDs.Add(ID);
        Rows.Add(new Row(ID, en, fr, es, it, pl, pt));
    }

    #region "ToolBox Editor"
    /// <summary>
    /// Both lists are public and can be changed from outside; GetRow depends on them staying
    /// parallel.
    /// </summary>
    public List<Row> Rows = new List<Row>();
    public List<string> rowIDs = new List<string>();
    #endregion "ToolBox Editor"

    // Database instance
    public static Patchkit Instance {
        // The first read makes NestedDB's type initialiser run, which builds the table once; later
        // reads return the same object.
        get {
            return NestedDB.instance;
        }
    }

    private class NestedDB {
        /// <summary>
        /// By C# rules, an explicit static constructor means instance is created only when NestedDB
        /// is first used, which is at the first read of Instance.
        /// </summary>
        static NestedDB() { }
        internal static readonly Patchkit instance = new Patchkit();
    }
}
