/*
 * Holds the game's player-facing text in French and English and picks one language each time a
 * getter runs. Fixed labels are French/English const pairs with matching suffixes. Pop-up wording,
 * level names, story pages, unlock messages, key names, tutorial, merchant, power-up and cinematic
 * lines live in static lists and dictionaries keyed by game enums or positions. The language is
 * stored in PlayerPrefs under one key: SetDefaultLanguage writes it and IsFrenchLanguage reads it
 * again on every call, so a switch shows from the next lookup on. Lookups that can miss log an
 * error and return an empty string, except GetNameLevel, which returns "None".
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// There is no instance state here: every member is const or static, so callers use
/// GlobalText.Member directly and all of them share the same lists and dictionaries. Each static
/// collection below is built by a collection initializer, which calls Add for each entry. A
/// duplicate key therefore throws while the type initializes, and every later use of GlobalText
/// would then fail with TypeInitializationException.
/// </summary>
public class GlobalText
{
    // key
    public const string KEY_DEFAULT_LANGUAGE = "Language";

    // BASE
    public const string GENERIC_SEPARATOR_TWO_POINT = " : ";
    /// <summary>
    /// Like the separator above it, this text is the same in both languages and no getter selects
    /// it by language, so callers use it as is.
    /// </summary>
    public const string GENERIC_EMPTY_TEXT = "- - -";
    // FRENCH
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_HARDCORE = "Difficile";
    /// <summary>
    /// From here on, labels mostly come in FRENCH_/ENGLISH_ pairs. A getter, or a caller doing the
    /// same, returns IsFrenchLanguage() ? french : english, so a new label needs both halves. This
    /// pair feeds GetTextFromDifficulty and the two answer buttons of the difficulty pop-up lists.
    /// </summary>
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_HARDCORE = "Hardcore";
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_NORMAL = "Normale";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_NORMAL = "Normal";
    /// <summary>
    /// The PLAY and SKIP pairs below become the two buttons of the tutorial pop-up in both
    /// level-menu dictionaries, PLAY at index 1 and SKIP at index 2.
    /// </summary>
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_SKIP = "PASSER";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_SKIP = "SKIP";
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_PLAY = "JOUER";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_PLAY = "PLAY";
    /// <summary>
    /// NEW is the second button of the launch-campaign pop-up, after CONTINUE.
    /// </summary>
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_NEW = "NOUVELLE";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_NEW = "NEW";
    /// <summary>
    /// VALIDATE and CANCEL are reused as the confirm and cancel buttons of the main-menu,
    /// level-menu and pause pop-up lists. Editing one of these strings changes every dialog that
    /// refers to it, because the lists hold the constant's value.
    /// </summary>
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_VALIDATE = "CONFIRMER";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_VALIDATE = "CONFIRM";
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_CANCEL = "ANNULER";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_CANCEL = "CANCEL";
    /// <summary>
    /// CONTINUE is returned by GetTextContinueButton and is also the first button of the
    /// launch-campaign pop-up.
    /// </summary>
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_CONTINUE = "CONTINUER";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_CONTINUE = "CONTINUE";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_RESUME = "RESUME";

    /// <summary>
    /// The start prompt is kept as a LEFT half and a RIGHT half. No getter here joins or chooses
    /// them, so the caller picks the language and places each half.
    /// </summary>
    public const string FRENCH_START_LEFT = "APPUYER SUR";
    public const string ENGLISH_START_LEFT = "PRESS";
    public const string FRENCH_START_RIGHT = "POUR COMMENCER";
    public const string ENGLISH_START_RIGHT = "TO START";

    // MAIN MENU
    public const string FRENCH_MENU_START = "COMMENCER";
    /// <summary>
    /// Main-menu labels. No getter in this class returns them, so whoever shows them has to make
    /// the French/English choice itself.
    /// </summary>
    public const string ENGLISH_MENU_START = "START";
    public const string FRENCH_MENU_CREDITS = "CRÉDITS";
    public const string ENGLISH_MENU_CREDITS = "CREDITS";
    public const string FRENCH_MENU_QUIT = "QUITTER";
    public const string ENGLISH_MENU_QUIT = "QUIT";
    /// <summary>
    /// Each language option is written in its own language, so both entries read the same whatever
    /// language is active.
    /// </summary>
    public const string FRENCH_OPTIONS_LANGUAGE = "FRANÇAIS";
    public const string ENGLISH_OPTIONS_LANGUAGE = "ENGLISH";
    public const string FRENCH_OPTIONS_SOUND = "SON";
    public const string ENGLISH_OPTIONS_SOUND = "SOUND";
    public const string FRENCH_OPTIONS_MUSIC = "MUSIQUE";
    public const string ENGLISH_OPTIONS_MUSIC = "MUSIC";

    /// <summary>
    /// The delete label pairs with the delete-save question in listPopUpMainMenu_French and
    /// listPopUpMainMenu_English.
    /// </summary>
    public const string FRENCH_SAVE_DELETE = "SUPPRIMER";
    public const string ENGLISH_SAVE_DELETE = "DELETE";
    /// <summary>
    /// GetSaveText returns SLOT_FULL and GetSaveTextEmpty returns SLOT_EMPTY. Each checks the
    /// stored language at call time.
    /// </summary>
    public const string FRENCH_LANGUAGE_CAMPAIGN_SLOT_FULL = "SAUVEGARDE";
    public const string ENGLISH_LANGUAGE_CAMPAIGN_SLOT_FULL = "SAVE";
    public const string FRENCH_LANGUAGE_CAMPAIGN_SLOT_EMPTY = "VIDE";
    public const string ENGLISH_LANGUAGE_CAMPAIGN_SLOT_EMPTY = "EMPTY";

    /// <summary>
    /// Credit role titles. Like the main-menu labels, they have no getter here.
    /// </summary>
    public const string FRENCH_LANGUAGE_CREDITS_CREATOR = "CRÉATEURS DU JEU";
    public const string ENGLISH_LANGUAGE_CREDITS_CREATOR = "GAME CREATORS";
    public const string FRENCH_LANGUAGE_ARTIST = "ARTISTE";
    public const string ENGLISH_LANGUAGE_ARTIST = "ARTIST";
    public const string FRENCH_LANGUAGE_DEV = "DÉVELOPPEUR";
    public const string ENGLISH_LANGUAGE_DEV = "DEVELOPER";
    public const string FRENCH_LANGUAGE_SOUND = "COMPOSITEUR & SOUND DESIGNER";
    public const string ENGLISH_LANGUAGE_SOUND = "COMPOSER & SOUND DESIGNER";
    public const string FRENCH_LANGUAGE_TRANSLATE = "TRADUCTEUR";
    public const string ENGLISH_LANGUAGE_TRANSLATE = "TRANSLATOR";
    /// <summary>
    /// The thanks line is one long string with no line break, so any wrapping comes from the text
    /// component that shows it.
    /// </summary>
    public const string FRENCH_LANGUAGE_THANKS = "MERCI À TOUS LES SOUTIENS, TESTEURS ET JOUEURS QUI NOUS ONT SUIVIS ET AIDÉS.";
    public const string ENGLISH_LANGUAGE_THANKS = "THANKS TO ALL SUPPORTERS, TESTERS AND GAMERS WHO HAVE FOLLOWED AND HELPED US.";
    public const string FRENCH_LANGUAGE_DISTRIBUTOR = "DISTRIBUTEUR";
    public const string ENGLISH_LANGUAGE_DISTRIBUTOR = "DISTRIBUTOR";
    public const string FRENCH_LANGUAGE_SOFTWARE = "LOGICIELS";
    public const string ENGLISH_LANGUAGE_SOFTWARE = "SOFTWARES";

    // LEVEL MENU
    public const string FRENCH_LEVEL_MENU_BUTTON_CAMPAIGN = "CAMPAGNE";
    /// <summary>
    /// Labels for the campaign and free-mode buttons of the level menu.
    /// </summary>
    public const string ENGLISH_LEVEL_MENU_BUTTON_CAMPAIGN = "CAMPAIGN";
    public const string FRENCH_MENU_MODE_FREE = "MODE LIBRE";
    public const string ENGLISH_MENU_MODE_FREE = "FREE MODE";

    // PLAYER CHOOSE
    public const string FRENCH_PLAYER_CHOOSE_TITLE = "CHOIX DU PERSONNAGE";
    /// <summary>
    /// Labels for the character-choice screen. Player 1 and player 2 each have their own pair.
    /// </summary>
    public const string ENGLISH_PLAYER_CHOOSE_TITLE = "CHOOSE YOUR CHARACTER";
    public const string FRENCH_PLAYER_CHOOSE_PLAYER_1 = "JOUEUR 1";
    public const string ENGLISH_PLAYER_CHOOSE_PLAYER_1 = "PLAYER 1";
    public const string FRENCH_PLAYER_CHOOSE_PLAYER_2 = "JOUEUR 2";
    public const string ENGLISH_PLAYER_CHOOSE_PLAYER_2 = "PLAYER 2";
    /// <summary>
    /// The join prompt is split into two pairs, PUSHTOJOIN and PUSHTOJOIN2, and each is chosen
    /// separately by the caller.
    /// </summary>
    public const string FRENCH_PLAYER_CHOOSE_PUSHTOJOIN = "AJOUTER UNE SECONDE MANETTE";
    public const string ENGLISH_PLAYER_CHOOSE_PUSHTOJOIN = "ADD A SECOND CONTROLLER";
    public const string FRENCH_PLAYER_CHOOSE_PUSHTOJOIN2 = "APPUYER POUR REJOINDRE";
    public const string ENGLISH_PLAYER_CHOOSE_PUSHTOJOIN2 = "PRESS TO JOIN";
    public const string FRENCH_PLAYER_CHOOSE_LAUNCHLEVEL = "LANCER LA PARTIE";
    public const string ENGLISH_PLAYER_CHOOSE_LAUNCHLEVEL = "LAUNCH GAME";

    // GALERY
    public const string FRENCH_MENU_GALERY_TITLE = "GALERIE";
    /// <summary>
    /// The gallery title pairs with GetTextIndexGalery and the story dictionaries further down.
    /// </summary>
    public const string ENGLISH_MENU_GALERY_TITLE = "GALLERY";

    //Game
    public const string FRENCH_LANGUAGE_LEVEL_ENDED = "NIVEAU RÉUSSI !";
    /// <summary>
    /// Banner text for a completed level. The end-of-level time and record labels come from the
    /// *_EndGame getters instead.
    /// </summary>
    public const string ENGLISH_LANGUAGE_LEVEL_ENDED = "STAGE COMPLETED!";

    // Pause Menu
    public const string FRENCH_MENU_PAUSE_COMMAND = "COMMANDES";
    /// <summary>
    /// Pause-menu labels. Some are chosen by boolean getters (tips, timer, controller/keyboard),
    /// and the rest are picked by callers.
    /// </summary>
    public const string ENGLISH_MENU_PAUSE_COMMAND = "COMMAND";
    public const string FRENCH_MENU_PAUSE_RETRY = "RECOMMENCER";
    public const string ENGLISH_MENU_PAUSE_RETRY = "RETRY";
    public const string FRENCH_MENU_PAUSE_MAINMENU = "MENU PRINCIPAL";
    public const string ENGLISH_MENU_PAUSE_MAINMENU = "MAIN MENU";
    /// <summary>
    /// GetTextPowerUpTipsButton(true) returns the ENABLE pair and GetTextPowerUpTipsButton(false)
    /// returns the DISABLE pair.
    /// </summary>
    public const string FRENCH_MENU_PAUSE_POWERUP_TIPS_ENABLE = "AIDE POWER UP ACTIVÉE";
    public const string ENGLISH_MENU_PAUSE_POWERUP_TIPS_ENABLE = "POWER UP TIPS ENABLE";
    public const string FRENCH_MENU_PAUSE_POWERUP_TIPS_DISABLE = "AIDE POWER UP DESACTIVÉE";
    public const string ENGLISH_MENU_PAUSE_POWERUP_TIPS_DISABLE = "POWER UP TIPS DISABLE";
    /// <summary>
    /// GetTextShowChrono chooses between these timer pairs, using the same true/false rule as the
    /// power-up tips button.
    /// </summary>
    public const string FRENCH_MENU_PAUSE_TIMER_ENABLE = "TIMER ACTIVÉ";
    public const string ENGLISH_MENU_PAUSE_TIMER_ENABLE = "TIMER ENABLE";
    public const string FRENCH_MENU_PAUSE_TIMER_DISABLE = "TIMER DESACTIVÉ";
    public const string ENGLISH_MENU_PAUSE_TIMER_DISABLE = "TIMER DISABLE";
    public const string FRENCH_MENU_PAUSE_DEFAULT = "DÉFAUT";
    public const string ENGLISH_MENU_PAUSE_DEFAULT = "DEFAULT";
    /// <summary>
    /// The prompt for the key-rebinding wait. No getter here chooses its language.
    /// </summary>
    public const string FRENCH_MENU_PAUSE_PUSH_KEY = "APPUYER SUR UNE TOUCHE";
    public const string ENGLISH_MENU_PAUSE_PUSH_KEY = "PUSH A KEY";
    /// <summary>
    /// GetTextButtonControllerKeyBoard picks from these two pairs, with isController deciding which
    /// pair and the stored language deciding which half.
    /// </summary>
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_KEYBOARD = "CLAVIER";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_KEYBOARD = "KEYBOARD";
    public const string FRENCH_LANGUAGE_GLOBALE_TEXT_CONTROLLER = "MANETTE";
    public const string ENGLISH_LANGUAGE_GLOBALE_TEXT_CONTROLLER = "CONTROLLER";

    // Menu Pause Commande
    public const string FRENCH_COMMAND_BACK = "RETOUR";
    /// <summary>
    /// Labels for the command screen in the pause menu. Only RUN and INTERACT are reused elsewhere,
    /// in the rebinding dictionaries.
    /// </summary>
    public const string ENGLISH_COMMAND_BACK = "BACK";
    public const string FRENCH_COMMAND_MOVE = "SE DÉPLACER";
    public const string ENGLISH_COMMAND_MOVE = "MOVE";
    public const string FRENCH_COMMAND_CROUCH = "SE BAISSER";
    public const string ENGLISH_COMMAND_CROUCH = "CROUCH";
    public const string FRENCH_COMMAND_GO_DOWN = "DESCENDRE";
    public const string ENGLISH_COMMAND_GO_DOWN = "GO DOWN";
    public const string FRENCH_COMMAND_JUMP = "SAUTER";
    public const string ENGLISH_COMMAND_JUMP = "JUMP";
    public const string FRENCH_COMMAND_RUN = "COURIR";
    public const string ENGLISH_COMMAND_RUN = "RUN";
    /// <summary>
    /// POWER JUMP is the same in both languages but still kept as a pair, so callers can treat it
    /// like every other label.
    /// </summary>
    public const string FRENCH_COMMAND_POWER_JUMP = "POWER JUMP";
    public const string ENGLISH_COMMAND_POWER_JUMP = "POWER JUMP";
    public const string FRENCH_COMMAND_INTERACT = "INTÉRAGIR";
    public const string ENGLISH_COMMAND_INTERACT = "INTERACT";
    /// <summary>
    /// The fire label has an embedded newline, so it always shows as two lines. The rebinding
    /// dictionaries use a shorter single-line "TIRER"/"FIRE" instead.
    /// </summary>
    public const string FRENCH_COMMAND_FIRE = "TIRER\nPOWER ATTACK (MAINTENIR)";
    public const string ENGLISH_COMMAND_FIRE = "FIRE\nPOWER ATTACK (HOLD)";
    /// <summary>
    /// GLIDE, BOMBER and the two entries after them follow the same pair pattern. The "(HOLD)"
    /// wording is part of the text itself.
    /// </summary>
    public const string FRENCH_COMMAND_GLIDE = "PLANER (MAINTENIR)";
    public const string ENGLISH_COMMAND_GLIDE = "GLIDE (HOLD)";
    public const string FRENCH_COMMAND_BOMBER = "TIRER VERS LE BAS";
    public const string ENGLISH_COMMAND_BOMBER = "SHOOT BELOW";
    public const string FRENCH_COMMAND_POWER_SEED = "POWER SEED";
    public const string ENGLISH_COMMAND_POWER_SEED = "POWER SEED";
    public const string FRENCH_COMMAND_USE_POWER_UP = "UTILISER POWER UP";
    public const string ENGLISH_COMMAND_USE_POWER_UP = "USE POWER UP";

    //MAINMENU
    public static List<string> listPopUpMainMenu_French =
        new List<string>
    {
        "Supprimer cette sauvegarde ?\nVous perdrez toute votre progression.",
        FRENCH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
        FRENCH_LANGUAGE_GLOBALE_TEXT_CANCEL
    };
    /// <summary>
    /// This list mirrors the French list position for position: index 0 is the delete-save
    /// question, 1 the confirm button and 2 the cancel button. GetTextPopUpMainMenu indexes into
    /// whichever list matches the stored language, so the order has to stay the same in both.
    /// </summary>
    public static List<string> listPopUpMainMenu_English =
        new List<string> {
        "Delete this save?\nAll progress will be lost.",
        ENGLISH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
        ENGLISH_LANGUAGE_GLOBALE_TEXT_CANCEL
    };

    /// <summary>
    /// The map of level names is keyed by the level-menu button. GetNameLevel reads it, or the
    /// English map below, and returns the enum name "None" for a button that has no entry in the
    /// chosen map.
    /// </summary>
    public static Dictionary<LevelMenuButton, string> dicoNameLevelFrench = new Dictionary<LevelMenuButton, string>(){
            {LevelMenuButton.Bottom_1,"La Forêt des champignons"},
                {LevelMenuButton.Bottom_2,"La Forêt Plate"},
                {LevelMenuButton.Bottom_3,"Le Gardien Fluffy"},
                {LevelMenuButton.Middle_1,"L'Entrée du Village"},
                {LevelMenuButton.Middle_2,"Le Village"},
                {LevelMenuButton.Middle_3,"Le Gardien de la cité"},
                {LevelMenuButton.Top_1,"L'Entrée de la Cité"},
                {LevelMenuButton.Top_2,"La Cité des Golems"},
                {LevelMenuButton.Top_3,"Le Sanctuaire Royal"},
                {LevelMenuButton.Top_Hidden,"Dans les nuages"}
    };
    /// <summary>
    /// The English level names use the same ten keys as the French map. A key added to only one map
    /// makes GetNameLevel return "None" in the other language.
    /// </summary>
    public static Dictionary<LevelMenuButton, string> dicoNameLevelEnglish = new Dictionary<LevelMenuButton, string>(){
            {LevelMenuButton.Bottom_1,"The Mushrooms Forest"},
                {LevelMenuButton.Bottom_2,"The Flat Woods"},
                {LevelMenuButton.Bottom_3,"Fluffy the Guardian"},
                {LevelMenuButton.Middle_1,"Entering the Village"},
                {LevelMenuButton.Middle_2,"The Village"},
                {LevelMenuButton.Middle_3,"The Guardian of the City"},
                {LevelMenuButton.Top_1,"Entering the City"},
                {LevelMenuButton.Top_2,"The Golems City"},
                {LevelMenuButton.Top_3,"The Royal Sanctuary"},
                {LevelMenuButton.Top_Hidden,"Up in the Clouds"}
    };
    //Level MENU
    public static Dictionary<LevelMenuState, List<string>> dicoTextPopUpFrench
        = new Dictionary<LevelMenuState, List<string>>()
        {
             { LevelMenuState.PopUpChooseDifficulty,new List<string>
                 {
                     "Choissisez la diffulté :\n Normale = 3 vies, avec checkpoints\nDifficile = 1 vie, sans checkpoint",
                     FRENCH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_NORMAL,
                     FRENCH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_HARDCORE
                 }
             },
             { LevelMenuState.PopUpLaunchCampaign,new List<string>
                 {
                     "Continuer la campagne en cours, ou en démarrer une nouvelle ?",
                     FRENCH_LANGUAGE_GLOBALE_TEXT_CONTINUE,
                     FRENCH_LANGUAGE_GLOBALE_TEXT_NEW
                 }
             },
             { LevelMenuState.PopUpQuitCampaign,new List<string>
                 {
                     "Voulez-vous quitter la campagne ?",
                     FRENCH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     FRENCH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             },
             { LevelMenuState.PopUpLaunchTutorial,new List<string>
                 {
                     "Voulez vous jouer le niveau Tutoriel ?",
                     FRENCH_LANGUAGE_GLOBALE_TEXT_PLAY,
                     FRENCH_LANGUAGE_GLOBALE_TEXT_SKIP
                 }
             },
             { LevelMenuState.PopUpEraseCampaign,new List<string>
                 {
                     "Voulez-vous supprimer la campagne en cours ?",
                     FRENCH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     FRENCH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             },
             { LevelMenuState.PopUpQuiteLevelMenu,new List<string>
                 {
                     "Voulez-vous quitter le menu ?",
                     FRENCH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     FRENCH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             }
        };
    /// <summary>
    /// The English dialogs follow the French ones key for key. Each value has three entries: index
    /// 0 is the message and 1 and 2 are the button captions. For PopUpChooseDifficulty, index 1 is
    /// Normal and index 2 is Hardcore. GetTextPopUpLevelMenu checks only the key, so both languages
    /// need a full three-entry list for every state.
    /// </summary>
    public static Dictionary<LevelMenuState, List<string>> dicoTextPopUpEnglish
        = new Dictionary<LevelMenuState, List<string>>()
        {
             { LevelMenuState.PopUpChooseDifficulty,new List<string>
                 {
                     "Select difficulty:\nNormal = 3 lives, with checkpoints\nHardcore = 1 life, no checkpoints",
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_NORMAL,
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_HARDCORE
                 }
             },
             { LevelMenuState.PopUpLaunchCampaign,new List<string>
                 {
                     "Resume current campaign or start a new one?",
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_CONTINUE,
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_NEW
                 }
             },
             { LevelMenuState.PopUpQuitCampaign,new List<string>
                 {
                     "Quit campaign?",
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             },
             { LevelMenuState.PopUpLaunchTutorial,new List<string>
                 {
                     "Play tutorial stage?",
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_PLAY,
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_SKIP
                 }
             },
             { LevelMenuState.PopUpEraseCampaign,new List<string>
                 {
                     "Delete current campaign?",
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             },
             { LevelMenuState.PopUpQuiteLevelMenu,new List<string>
                 {
                     "Quit to main menu?",
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             }
        };

    //GALERY
    public static Dictionary<LevelMenuButton, string> dicoStoryGaleryFrench
        = new Dictionary<LevelMenuButton, string>()
        {
            {
                LevelMenuButton.Bottom_1,
                "<size=55>Le Commencement</size>\n\nIl y a des millions d’années, un météore d'une puissance inouïe frappa de plein fouet la planète. Lors de ce cataclysme, d’énormes morceaux de terre furent projetés dans les airs, et certains d'entre eux restèrent perchés dans les cieux, flottant grâce à un champ magnétique naturel. Par chance, les espèces indigènes de ces terres désormais célestes purent survivre, notamment des dinosaures."
            },
            {
                LevelMenuButton.Bottom_2,
                "<size=55>L'Évolution</size>\n\nDurant ces millions d’années, les îles demeurèrent dans les cieux. Ce monde prospéra à l'abri des regards et les dinosaures évoluèrent peu à peu en des reptiles très intelligents : les DragoDinos. Ils vivaient en symbiose avec la nature de leurs îles, qu'ils nommèrent SkySauria."
            },
            {
                LevelMenuButton.Bottom_3,
                "<size=55>La Civilisation</size>\n\nDans la course à l'évolution, l'espèce la plus rapide fut celle des Vélociraptors, qui devinrent les Draptors. Ces derniers prirent vite le rôle de leaders et permirent à la civilisation des DragoDinos de s'épanouir. Au fil du temps, les autres espèces finirent par devenir aussi intelligentes que les Draptors, qui gardèrent cependant le pouvoir sur SkySauria."
            },
            {
                LevelMenuButton.Middle_1,
                "<size=55>L’Histoire imposée</size>\n\nL’histoire du cataclysme à l’origine des îles célestes fut contée de génération en génération, depuis les premiers DragoDinos jusqu’à nos jours. Les élites de la société nourrirent la légende d’une terre désolée sous SkySauria, afin d'empêcher les autres espèces de quitter leurs îles et de décourager tout désir d’exploration du monde d’en bas."
            },
            {
                LevelMenuButton.Middle_2,
                "<size=55>Le Jour heureux</size>\n\nMalgré une longévité record de plusieurs milliers d'années, les DragoDinos sont peu nombreux : les pontes se font très rares et l'incubation des œufs dure plusieurs années. Ainsi, lorsqu'un jour furent annoncées les pontes simultanées d'un œuf de chaque espèce, on organisa une grande célébration."
            },
            {
                LevelMenuButton.Middle_3,
                "<size=55>La Tragédie</size>\n\nAprès la grande célébration, alors que SkySauria dormait paisiblement, une terrible tempête éclata. Pris de panique, les DragoDinos rassemblèrent leurs œufs dans leur bâtiment le plus solide pour les mettre à l'abri. Hélas, lorsqu'un puissant éclair frappa le sol au pied du bâtiment, ce ne fut pas le bâtiment qui céda mais la terre qui se détacha. Le bâtiment sombra, emportant avec lui les œufs vers le monde d’en bas."
            },
            {
                LevelMenuButton.Top_1,
                "<size=55>La Chute</size>\n\nAinsi les oeufs tombèrent des îles célestes. Ils étaient si lourds et leur vitesse si vertigineuse qu'une énorme déflagration accompagna leur impact. Attirées par ces secousses, plusieurs tribus locales se rendirent aux points de chute et y découvrirent les œufs. Croyant qu'il s'agissait de dons divins, les tribus leur vouèrent un culte et les gardèrent jalousement dans de grandes tours."
            },
            {
                LevelMenuButton.Top_2,
                "<size=55>La Peur et l’Oubli</size>\n\nN'ayant jamais mis les pattes sur les terres d'en bas depuis le grand cataclysme, les DragoDinos ignoraient comment s'y rendre pour sauver les oeufs. Les légendes qu'on racontait sur cet endroit n'encourageaient en outre aucun d'eux à descendre. Ils se disaient de toute façon que les œufs n'avaient pas survécu à leur chute. Ainsi, ils abandonnèrent l’idée de revoir un jour leurs œufs, et une grande tristesse s’empara de SkySauria."
            },
            {
                LevelMenuButton.Top_3,
                "<size=55>L’Aventure commence</size>\n\nLes années passèrent et la population de SkySauria fit son deuil. Mais Bob, le père de l'oeuf de Drex, ne pouvait se résigner à oublier son enfant et il restait persuadé qu'il l’attendait quelque part. Il s’était juré de trouver un jour le moyen d’aller le chercher. Et avec l’aide du père de l'œuf de Draptor, ce jour arriva enfin !"
            },
            {
                LevelMenuButton.Top_Hidden,
                "<size=55>La Technologie des DragoDinos</size>\n\nLes oeufs n'étaient pas tombés seuls : des offrandes pour leur naissance les accompagnaient. Ces offrandes sont des éléments de la technologie avancée des DragoDinos. À sa naissance, un DragoDino reçoit une technologie qui lui est propre et qui l’accompagnera toute sa vie.\nMalgrè leur intelligence primitive, les peuples qui trouvèrent les œufs réussirent à manipuler cette technologie, qui pour eux avait tout de la magie, et s'en servir pour créer des cités entières."
            }
        };

    /// <summary>
    /// The English story pages match the French ones key for key, one page for each of the ten
    /// level buttons, which fits the fixed "/ 10" in GetTextIndexGalery. Each page starts with a
    /// title inside a &lt;size=55&gt; rich-text tag followed by a blank line, so the title comes
    /// out larger only if the receiving text component renders rich text.
    /// </summary>
    public static Dictionary<LevelMenuButton, string> dicoStoryGaleryEnglish
        = new Dictionary<LevelMenuButton, string>()
        {
            {
                LevelMenuButton.Bottom_1,
                "<size=55>The Beginning</size>\n\nMillions of years ago, the planet was hit by a meteor. Huge chunks of the earth went flying in the air, some of them held in the sky by a natural magnetic field. Some of the species that inhabited those now airborne islands, among which dinosaurs, were lucky enough to survive the cataclysm."
            },
            {
                LevelMenuButton.Bottom_2,
                "<size=55>The Evolution</size>\n\nFor millions of years, the islands floated in the skies. Cut off from the rest of the world, this land thrived and dinosaurs eventually evolved into more advanced species. These highly intelligent reptiles came to be known as DragoDinos. They lived in tune with nature on their islands, which they called SkySauria."
            },
            {
                LevelMenuButton.Bottom_3,
                "<size=55>The Civilization</size>\n\nThe species that evolved the fastest was the velociraptors, becoming Draptors. This new species quickly took the lead and helped the DragoDino civilization to grow. Slowly, all other dinosaur species became as intelligent as Draptors, though the latter kept reigning over SkySauria."
            },
            {
                LevelMenuButton.Middle_1,
                "<size=55>An Imposed History</size>\n\nThe tale of the cataclysmic birth of the sky islands was passed down from generation to generation, from the first DragoDinos to these days. The reigning elite nurtured the legend of only a wasteland laying under SkySauria, in an attempt to keep all other species on the islands and stifle any desire for exploration."
            },
            {
                LevelMenuButton.Middle_2,
                "<size=55>A Happy Day</size>\n\nBecause they rarely lay eggs and these take years to hatch, there aren't many DragoDinos. They make up for this slow reproduction rate with a longevity of several thousand years. So when one day it was announced that each species had laid an egg at the same time, a great gathering was organized."
            },
            {
                LevelMenuButton.Middle_3,
                "<size=55>The Tragedy</size>\n\nThe night after the great gathering, while SkySauria was peacefully asleep, a terrible storm broke out. Panicked, the DragoDinos rushed to shelter their eggs in their sturdiest building. But soon after, lightning struck and hit the ground right next to the building. The bolt was so powerful that it cracked the island and detached the building, which fell down to the world below along with the eggs."
            },
            {
                LevelMenuButton.Top_1,
                "<size=55>The Fall</size>\n\nThus the eggs fell off the sky islands. They were so heavy and fell so fast that the earth violently shook as they hit the ground. Drawn by these tremors, mysterious tribes living nearby found the eggs. Soon a cult was born around these gifts from the skies, and they created great towers to protect and keep them."
            },
            {
                LevelMenuButton.Top_2,
                "<size=55>Fear and Resignation</size>\n\nAs none had ever ventured to the world below since the great cataclysm, the DragoDinos had no idea how to get there to save their eggs. And with all the legends about the wasteland that laid there, they were too scared to go down. They were convinced that the eggs had not survived the fall anyway. As they gave up on the idea of saving their eggs, a great sadness overcame SkySauria."
            },
            {
                LevelMenuButton.Top_3,
                "<size=55>The Adventure starts</size>\n\nYears passed and the inhabitants of SkySauria had grieved their loss. Yet, ever since that tragic day, Bob, the father of one of the eggs, was sure that his child was waiting for him somewhere. He had sworn he would go and find his egg back one day. With the help of a Draptor, another father of one of the eggs, he had found a way to go down. And so, that day had finally come!"
            },
            {
                LevelMenuButton.Top_Hidden,
                "<size=55>DragoDino Technology</size>\n\nWhen the eggs fell, they were not alone: each had received a technology as a birth gift. These gifts were a testament to the highly advanced DragoDino technology. Indeed, when DragoDinos are born, they receive a technology that will be part of them all their life.\nThus, the civilizations that discovered the eggs were capable of creating entire cities leveraging the power of these technologies. In spite of their primitive intellect, they managed to harness these gifts from the sky, which they considered magic."
            }
        };
    // UNLOCK EVENT
    public static Dictionary<UnlockEvent, string> dicoText_EndGame_PopUpFrench = new Dictionary<UnlockEvent, string>()
    {
        {
            UnlockEvent.UnlockCheckPoint,
            "Vous avez atteint un checkpoint !"
        },
        {
            UnlockEvent.UnlockRalph,
            "Vous avez debloqué un nouveau personnage : RALPH !"
        },
        {
            UnlockEvent.UnlockTank,
            "Vous avez debloqué un nouveau personnage : TANK !"
        },
        {
            UnlockEvent.UnlockStory,
            "Vous avez debloqué un morçeau de l'histoire des DragoDinos !\nAccessible dans la galerie."
        },
        {
            UnlockEvent.UnlockHiddenLevel,
            "Vous avez debloqué le niveau caché dans les nuages !\nAccessible en mode libre."
        }
    };
    /// <summary>
    /// These English unlock messages use the same five UnlockEvent keys as the French map.
    /// GetTextPopUp_EndGame logs and returns an empty string for any event that has no entry.
    /// </summary>
    public static Dictionary<UnlockEvent, string> dicoText_EndGame_PopUpEnglish = new Dictionary<UnlockEvent, string>()
    {
        {
            UnlockEvent.UnlockCheckPoint,
            "Checkpoint reached!"
        },
        {
            UnlockEvent.UnlockRalph,
            "New character unlocked: RALPH!"
        },
        {
            UnlockEvent.UnlockTank,
            "New character unlocked: TANK!"
        },
        {
            UnlockEvent.UnlockStory,
            "New chapter unlocked in the DragoDino story!\nDiscover it in the gallery."
        },
        {
            UnlockEvent.UnlockHiddenLevel,
            "Hidden stage unlocked up in the clouds!\nDiscover it in Free Mode."
        }
    };
    // Pause Menu
    public static Dictionary<UIButtonEvent, List<string>> dicoText_PauseGame_PopUpFrench
        = new Dictionary<UIButtonEvent, List<string>>()
        {
             { UIButtonEvent.Retry,new List<string>
                 {
                     "Voulez-vous recommencer le niveau, vous perdrez une vie ?",
                     FRENCH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     FRENCH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             },
             {UIButtonEvent.MainMenu,new List<string>
                 {
                     "Voulez-vous quitter la partie ?\nLes données non sauvegardées seront perdues.\n(Game Over).",
                     FRENCH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     FRENCH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             }
         };

    /// <summary>
    /// There are English pause dialogs only for Retry and MainMenu, each laid out as message,
    /// confirm and cancel. Any other UIButtonEvent passed to GetTextPopUp_PauseGame logs and
    /// returns an empty string.
    /// </summary>
    public static Dictionary<UIButtonEvent, List<string>> dicoText_PauseGame_PopUpEnglish
        = new Dictionary<UIButtonEvent, List<string>>()
        {
             { UIButtonEvent.Retry,new List<string>
                 {
                     "Restart stage and lose a life?",
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             },
             {UIButtonEvent.MainMenu,new List<string>
                 {
                     "Quit game?\nAll unsaved progress will be lost.\n(Game Over)",
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_VALIDATE,
                     ENGLISH_LANGUAGE_GLOBALE_TEXT_CANCEL
                 }
             }
         };

    // Dico Remap

    public static Dictionary<ReMapKey, string> dicoText_ReMapKey_French = new Dictionary<ReMapKey, string>()
    {
        {
            ReMapKey.Power_Up_1,
            "POWER UP 1"
        },
        {
            ReMapKey.Power_Up_2,
            "POWER UP 2"
        },
        {
            ReMapKey.Power_Up_3,
            "POWER UP 3"
        },
        {
            ReMapKey.Run,
            FRENCH_COMMAND_RUN
        },
        {
            ReMapKey.PowerJump,
            "POWER JUMP"
        },
        {
            ReMapKey.Fire,
            "TIRER"
        },
        {
            ReMapKey.Interact,
            FRENCH_COMMAND_INTERACT
        },
        {
            ReMapKey.PowerSeed,
            "POWER SEED"
        },
        {
            ReMapKey.Jump_Plane_Down,
            "SAUTER PLANER DESCENDRE"
        },
        {
            ReMapKey.Left,
            "GAUCHE"
        },
        {
            ReMapKey.Right,
            "DROITE"
        },
        {
            ReMapKey.Down,
            "BAS"
        }
    };

    /// <summary>
    /// These are the English names for rebindable actions. Run and Interact reuse the command
    /// constants, while Fire uses a plain "FIRE" without the power-attack second line. Left, Right
    /// and Down are one word each, and the three power-up slots are numbered the same way in both
    /// languages.
    /// </summary>
    public static Dictionary<ReMapKey, string> dicoText_ReMapKey_English = new Dictionary<ReMapKey, string>()
    {
        {
            ReMapKey.Power_Up_1,
            "POWER UP 1"
        },
        {
            ReMapKey.Power_Up_2,
            "POWER UP 2"
        },
        {
            ReMapKey.Power_Up_3,
            "POWER UP 3"
        },
        {
            ReMapKey.Run,
            ENGLISH_COMMAND_RUN
        },
        {
            ReMapKey.PowerJump,
            "POWER JUMP"
        },
        {
            ReMapKey.Fire,
            "FIRE"
        },
        {
            ReMapKey.Interact,
            ENGLISH_COMMAND_INTERACT
        },
        {
            ReMapKey.PowerSeed,
            "POWER SEED"
        },
        {
            ReMapKey.Jump_Plane_Down,
            "JUMP PLANE DOWN"
        },
        {
            ReMapKey.Left,
            "LEFT"
        },
        {
            ReMapKey.Right,
            "RIGHT"
        },
        {
            ReMapKey.Down,
            "DOWN"
        }
    };

    // Tutorial
    public static List<string> listTuto_French = new List<string>()
    {
        "Bienvenue dans le TUTORIEL !\nPour passer à l’étage suivant, récupérez les cristaux bleus qui ouvrent le portail.",
        "Tuez les ennemis avec un cristal bleu autour d'eux pour l'obtenir.",
        "Utilisez la gachette de droite pour tirer.",
        "Appuyez pour tirer.",
        "Le portail est maintenant ouvert !",
        "Appuyez pour utiliser le POWER JUMP et passer à l'étage suivant.",
        "Certaines zones ou ennemis sont inaccessibles en sautant.",
        "Maintenez en l'air pour planer afin d'atteindre ces zones.\nMaintenez au sol pour courir.",
        "Certaines zones ou ennemis ne sont accessibles que par le haut.",
        "Appuyez en vous baissant pour descendre d'une plateforme.",
        "Tirez vers le bas depuis les airs.",
        "Appuyez pour ramasser le Power Up",
        "Permet d'interagir avec un élement lorsque le symbole d'interaction est affiché :",
        "3 slots de POWER UP sont disponibles. Choisissez votre combinaison.",
        "Appuyez pour utiliser ou activer le Power Up.\nMaintenez pour défausser le Power Up.",
        "Il y a 3 types de POWER UP, allez chez le marchand pour en savoir plus.",
        "Actif : Donne une nouvelle compétence.",
        "Passif : Améliore une des compétences de base.",
        "Consommable : Utilisable une seule fois.",
        "Le POWER SEED est accessible à partir de ce niveau. Trouvez les cristaux verts pour les utiliser et ouvrir le portail.",
        "Appuyez pour faire apparaître une plate-forme végétale."
    };
    /// <summary>
    /// The English tutorial lines are matched to the French list by position, with 21 entries at
    /// indices 0 to 20. GetTextTuto takes the index from its caller, so inserting or removing a
    /// line in one list moves every later line out of step with the other language and with the
    /// callers' indices.
    /// </summary>
    public static List<string> listTuto_English = new List<string>()
    {
        "Welcome to the TUTORIAL!\nCollect all blue crystals to open the hatch and move up to the next floor.",
        "Kill enemies surrounded by a blue crystal to get it.",
        "Shoot with the right trigger.",
        "Press to shoot.",
        "The hatch is now open!",
        "Press to use your POWER JUMP and move up to the next floor.",
        "Some areas and enemies can't be reached by jumping alone.",
        "Hold while in mid air to glide to these areas.\nHold while on the ground to run.",
        "Some areas and enemies can only be reached from above.",
        "Press while crouching to go down a platform.",
        "Shoot below while in the air.",
        "Press to collect the Power Up.",
        "Interact with an item whenever the interaction icon is displayed:",
        "3 POWER UP slots are available for you to mix and match.",
        "Press to use or activate the Power Up.\nHold to get rid of it.",
        "There are 3 types of POWER UPS, visit the merchant for more details.",
        "Active: grants a new skill.",
        "Passive: improves a basic skill.",
        "Consumable: single use item.",
        "The POWER SEED is available as of this stage. Find green crystals to use them and open the hatch.",
        "Press to grow a vegetal platform."
    };

    // Mercant
    public static List<string> listMercant_French = new List<string>()
    {
        "Bonjour, mon nom est KeVen Lemarchand.\nTu peux acheter des objets dans ma boutique.\nTu peux aussi déposer tes POWER UP à l'étage.",
        "POWER ATTACK\nPermet d'augmenter la puissance du tir.\nJusqu'à un maximum de 5.",
        "ENERGY\nRestaure un slot d'énergie.",
        "EMPLACEMENT VIDE\nDépose un de tes POWER UP en maintenant la touche correspondante."
    };
    /// <summary>
    /// The English merchant lines have the same four positions as the French ones: index 0 is the
    /// greeting and 1 to 3 describe shop entries, each with a name line followed by its effect.
    /// GetTextMercant reaches them by index.
    /// </summary>
    public static List<string> listMercant_English = new List<string>()
    {
        "Howdy, I'm KeVen the merchant.\nYou can buy items in my shop.\nOh, and feel free to store your POWER UPS in the attic.",
        "POWER ATTACK\nIncreases fire power.\nUp to a maximum of 5.",
        "ENERGY\nRestores an energy slot.",
        "EMPTY SLOT\nHold displayed key to drop one of your POWER UPS."
    };

    //POWER UP
    public static Dictionary<TypePowerUp, string> dicoText_PowerUp_French
        = new Dictionary<TypePowerUp, string>()
        {
             { TypePowerUp.A_Range,
                 "ATTACK RANGE\nType : Passif - Cumulable\nAugmente la portée du tir."
             },
             { TypePowerUp.A_Speed,
                 "ATTACK SPEED\nType : Passif - Cumulable\nAugmente la vitesse du tir."
             },
             { TypePowerUp.A_Mirror,
                 "MIRROR ATTACK\nType : Passif\nDédouble le tir."
             },
             { TypePowerUp.A_Gust,
                 "BURST ATTACK\nType : Passif - Cumulable\nAugmente la rafale du tir."
             },
             { TypePowerUp.AT_Shuriken,
                 "SHURIKEN ATTACK\nType : Actif\nTransforme le tir en Shuriken qui se divise."
             },
             { TypePowerUp.AT_Wave,
                 "WAVE ATTACK\nType : Actif\nTransforme le tir en Onde multiple."
             },
             { TypePowerUp.AT_Laser,
                 "LASER ATTACK\nType : Actif\nTransforme le tir en Laser traversant."
             },
             { TypePowerUp.C_Energy,
                 "ENERGY\nType : Consommable\nRestaure un slot d'énergie."
             },
             { TypePowerUp.C_Blast_Normal,
                 "BLAST\nType : Consommable\nProvoque une explosion qui blesse les ennemis."
             },
             { TypePowerUp.C_Blast_Poison,
                 "POISON BLAST\nType : Consommable\nProvoque une explosion qui empoisonne les ennemis."
             },
             { TypePowerUp.C_Blast_Stun,
                 "STUN BLAST\nType : Consommable\nProvoque une explosion qui étourdit les ennemis."
             },
             { TypePowerUp.C_Blast_Chicken,
                 "CHICKEN BLAST\nType : Consommable\nProvoque une explosion qui transforme les ennemis en poulet."
             },
             { TypePowerUp.C_Blast_SlowDown,
                 "SLO-MO BLAST\nType : Consommable\nProvoque une explosion qui ralentit les ennemis."
             },
             { TypePowerUp.C_Invincibility,
                 "INVICIBILITY\nType : Consommable\nRend invincible pendant un laps de temps."
             },
             { TypePowerUp.C_Invincibility_Hurt,
                 "DEADLY INVICIBILITY\nType : Consommable\nRend invincible pendant un laps de temps et blesse les ennemis."
             },
             { TypePowerUp.C_Invincibility_SendBack,
                 "BOUNCY INVICIBILITY\nType : Consommable\nRend invincible pendant un laps de temps et renvoie des projectiles quand touché."
             },
             { TypePowerUp.G_TimeIncrease,
                 "GLIDE\nType : Passif - Cumulable\nAugmente la durée du vol plané."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_Normal,
                 "BLAST DROP\nType : Actif - Cumulable\nLargue une bombe qui blesse les ennemis pendant un vol plané."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_Poison,
                 "POISON BLAST DROP\nType : Actif - Cumulable\nLargue une bombe qui empoisonne les ennemis pendant un vol plané."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_Stun,
                 "STUN BLAST DROP\nType : Actif - Cumulable\nLargue une bombe qui étourdit les ennemis pendant un vol plané."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_Chicken,
                 "CHICKEN BLAST DROP\nType : Actif - Cumulable\nLargue une bombe qui transforme les ennemis en poulet pendant un vol plané."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_SlowDown,
                 "SLO-MO BLAST DROP\nType : Actif - Cumulable\nLargue une bombe qui ralentit les ennemis pendant un vol plané."
             },
             { TypePowerUp.G_OnPlace_Normal,
                 "BLAST FLOAT\nType : Actif - Cumulable\nLargue une bombe flottante qui blesse les ennemis pendant un vol plané."
             },
             { TypePowerUp.G_OnPlace_Poison,
                 "POISON BLAST FLOAT\nType : Actif - Cumulable\nLargue une bombe flottante qui empoisonne les ennemis pendant un vol plané."
             },
             { TypePowerUp.G_OnPlace_Stun,
                 "STUN BLAST FLOAT\nType : Actif - Cumulable\nLargue une bombe flottante qui étourdit les ennemis pendant un vol plané."
             },
             { TypePowerUp.G_OnPlace_Chicken,
                 "CHICKEN BLAST FLOAT\nType : Actif - Cumulable\nLargue une bombe flottante qui transforme les ennemis en poulet pendant un vol plané."
             },
             { TypePowerUp.G_OnPlace_SlowDown,
                 "SLO-MO BLAST FLOAT\nType : Actif - Cumulable\nLargue une bombe flottante qui ralentit les ennemis pendant un vol plané."
             },
             { TypePowerUp.M_Quick,
                 "QUICKENING\nType : Passif - Cumulable\nAugmente la vitesse de déplacement."
             },
             { TypePowerUp.S_Normal,
                 "SHIELD\nType : Actif - Cumulable\nDonne un bouclier de protection."
             },
             { TypePowerUp.S_Regen,
                 "REGEN SHIELD\nType : Actif - Cumulable\nDonne un bouclier de protection qui se régénère si cumulé."
             },
             { TypePowerUp.S_SendBack,
                 "BOUNCE SHIELD\nType : Actif - Cumulable\nDonne un bouclier de protection. Active, à sa disparition, une invincibilité et envoie des projectiles quand touché."
             },
             { TypePowerUp.S_Blast_Normal,
                 "BLAST SHIELD\nType : Actif - Cumulable\nDonne un bouclier de protection. Active, à sa disparition, une explosion qui blesse les ennemis."
             },
             { TypePowerUp.S_Blast_Poison,
                 "POISON BLAST SHIELD\nType : Actif - Cumulable\nDonne un bouclier de protection. Active, à sa disparition, une explosion qui empoisonne les ennemis."
             },
             { TypePowerUp.S_Blast_Stun,
                 "STUN BLAST SHIELD\nType : Actif - Cumulable\nDonne un bouclier de protection. Active, à sa disparition, une explosion qui étourdit les ennemis."
             },
             { TypePowerUp.S_Blast_Chicken,
                 "CHICKEN BLAST SHIELD\nType : Actif - Cumulable\nDonne un bouclier de protection. Active, à sa disparition, une explosion qui transforme les ennemis en poulet."
             },
             { TypePowerUp.S_Blast_SlowDown,
                 "SLO-MO BLAST SHIELD\nType : Actif - Cumulable\nDonne un bouclier de protection. Active, à sa disparition, une explosion qui rallentit les ennemis."
             }
        };

    /// <summary>
    /// The English power-up descriptions use the same TypePowerUp keys as the French map. Each
    /// value is three newline-separated parts: the name, a "Type:" line and the effect.
    /// GetTextPowerUp logs and returns an empty string for a type that has no entry in the chosen
    /// map.
    /// </summary>
    public static Dictionary<TypePowerUp, string> dicoText_PowerUp_English
        = new Dictionary<TypePowerUp, string>()
        {
             { TypePowerUp.A_Range,
                 "ATTACK RANGE\nType: Passive - Can stack\nIncreases fire range."
             },
             { TypePowerUp.A_Speed,
                 "ATTACK SPEED\nType: Passive - Can stack\nIncreases fire rate."
             },
             { TypePowerUp.A_Mirror,
                 "MIRROR ATTACK\nType: Passive\nDoubles the shot."
             },
             { TypePowerUp.A_Gust,
                 "BURST ATTACK\nType: Passive - Can stack\nIncreases the number of projectiles per shot."
             },
             { TypePowerUp.AT_Shuriken,
                 "SHURIKEN ATTACK\nType: Active\nShoots a shuriken that splits into smaller ones."
             },
             { TypePowerUp.AT_Wave,
                 "WAVE ATTACK\nType: Active\nShoots deadly ultrasound waves."
             },
             { TypePowerUp.AT_Laser,
                 "LASER ATTACK\nType: Active\nShoots a laser that can go through anything."
             },
             { TypePowerUp.C_Energy,
                 "ENERGY\nType: Consumable\nRestores an energy slot."
             },
             { TypePowerUp.C_Blast_Normal,
                 "BLAST\nType: Consumable\nA bomb dealing damage to nearby enemies."
             },
             { TypePowerUp.C_Blast_Poison,
                 "POISON BLAST\nType: Consumable\nA bomb poisoning nearby enemies."
             },
             { TypePowerUp.C_Blast_Stun,
                 "STUN BLAST\nType: Consumable\nA bomb stunning nearby enemies."
             },
             { TypePowerUp.C_Blast_Chicken,
                 "CHICKEN BLAST\nType: Consumable\nA bomb turning nearby enemies into chickens."
             },
             { TypePowerUp.C_Blast_SlowDown,
                 "SLO-MO BLAST\nType: Consumable\nA bomb slowing down nearby enemies."
             },
             { TypePowerUp.C_Invincibility,
                 "INVICIBILITY\nType: Consumable\nPhase out temporarily and become invincible."
             },
             { TypePowerUp.C_Invincibility_Hurt,
                 "DEADLY INVICIBILITY\nType: Consumable\nPhase out temporarily and become invincible, dealing damage to enemies."
             },
             { TypePowerUp.C_Invincibility_SendBack,
                 "BOUNCY INVICIBILITY\nType: Consumable\nPhase out temporarily and become invincible, bouncing back projectiles."
             },
             { TypePowerUp.G_TimeIncrease,
                 "GLIDE\nType: Passive - Can stack\nIncreases gliding distance."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_Normal,
                 "BLAST DROP\nType: Active\nWhen gliding, drops down a bomb dealing damage to nearby enemies."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_Poison,
                 "POISON BLAST DROP\nType: Active\nWhen gliding, drops down a bomb poisoning nearby enemies."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_Stun,
                 "STUN BLAST DROP\nType: Active\nWhen gliding, drops down a bomb stunning nearby enemies."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_Chicken,
                 "CHICKEN BLAST DROP\nType: Active\nWhen gliding, drops down a bomb turning nearby enemies into chickens."
             },
             { TypePowerUp.G_FallAndBlastWhenContact_SlowDown,
                 "SLO-MO BLAST DROP\nType: Active\nWhen gliding, drops down a bomb slowing down nearby enemies."
             },
             { TypePowerUp.G_OnPlace_Normal,
                 "BLAST FLOAT\nType: Active\nWhen gliding, drops a floating bomb dealing damage to nearby enemies."
             },
             { TypePowerUp.G_OnPlace_Poison,
                 "POISON BLAST FLOAT\nType: Active\nWhen gliding, drops a floating bomb poisoning nearby enemies."
             },
             { TypePowerUp.G_OnPlace_Stun,
                 "STUN BLAST FLOAT\nType: Active\nWhen gliding, drops a floating bomb stunning nearby enemies."
             },
             { TypePowerUp.G_OnPlace_Chicken,
                 "CHICKEN BLAST FLOAT\nType: Active\nWhen gliding, drops a floating bomb turning nearby enemies into chickens."
             },
             { TypePowerUp.G_OnPlace_SlowDown,
                 "SLO-MO BLAST FLOAT\nType: Active\nWhen gliding, drops a floating bomb slowing down nearby enemies."
             },
             { TypePowerUp.M_Quick,
                 "QUICKENING\nType: Passive - Can stack\nIncreases movement speed."
             },
             { TypePowerUp.S_Normal,
                 "SHIELD\nType: Active - Can stack\nGrants a protective shield."
             },
             { TypePowerUp.S_Regen,
                 "REGEN SHIELD\nType: Active - Can stack\nGrants a protective shield that regenerates when stacked."
             },
             { TypePowerUp.S_SendBack,
                 "BOUNCE SHIELD\nType: Active - Can stack\nGrants a protective shield bouncing back projectiles. Grants invincibilty when destroyed."
             },
             { TypePowerUp.S_Blast_Normal,
                 "BLAST SHIELD\nType: Active - Can stack\nGrants a protective shield. Explodes when destroyed, dealing damage to nearby enemies."
             },
             { TypePowerUp.S_Blast_Poison,
                 "POISON BLAST SHIELD\nType: Active - Can stack\nGrants a protective shield. Explodes when destroyed, poisoning nearby enemies."
             },
             { TypePowerUp.S_Blast_Stun,
                 "STUN BLAST SHIELD\nType: Active - Can stack\nGrants a protective shield. Explodes when destroyed stunning nearby enemies."
             },
             { TypePowerUp.S_Blast_Chicken,
                 "CHICKEN BLAST SHIELD\nType: Active - Can stack\nGrants a protective shield. Explodes when destroyed, turning nearby enemies into chickens."
             },
             { TypePowerUp.S_Blast_SlowDown,
                 "SLO-MO BLAST SHIELD\nType: Active - Can stack\nGrants a protective shield. Explodes when destroyed, slowing down nearby enemies."
             }
        };

    // Cinematic
    public static List<string> listCinematicIntro_French = new List<string>()
    {
        "La naissance d'un DragoDino était incroyablement rare.",
        "Mais l'heureux évènement tourna au drame quand l'œuf fut perdu.",
        "Bob, le père de l'œuf, ne pouvait pas rester les pattes croisées et partit le sauver.",
        "Après des jours de recherche, il arriva enfin aux abords d'une mystérieuse forêt.",
        "Un puissant signal émanait de la cîme d'un arbre géant, dominant la forêt.",
        "Déterminé à retrouver son enfant, il pénétra dans la forêt.",
        "Il ne se doutait pas de ce qui l'attendait..."
    };

    /// <summary>
    /// The English intro lines match the French list by position, seven each, and
    /// GetTextCinematicIntro reads them by index.
    /// </summary>
    public static List<string> listCinematicIntro_English = new List<string>()
    {
        "The birth of a DragoDino was extremely rare.",
        "Unfortunately, this happy event turned sour when the egg was lost.",
        "Bob, the father of the egg, could not stand idly by and left to retrieve it.",
        "After days of searching, he finally reached the outskirts of a mysterious forest.",
        "A powerful signal was emanating from the top of a giant tree, towering above the canopy.",
        "Determined to find his child, he walked into the woods.",
        "Little did he know what he was up against..."
    };

    /// <summary>
    /// The four French closing lines are read by GetTextCinematicEnd, one index at a time, from 0
    /// to 3.
    /// </summary>
    public static List<string> listCinematicEnd_French = new List<string>()
    {
        "Dans un rire déformé par la douleur, la Reine, blessée, se retire et promet qu'elle se vengera.",
        "Après un combat acharné contre tout le royaume, Bob et Lola y sont enfin arrivés. L'oeuf les attend à quelques pas.",
        "Ils découvrent à leur grande surprise qu'il s'agissait de l'œuf de Lola.",
        "Bob sait qu'il reste de l'espoir pour son œuf, et décide de repartir à sa recherche dans une nouvelle aventure."
    };

    /// <summary>
    /// The English closing lines have to stay in the same order and count as the French ones,
    /// because callers share one index for both languages.
    /// </summary>
    public static List<string> listCinematicEnd_English = new List<string>()
    {
        "In a maniacal laughter distorted by the pain, the Queen escapes, swearing she'll get her revenge one day.",
        "After a relentless struggle against the whole kingdom, Bob and Lola finally did it. They're only steps away from the egg now.",
        "The pair are surprised to discover that the egg was actually Lola's.",
        "Happy for his friend yet somewhat disappointed, Bob knows there's still hope for his egg and decides to go on a new adventure."
    };

    // Function
    public static void SetDefaultLanguage(bool isFrench)
    {
        // The stored value is 0 for French and 1 for English. PlayerPrefs only holds it in memory
        // until Unity writes prefs to disk (on PlayerPrefs.Save or a normal quit), and every
        // getter reads it back on its next call.
        PlayerPrefs.SetInt(KEY_DEFAULT_LANGUAGE, isFrench ? 0 : 1);
    }
    /// <summary>
    /// Any stored value other than 0 counts as English. With no key stored, PlayerPrefs.GetInt
    /// returns its default of 0, so French is the result until SetDefaultLanguage(false) has run.
    /// </summary>
    public static bool IsFrenchLanguage()
    {
        // Nothing is cached, so each getter does one PlayerPrefs read
        // (GetTextButtonControllerKeyBoard does one per chosen branch) and picks up a language
        // change straight away.
        return PlayerPrefs.GetInt(KEY_DEFAULT_LANGUAGE) == 0;
    }
    public static bool IsLanguageIsSetted()
    {
        // This reports whether a language was ever stored. IsFrenchLanguage cannot tell "French by
        // default" apart from "French chosen", and this can.
        return PlayerPrefs.HasKey(KEY_DEFAULT_LANGUAGE);
    }

    //Base
    public static string GetTextFromDifficulty(DifficultyMode difficulty)
    {
        // Only HARDCORE gets the hardcore label. Every other DifficultyMode value falls to the
        // default branch and reads as Normal/Normale.
        switch (difficulty)
        {
            case DifficultyMode.HARDCORE:
                {
                    // This is the same language choice as elsewhere: "Difficile" when French is
                    // stored or nothing is stored yet, and "Hardcore" otherwise.
                    return IsFrenchLanguage() ? FRENCH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_HARDCORE : ENGLISH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_HARDCORE;
                }
            default:
                {
                    // The default branch also covers values that are not named members of the
                    // enum, because a switch on an enum accepts any cast integer.
                    return IsFrenchLanguage() ? FRENCH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_NORMAL : ENGLISH_LANGUAGE_GLOBALE_TEXT_DIFFICULTY_NORMAL;
                }
        }
    }

    public static string GetTextDifficultyTitle()
    {
        // The label ends with " : " so the caller can append the text from GetTextFromDifficulty
        // straight after it, for example "Difficulty : Normal".
        return IsFrenchLanguage() ? "Difficulté : " : "Difficulty : ";
    }
    //MainMenu

    public static string GetTextPopUpMainMenu(int index)
    {
        // The list is picked from the stored language each call. Index 0 is the question and 1 and
        // 2 are the confirm and cancel buttons.
        List<string> liste = IsFrenchLanguage() ? listPopUpMainMenu_French : listPopUpMainMenu_English;
        // Only the upper bound is tested. Index 3 on the three-entry list fails the test and goes
        // on to the log, while a negative index passes and reaches the indexer, which throws
        // ArgumentOutOfRangeException. The null test only matters if the public field has been
        // reassigned.
        if (liste != null && liste.Count > index)
        {
            return liste[index];

        }
        // An index that is too large is logged to the Unity console instead of throwing, and the
        // caller gets an empty string to display.
        Debug.LogError("No Text Pop up for : " + index);
        return string.Empty;
    }

    public static string GetSaveText()
    {
        // "SAUVEGARDE" when French is stored or no language is stored yet, and "SAVE" otherwise.
        return IsFrenchLanguage() ? FRENCH_LANGUAGE_CAMPAIGN_SLOT_FULL : ENGLISH_LANGUAGE_CAMPAIGN_SLOT_FULL;

    }
    public static string GetSaveTextEmpty()
    {
        // This is the label for a slot without a save: "VIDE" or "EMPTY".
        return IsFrenchLanguage() ? FRENCH_LANGUAGE_CAMPAIGN_SLOT_EMPTY : ENGLISH_LANGUAGE_CAMPAIGN_SLOT_EMPTY;

    }
    public static string GetTextTimeSaveMainMenu()
    {
        // Like the other save-slot labels, this one ends with " : " so the caller can append the
        // value.
        return IsFrenchLanguage() ? "Temps : " : "Time : ";
    }
    public static string GetTextCurrentLevelSaveMainMenu()
    {
        // French "Niveau" and English "Stage" name the same thing, the level saved in a slot.
        return IsFrenchLanguage() ? "Niveau : " : "Stage : ";
    }
    public static string GetTimeText()
    {
        // This is the best-time label, not the current-time label returned by
        // GetTextTimeSaveMainMenu.
        return IsFrenchLanguage() ? "Meilleur Temps : " : "Best Time : ";
    }
    public static string GetEmptyCampagneText()
    {
        // The call-to-action text for a slot without a campaign. Its strings are written inline
        // rather than as const pairs.
        return IsFrenchLanguage() ? "Démarrer Campagne" : "Start Campaign";
    }
    //Galery
    public static string GetTextIndexGalery(int index)
    {
        // The number is joined to a fixed denominator, so 3 gives "3 / 10". No range is checked: 0
        // gives "0 / 10" and 12 gives "12 / 10". The 10 matches the ten entries in each story
        // dictionary.
        return index + " / 10";
    }

    //LevelMenu

    public static string GetNameLevel(LevelMenuButton level)
    {
        // The map is chosen from the stored language. French is used when no language is stored
        // yet.
        Dictionary<LevelMenuButton, string> dico = IsFrenchLanguage() ? dicoNameLevelFrench : dicoNameLevelEnglish;
        // The key is checked before indexing, because the Dictionary indexer throws
        // KeyNotFoundException for a missing key.
        if (dico.ContainsKey(level))
        {
            return dico[level];
        }
        // Unlike the other lookups, a miss here is not logged. The method returns the enum
        // member's name, "None", which is the same in both languages.
        return LevelMenuButton.None.ToString();
    }
    public static string GetTextPopUpLevelMenu(LevelMenuState currentState, int index)
    {
        // The lookup takes two steps: the language picks the map and currentState picks a
        // three-entry list. For example, (PopUpQuitCampaign, 1) returns "CONFIRMER" or "CONFIRM".
        Dictionary<LevelMenuState, List<string>> dico = IsFrenchLanguage() ? dicoTextPopUpFrench : dicoTextPopUpEnglish;
        if (dico.ContainsKey(currentState))
        {
            // Only the state key is checked. An index outside 0 to 2 on a listed state reaches the
            // List indexer, which throws ArgumentOutOfRangeException instead of logging.
            return dico[currentState][index];
        }
        // A state with no pop-up, such as any LevelMenuState not listed in the maps, ends here
        // with a logged error and an empty string.
        Debug.LogError("No Text Pop up for : " + currentState);
        return string.Empty;
    }
    public static string GetTextStory(bool isFrench, LevelMenuButton index)
    {
        // The language comes from the isFrench argument, not from PlayerPrefs, so the caller
        // decides which language to use and the stored setting is ignored here.
        Dictionary<LevelMenuButton, string> dico = isFrench ? dicoStoryGaleryFrench : dicoStoryGaleryEnglish;
        // For example, Top_Hidden returns the last page in either language. Any button without a
        // page logs the button name and returns an empty string.
        if (dico.ContainsKey(index))
        {
            return dico[index];
        }
        Debug.LogError("No Text Pop up for : " + index);
        return string.Empty;
    }
    public static string GetTextPopUp_EndGame(UnlockEvent unlockEvent)
    {
        // The map is chosen from the stored language. The five unlock events each map to a single
        // message, and some messages contain an embedded newline.
        Dictionary<UnlockEvent, string> dico = IsFrenchLanguage() ? dicoText_EndGame_PopUpFrench : dicoText_EndGame_PopUpEnglish;
        if (dico.ContainsKey(unlockEvent))
        {
            // A checkpoint event returns "Checkpoint reached!" in English or "Vous avez atteint un
            // checkpoint !" in French.
            return dico[unlockEvent];
        }
        Debug.LogError("No Text Pop up for : " + unlockEvent);
        return string.Empty;
    }

    public static string GetTextTimeLevel_EndGame()
    {
        // The four end-of-level labels (level time, level record, campaign time, campaign record)
        // each end with " : " so the caller can append a formatted time.
        return IsFrenchLanguage() ? "Temps Niveau : " : "Stage time : ";
    }
    public static string GetTextRecordLevel_EndGame()
    {
        return IsFrenchLanguage() ? "Record Niveau : " : "Stage best : ";
    }
    public static string GetTextTimeCampaign_EndGame()
    {
        // Campaign totals use their own labels, separate from the level ones above.
        return IsFrenchLanguage() ? "Temps Campagne : " : "Campaign Time : ";
    }
    public static string GetTextRecordCampaign_EndGame()
    {
        return IsFrenchLanguage() ? "Record Campagne : " : "Campaign Record : ";
    }
    public static string GetTextContinueButton()
    {
        // This is the same CONTINUE pair that the launch-campaign pop-up uses as its first button.
        return IsFrenchLanguage() ? FRENCH_LANGUAGE_GLOBALE_TEXT_CONTINUE : ENGLISH_LANGUAGE_GLOBALE_TEXT_CONTINUE;
    }

    //Pause
    public static string GetTextButtonControllerKeyBoard(bool isController)
    {
        // The outer condition picks the device and each inner condition picks the language. For
        // example, isController = false with French stored gives "CLAVIER", and isController =
        // true with English stored gives "CONTROLLER".
        return isController ? IsFrenchLanguage() ? FRENCH_LANGUAGE_GLOBALE_TEXT_CONTROLLER : ENGLISH_LANGUAGE_GLOBALE_TEXT_CONTROLLER : IsFrenchLanguage() ? FRENCH_LANGUAGE_GLOBALE_TEXT_KEYBOARD : ENGLISH_LANGUAGE_GLOBALE_TEXT_KEYBOARD;
    }
    public static string GetTextPopUp_PauseGame(UIButtonEvent buttonCmd, int index)
    {
        // The pause pop-ups use the same message, confirm, cancel layout as the level-menu ones,
        // at indices 0, 1 and 2.
        Dictionary<UIButtonEvent, List<string>> dico = IsFrenchLanguage() ? dicoText_PauseGame_PopUpFrench : dicoText_PauseGame_PopUpEnglish;
        if (dico.ContainsKey(buttonCmd))
        {
            // As in the level-menu lookup, only the key is tested. Index 3 on Retry throws from
            // the List indexer instead of logging.
            return dico[buttonCmd][index];
        }
        // Any button event other than Retry and MainMenu ends here.
        Debug.LogError("No Text Pop up for : " + buttonCmd);
        return string.Empty;
    }

    public static string GetTextPowerUpTipsButton(bool enable)
    {
        if (enable)
        {
            // true gives the ENABLE wording and false gives the DISABLE wording. The language
            // check happens separately in each branch.
            return IsFrenchLanguage() ? FRENCH_MENU_PAUSE_POWERUP_TIPS_ENABLE : ENGLISH_MENU_PAUSE_POWERUP_TIPS_ENABLE;
        }
        else
        {
            return IsFrenchLanguage() ? FRENCH_MENU_PAUSE_POWERUP_TIPS_DISABLE : ENGLISH_MENU_PAUSE_POWERUP_TIPS_DISABLE;
        }
    }
    public static string GetTextShowChrono(bool enable)
    {
        if (enable)
        {
            // This is the timer equivalent of the power-up tips toggle: "TIMER ACTIVÉ"/"TIMER
            // ENABLE" when enable is true.
            return IsFrenchLanguage() ? FRENCH_MENU_PAUSE_TIMER_ENABLE : ENGLISH_MENU_PAUSE_TIMER_ENABLE;
        }
        else
        {
            return IsFrenchLanguage() ? FRENCH_MENU_PAUSE_TIMER_DISABLE : ENGLISH_MENU_PAUSE_TIMER_DISABLE;
        }
    }
    public static string GetTextReMapKey_PauseGame(ReMapKey buttonCmd)
    {
        // The map is chosen from the stored language. Both maps have the same twelve ReMapKey
        // entries.
        Dictionary<ReMapKey, string> dico = IsFrenchLanguage() ? dicoText_ReMapKey_French : dicoText_ReMapKey_English;
        if (dico.ContainsKey(buttonCmd))
        {
            return dico[buttonCmd];
        }
        // A ReMapKey value with no entry logs an error naming the key and returns an empty string.
        Debug.LogError("No Text ReMapKey for : " + buttonCmd);
        return string.Empty;
    }

    //Tuto

    public static string GetTextTuto(int index, bool isFrench)
    {
        // Like the story lookup, this takes isFrench from the caller instead of PlayerPrefs.
        List<string> liste = isFrench ? listTuto_French : listTuto_English;
        // The valid range is 0 to 20 for either list. Index 21 fails the test and is logged. A
        // negative index passes the test and throws from the indexer.
        if (liste != null && liste.Count > index)
        {
            return liste[index];

        }
        Debug.LogError("No Text Pop up for : " + index);
        return string.Empty;
    }

    //Mercant
    public static string GetTextMercant(int index, bool isFrench)
    {
        // The language comes from the argument. Index 0 is the greeting and 1 to 3 are the shop
        // descriptions.
        List<string> liste = isFrench ? listMercant_French : listMercant_English;
        // Index 4 or more on the four-entry list is logged and returns an empty string.
        if (liste != null && liste.Count > index)
        {
            return liste[index];

        }
        Debug.LogError("No Text Pop up for : " + index);
        return string.Empty;
    }

    //PowerUp
    public static string GetTextPowerUp(TypePowerUp typePowerUp, bool isFrench)
    {
        // The language comes from the argument. The returned string holds three lines (name, type
        // and effect) that the caller shows as one block.
        Dictionary<TypePowerUp, string> dico = isFrench ? dicoText_PowerUp_French : dicoText_PowerUp_English;
        // A TypePowerUp value that is missing from the chosen map logs the type's name and returns
        // an empty string.
        if (dico.ContainsKey(typePowerUp))
        {
            return dico[typePowerUp];
        }
        Debug.LogError("No Text Pop up for : " + typePowerUp);
        return string.Empty;
    }

    //Cinematic
    public static string GetTextCinematicIntro(int index, bool isFrench)
    {
        // The language comes from the argument. The valid indices are 0 to 6, one per intro line.
        List<string> liste = isFrench ? listCinematicIntro_French : listCinematicIntro_English;
        // Stepping past the last intro line, at index 7, is logged and gives an empty string
        // rather than an exception.
        if (liste != null && liste.Count > index)
        {
            return liste[index];

        }
        Debug.LogError("No Text Pop up for : " + index);
        return string.Empty;
    }
    public static string GetTextCinematicEnd(int index, bool isFrench)
    {
        // The language comes from the argument. The closing lines use indices 0 to 3, so index 4
        // logs and returns an empty string.
        List<string> liste = isFrench ? listCinematicEnd_French : listCinematicEnd_English;
        if (liste != null && liste.Count > index)
        {
            return liste[index];

        }
        Debug.LogError("No Text Pop up for : " + index);
        return string.Empty;
    }
}
