using UnityEngine;


/// <summary>
///     Les jeux qui sont accessibles depuis le launcher (ou RentavexHub)
/// </summary>
public enum Game
{
    /// <summary>
    /// Default for no selected game.
    /// </summary>
    Nothing,
    IFSCL
}


/// <summary>
/// Used by GameVersionInformation
/// </summary>
public enum RentavexStatus
{
    /// <summary>
    /// Version Okay, nothing to say, but save the current Rentavex version to the register.
    /// </summary>
    Updated,
    
    /// <summary>
    /// Version Obsolete, update!
    /// </summary>
    Obsolete,
    
    /// <summary>
    /// When Main Launcher isn't supported anymore for installation. Forced Update on videogames to the RentavexHub in order to force RentavexHub download and install and low traffic.
    ///     Main Task is to redirect to RentavexHub if available, and to download, install and launch the game, once per sessions after launcher update. If no Rentavex Hub is available DIRECTLY use the external link.
    /// </summary>
    Deprecated
}
