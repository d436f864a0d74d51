/*
 * Sets each in-game UI label this component references (game over, pause, command list, level end,
 * tutorial, merchant, power-up descriptions and key remapping) to French or English when
 * SetLanguage is called with the language flag. Short labels are chosen inline with a ternary on
 * isFrench. Longer texts come from GlobalText: tutorial and merchant strings by integer index, and
 * power-up descriptions by TypePowerUp value. The class keeps no state beyond the Text references
 * set in the Inspector, so calling SetLanguage again overwrites every label with the other
 * language.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only Inspector-assigned Text references; the Header attributes below group them in the
/// Inspector and do not change behaviour.
/// </summary>
public class TextInGame : MonoBehaviour
{
    [Header("GameOver Menu")]
    public Text buttonGOContinue, buttonDIEContinue, buttonDIEMainMenu;

    [Header("Pause Menu")]
    public Text buttonMenuContinue, buttonMenuCommand, buttonMenuRetry, buttonMenuMainMenu;

    [Header("Command Menu")]
    public Text buttonCommandBack, commandMove, commandCrouch, commandDown, commandJump, commandRun, commandPWJ, commandInteract, commandFire, commandGlide, commandBomber, commandPWS, commandUsePWUP;
    /// <summary>
    /// A second set of command labels, parallel to the one above; SetLanguage writes the same
    /// string into each pair, so wording changes must be made in both places.
    /// </summary>
    public Text keyBoardCommandMove, keyBoardCommandCrouch, keyBoardCommandDown, keyBoardCommandJump, keyBoardCommandRun, keyBoardCommandPWJ, keyBoardCommandInteract, keyBoardCommandFire, keyBoardCommandGlide, keyBoardCommandBomber, keyBoardCommandPWS, keyBoardCommandUsePWUP;

    [Header("End Menu")]
    public Text levelEnded, endedButton;

    /// <summary>
    /// The code does not use the step numbers in these names; SetLanguage maps the fields, in
    /// declaration order, to GetTextTuto indices 0 to 20.
    /// </summary>
    [Header("Tutorial")]
    public Text startStepTuto, 
        stepTuto0_1, stepTuto0_1_C, stepTuto0_1_K, 
        stepTuto0_2_T1, stepTuto0_2_T2, 
        stepTuto1_T1, stepTuto1_T2, 
        stepTuto2_T1, stepTuto2_T2, stepTuto2_T3,
        stepTuto3_1_T1, stepTuto3_1_T2,
        stepTuto3_2_T1, stepTuto3_2_T2,
        stepTuto3_3_T1, stepTuto3_3_T2, stepTuto3_3_T3, stepTuto3_3_T4,
        stepTutoPWS_T1, stepTutoPWS_T2;

    [Header("Mercant Item")]
    public Text mercant, itemPWA, itemEnergy, inventorySlot;

    [Header("Power Up Attack")]
    public Text aRange, aSpeed, aMirror, aGust;
    public Text atShuriken, atWave, atLaser;

    [Header("Power Up Consummable")]
    public Text cEnergy, cBlastNormal, cBlastPoison, cBlastStun, cBlastChicken, cBlastSlowDown, cInvincibility, cInvincibilityHurt, cInvincibilitySendBack;

    [Header("Power Up Glide")]
    public Text glideTime, gFallBlastNormal, gFallBlastPoison, gFallBlastStun, gFallBlastChicken, gFallBlastSlowDown, gStayBlastNormal, gStayBlastPoison, gStayBlastStun, gStayBlastChicken, gStayBlastSlowDown;

    [Header("Move")]
    public Text quick;

    [Header("Power Up Shield")]
    public Text shieldNormal, shieldRegenNormal, shieldSendBackNormal, shieldBlastNormal, shieldBlastPoison, shieldBlastStun, shieldBlastChicken, shieldBlastSlowDown;

    [Header("Power Up Re Map")]
    public Text backButton, defaultButton, textPushAKey;

    /// <summary>
    /// Overwrites the text of each referenced label for the chosen language: true selects French,
    /// false English. No reference is checked for null, so every field must be assigned in the
    /// Inspector first. An unassigned field throws when its text is set, which stops the method
    /// there and leaves the labels after it in the previous language.
    /// </summary>
    public void SetLanguage(bool isFrench)
    {
        // Game Over
        buttonGOContinue.text = isFrench ? "CONTINUER" : "RESUME";
        buttonDIEContinue.text = isFrench ? "CONTINUER" : "CONTINUE";
        buttonDIEMainMenu.text = isFrench ? "MENU PRINCIPAL" : "MAIN MENU";

        // Pause Menu
        buttonMenuContinue.text = isFrench ? "CONTINUER" : "CONTINUE";
        buttonMenuCommand.text = isFrench ? "COMMANDES" : "COMMAND";
        buttonMenuRetry.text = isFrench ? "RECOMMENCER" : "RETRY";
        buttonMenuMainMenu.text = isFrench ? "MENU PRINCIPAL" : "MAIN MENU";

        // CommandeMenu
        buttonCommandBack.text = isFrench ? "RETOUR" : "BACK";

        commandMove.text = isFrench ? "SE DÉPLACER" : "MOVE";
        commandCrouch.text = isFrench ? "SE BAISSER" : "CROUCH";
        commandDown.text = isFrench ? "DESCENDRE" : "GO DOWN";
        commandJump.text = isFrench ? "SAUTER" : "JUMP";
        commandRun.text = isFrench ? "COURIR" : "RUN";
        // Both branches give the same string, so this label does not change with the language.
        commandPWJ.text = isFrench ? "POWER JUMP" : "POWER JUMP";
        commandInteract.text = isFrench ? "INTÉRAGIR" : "INTERACT";
        // The embedded newline splits the label over two lines, the second naming the held variant
        // of the action.
        commandFire.text = isFrench ? "TIRER\nPOWER ATTACK (MAINTENIR)" : "FIRE\nPOWER ATTACK (HOLD)";
        commandGlide.text = isFrench ? "PLANER (MAINTENIR)" : "GLIDE (HOLD)";
        commandBomber.text = isFrench ? "TIRER VERS LE BAS" : "SHOOT BELOW";
        commandPWS.text = isFrench ? "POWER SEED" : "POWER SEED";
        commandUsePWUP.text = isFrench ? "UTILISER POWER UP" : "USE POWER UP";

        // These labels map one to one onto the command block above and get identical strings; for
        // example, keyBoardCommandJump gets SAUTER or JUMP exactly as commandJump does.
        keyBoardCommandMove.text = isFrench ? "SE DÉPLACER" : "MOVE";
        keyBoardCommandCrouch.text = isFrench ? "SE BAISSER" : "CROUCH";
        keyBoardCommandDown.text = isFrench ? "DESCENDRE" : "GO DOWN";
        keyBoardCommandJump.text = isFrench ? "SAUTER" : "JUMP";
        keyBoardCommandRun.text = isFrench ? "COURIR" : "RUN";
        keyBoardCommandPWJ.text = isFrench ? "POWER JUMP" : "POWER JUMP";
        keyBoardCommandInteract.text = isFrench ? "INTÉRAGIR" : "INTERACT";
        keyBoardCommandFire.text = isFrench ? "TIRER\nPOWER ATTACK (MAINTENIR)" : "FIRE\nPOWER ATTACK (HOLD)";
        keyBoardCommandGlide.text = isFrench ? "PLANER (MAINTENIR)" : "GLIDE (HOLD)";
        keyBoardCommandBomber.text = isFrench ? "TIRER VERS LE BAS" : "SHOOT BELOW";
        keyBoardCommandPWS.text = isFrench ? "POWER SEED" : "POWER SEED";
        keyBoardCommandUsePWUP.text = isFrench ? "UTILISER POWER UP" : "USE POWER UP";

        // Level Ended
        levelEnded.text = isFrench ? "NIVEAU RÉUSSI !" : "STAGE COMPLETED!";
        endedButton.text = isFrench ? "CONTINUER" : "CONTINUE";

        // Tutorial
        startStepTuto.text = GlobalText.GetTextTuto(0, isFrench);

        // Tutorial texts come from GlobalText by a running index: startStepTuto took 0, and the
        // steps continue from 1 up to 20 for stepTutoPWS_T2. A new tutorial label needs its own
        // index in GlobalText, and the numbers here must keep matching it.
        stepTuto0_1.text = GlobalText.GetTextTuto(1, isFrench);
        stepTuto0_1_C.text = GlobalText.GetTextTuto(2, isFrench);
        stepTuto0_1_K.text = GlobalText.GetTextTuto(3, isFrench);

        stepTuto0_2_T1.text = GlobalText.GetTextTuto(4, isFrench);
        stepTuto0_2_T2.text = GlobalText.GetTextTuto(5, isFrench);

        stepTuto1_T1.text = GlobalText.GetTextTuto(6, isFrench);
        stepTuto1_T2.text = GlobalText.GetTextTuto(7, isFrench);

        stepTuto2_T1.text = GlobalText.GetTextTuto(8, isFrench);
        stepTuto2_T2.text = GlobalText.GetTextTuto(9, isFrench);
        stepTuto2_T3.text = GlobalText.GetTextTuto(10, isFrench);

        stepTuto3_1_T1.text = GlobalText.GetTextTuto(11, isFrench);
        stepTuto3_1_T2.text = GlobalText.GetTextTuto(12, isFrench);

        stepTuto3_2_T1.text = GlobalText.GetTextTuto(13, isFrench);
        stepTuto3_2_T2.text = GlobalText.GetTextTuto(14, isFrench);

        stepTuto3_3_T1.text = GlobalText.GetTextTuto(15, isFrench);
        stepTuto3_3_T2.text = GlobalText.GetTextTuto(16, isFrench);
        stepTuto3_3_T3.text = GlobalText.GetTextTuto(17, isFrench);
        stepTuto3_3_T4.text = GlobalText.GetTextTuto(18, isFrench);

        stepTutoPWS_T1.text = GlobalText.GetTextTuto(19, isFrench);
        stepTutoPWS_T2.text = GlobalText.GetTextTuto(20, isFrench);

        // Mercant Item
        mercant.text = GlobalText.GetTextMercant(0, isFrench);
        // Merchant texts use a separate index range in GetTextMercant: 0 for the merchant label,
        // then 1 to 3 for the two items and the inventory slot.
        itemPWA.text = GlobalText.GetTextMercant(1, isFrench);
        itemEnergy.text = GlobalText.GetTextMercant(2, isFrench);
        inventorySlot.text = GlobalText.GetTextMercant(3, isFrench);

        // Power Up Attack
        aRange.text = GlobalText.GetTextPowerUp(TypePowerUp.A_Range, isFrench);
        // Power-up descriptions are looked up by TypePowerUp member, not by position, so
        // reordering these lines changes nothing; each field only needs its matching enum value.
        aSpeed.text = GlobalText.GetTextPowerUp(TypePowerUp.A_Speed, isFrench);
        aMirror.text = GlobalText.GetTextPowerUp(TypePowerUp.A_Mirror, isFrench);
        aGust.text = GlobalText.GetTextPowerUp(TypePowerUp.A_Gust, isFrench);
        atShuriken.text = GlobalText.GetTextPowerUp(TypePowerUp.AT_Shuriken, isFrench);
        atWave.text = GlobalText.GetTextPowerUp(TypePowerUp.AT_Wave, isFrench);
        atLaser.text = GlobalText.GetTextPowerUp(TypePowerUp.AT_Laser, isFrench);

        // Power Up Consummable
        cEnergy.text = GlobalText.GetTextPowerUp(TypePowerUp.C_Energy, isFrench);
        cBlastNormal.text = GlobalText.GetTextPowerUp(TypePowerUp.C_Blast_Normal, isFrench);
        cBlastPoison.text = GlobalText.GetTextPowerUp(TypePowerUp.C_Blast_Poison, isFrench);
        cBlastStun.text = GlobalText.GetTextPowerUp(TypePowerUp.C_Blast_Stun, isFrench);
        cBlastChicken.text = GlobalText.GetTextPowerUp(TypePowerUp.C_Blast_Chicken, isFrench);
        cBlastSlowDown.text = GlobalText.GetTextPowerUp(TypePowerUp.C_Blast_SlowDown, isFrench);
        cInvincibility.text = GlobalText.GetTextPowerUp(TypePowerUp.C_Invincibility, isFrench);
        cInvincibilityHurt.text = GlobalText.GetTextPowerUp(TypePowerUp.C_Invincibility_Hurt, isFrench);
        cInvincibilitySendBack.text = GlobalText.GetTextPowerUp(TypePowerUp.C_Invincibility_SendBack, isFrench);

        // Power Up Glide
        glideTime.text = GlobalText.GetTextPowerUp(TypePowerUp.G_TimeIncrease, isFrench);
        // The gFall and gStay fields pair with the enum families G_FallAndBlastWhenContact and
        // G_OnPlace, with the same five effect variants in each.
        gFallBlastNormal.text = GlobalText.GetTextPowerUp(TypePowerUp.G_FallAndBlastWhenContact_Normal, isFrench);
        gFallBlastPoison.text = GlobalText.GetTextPowerUp(TypePowerUp.G_FallAndBlastWhenContact_Poison, isFrench);
        gFallBlastStun.text = GlobalText.GetTextPowerUp(TypePowerUp.G_FallAndBlastWhenContact_Stun, isFrench);
        gFallBlastChicken.text = GlobalText.GetTextPowerUp(TypePowerUp.G_FallAndBlastWhenContact_Chicken, isFrench);
        gFallBlastSlowDown.text = GlobalText.GetTextPowerUp(TypePowerUp.G_FallAndBlastWhenContact_SlowDown, isFrench);
        gStayBlastNormal.text = GlobalText.GetTextPowerUp(TypePowerUp.G_OnPlace_Normal, isFrench);
        gStayBlastPoison.text = GlobalText.GetTextPowerUp(TypePowerUp.G_OnPlace_Poison, isFrench);
        gStayBlastStun.text = GlobalText.GetTextPowerUp(TypePowerUp.G_OnPlace_Stun, isFrench);
        gStayBlastChicken.text = GlobalText.GetTextPowerUp(TypePowerUp.G_OnPlace_Chicken, isFrench);
        gStayBlastSlowDown.text = GlobalText.GetTextPowerUp(TypePowerUp.G_OnPlace_SlowDown, isFrench);

        // Move
        quick.text = GlobalText.GetTextPowerUp(TypePowerUp.M_Quick, isFrench);

        // Power Up Shield
        shieldNormal.text = GlobalText.GetTextPowerUp(TypePowerUp.S_Normal, isFrench);
        // The field names end in Normal for regen and send-back, but the enum values are S_Regen
        // and S_SendBack, with no variant suffix.
        shieldRegenNormal.text = GlobalText.GetTextPowerUp(TypePowerUp.S_Regen, isFrench);
        shieldSendBackNormal.text = GlobalText.GetTextPowerUp(TypePowerUp.S_SendBack, isFrench);
        shieldBlastNormal.text = GlobalText.GetTextPowerUp(TypePowerUp.S_Blast_Normal, isFrench);
        shieldBlastPoison.text = GlobalText.GetTextPowerUp(TypePowerUp.S_Blast_Poison, isFrench);
        shieldBlastStun.text = GlobalText.GetTextPowerUp(TypePowerUp.S_Blast_Stun, isFrench);
        shieldBlastChicken.text = GlobalText.GetTextPowerUp(TypePowerUp.S_Blast_Chicken, isFrench);
        shieldBlastSlowDown.text = GlobalText.GetTextPowerUp(TypePowerUp.S_Blast_SlowDown, isFrench);

        // Power Up Re Map
        backButton.text = isFrench ? "RETOUR" : "BACK";
        // The remap screen's labels go back to inline ternaries; textPushAKey holds the prompt
        // asking for a key press.
        defaultButton.text = isFrench ? "DÉFAUT" : "DEFAULT";
        textPushAKey.text = isFrench ? "APPUYER SUR UNE TOUCHE" : "PUSH A KEY";
    }
}
