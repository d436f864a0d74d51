/*
 * Sets the level menu's labels (mode choices, gallery and campaign buttons, player selection and
 * gallery story entries) to French or English through SetLanguage. Menu labels come from inline
 * ternaries on isFrench. The ten story entries are read from GlobalText.GetTextStory, keyed by
 * LevelMenuButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLevelMenu : MonoBehaviour
{
    [Header("Mode")]
    public Text freeMode;
    public Text campaignMode, campaignResume, galeryResume;

    [Header("Button")]
    public Text galery, campaign;

    [Header("Player Choose Menu")]
    public Text playerChooseTitle;
    public Text player1, player2, player2Empty, pushToJoin, pushToJoin2, launchLevel;

    [Header("Galery")]
    public Text titleGalery;
    public Text story1, story2, story3, story4, story5, story6, story7, story8, story9, story10;

    /// <summary>
    /// Each field is written without a null check, so all of them must be assigned in the Inspector
    /// before this runs.
    /// </summary>
    public void SetLanguage(bool isFrench)
    {
        freeMode.text = isFrench ? "MODE LIBRE" : "FREE MODE";
        campaignMode.text = isFrench ? "CAMPAGNE" : "CAMPAIGN";
        galeryResume.text = isFrench ? "GALERIE" : "GALLERY";
        campaignResume.text = isFrench ? "CAMPAGNE" : "CAMPAIGN";

        galery.text = isFrench ? "GALERIE" : "GALLERY";
        campaign.text = isFrench ? "CAMPAGNE" : "CAMPAIGN";

        playerChooseTitle.text = isFrench ? "CHOIX DU PERSONNAGE" : "CHOOSE YOUR CHARACTER";
        player1.text = isFrench ? "JOUEUR 1" : "PLAYER 1";
        player2.text = isFrench ? "JOUEUR 2" : "PLAYER 2";
        // player2Empty gets the same text as player2, just as galery matches galeryResume, so both
        // labels of each pair change together.
        player2Empty.text = isFrench ? "JOUEUR 2" : "PLAYER 2";
        pushToJoin.text = isFrench ? "AJOUTER UNE SECONDE MANETTE" : "ADD A SECOND CONTROLLER";
        pushToJoin2.text = isFrench ? "APPUYER POUR REJOINDRE" : "PRESS TO JOIN";
        launchLevel.text = isFrench ? "LANCER LA PARTIE" : "LAUNCH GAME";

        titleGalery.text = isFrench ? "GALERIE" : "GALLERY";
        // Stories map to level buttons bottom row first: story1 to story3 are Bottom_1 to
        // Bottom_3, story4 to story6 are Middle, story7 to story9 are Top, and story10 is the
        // Top_Hidden button.
        story1.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Bottom_1);
        story2.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Bottom_2);
        story3.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Bottom_3);

        story4.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Middle_1);
        story5.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Middle_2);
        story6.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Middle_3);

        story7.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Top_1);
        story8.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Top_2);
        story9.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Top_3);
        story10.text = GlobalText.GetTextStory(isFrench, LevelMenuButton.Top_Hidden);
    }
}
