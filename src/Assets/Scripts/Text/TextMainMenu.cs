/*
 * Localises the main menu, options, save and credits labels via SetLanguage, and builds the sound
 * and music option labels from volume levels stored in PlayerPrefs. SetLanguage calls
 * SetUpdateTextSound, which is public and can also refresh just those two labels on its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextMainMenu : MonoBehaviour
{
    [Header("Start")]
    public Text startRight;
    public Text startLeft;

    [Header("Main Menu")]
    public Text buttonMenuStart;
    public Text buttonMenuCredits, buttonMenuQuit;

    [Header("Menu Options")]
    public Text buttonLanguage;
    public Text buttonSound, buttonMusic;

    [Header("Menu Save")]
    public Text delete;

    [Header("Menu Crédits")]
    public Text textCreator;
    public Text textArtist, textDev, textSound, textTranslate, textThanks, textDist, textSoft;

    public void SetLanguage(bool isFrench)
    {
        startLeft.text = isFrench ? "APPUYER SUR" : "PRESS";
        startRight.text = isFrench ? "POUR COMMENCER" : "TO START";

        buttonMenuStart.text = isFrench ? "COMMENCER" : "START";
        buttonMenuCredits.text = isFrench ? "CRÉDITS" : "CREDITS";
        buttonMenuQuit.text = isFrench ? "QUITTER" : "QUIT";

        // The language button shows the name of the current language, FRANÇAIS or ENGLISH.
        buttonLanguage.text = isFrench ? "FRANÇAIS" : "ENGLISH";
        SetUpdateTextSound(isFrench);

        delete.text = isFrench ? "SUPPRIMER" : "DELETE";

        textCreator.text = isFrench ? "CRÉATEURS DU JEU" : "GAME CREATORS";

        textArtist.text = isFrench ? "ARTISTE" : "ARTIST";
        textDev.text = isFrench ? "DÉVELOPPEUR" : "DEVELOPER";
        textSound.text = isFrench ? "COMPOSITEUR & SOUND DESIGNER" : "COMPOSER & SOUND DESIGNER";
        textTranslate.text = isFrench ? "TRADUCTEUR" : "TRANSLATOR";
        textThanks.text = isFrench ? "MERCI À TOUS LES SOUTIENS, TESTEURS ET JOUEURS QUI NOUS ONT SUIVIS ET AIDÉS." : "THANKS TO ALL SUPPORTERS, TESTERS AND GAMERS WHO HAVE FOLLOWED AND HELPED US.";
        textDist.text = isFrench ? "DISTRIBUTEUR" : "DISTRIBUTOR";
        textSoft.text = isFrench ? "LOGICIELS" : "SOFTWARES";
    }

    /// <summary>
    /// Reads the stored levels on each call; PlayerPrefs.GetInt returns 0 for a missing key, so
    /// with nothing saved the label reads SOUND 0/10. The name is set first and the level appended;
    /// for example, Sound 7 in French gives SON 7/10. The stored number is shown as is, not clamped
    /// to the 10 in the label.
    /// </summary>
    public void SetUpdateTextSound(bool isFrench)
    {
        int sMusic = PlayerPrefs.GetInt("Music");
        int sSound = PlayerPrefs.GetInt("Sound");

        buttonSound.text = isFrench ? "SON" : "SOUND";
        buttonSound.text += " " + sSound + "/" + 10;

        buttonMusic.text = isFrench ? "MUSIQUE" : "MUSIC";
        buttonMusic.text += " " + sMusic + "/" + 10;
    }
}
