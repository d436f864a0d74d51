/*
 * Checks that each screen's text holder and the GlobalText lookups produce text in both French and
 * English. Screen builds a holder of the given type with one Text child per public Text field, so
 * SetLanguage has a target for every field; Texts reads back what was written. The first theory
 * compares chosen labels with literals or with GlobalText results, then requires that no wired
 * Text is left blank. The second sets GlobalText's language directly and requires lookups over
 * whole enums and index ranges to return text.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TextTests : GameTest
{
    // A screen's text holder with a Text child for each of its Text fields, as the scene wires them.
    static T Screen<T>() where T : MonoBehaviour
    {
        T holder = new GameObject(typeof(T).Name).AddComponent<T>();
        // Only public fields whose declared type is exactly Text are wired; any other field stays
        // unset.
        foreach (FieldInfo field in typeof(T).GetFields().Where(f => f.FieldType == typeof(Text)))
        {
            GameObject child = new GameObject(field.Name, typeof(Text));
            // The field receives the child's Text, so whatever SetLanguage writes lands on an
            // object that Texts can find under the holder.
            child.transform.SetParent(holder.transform);
            field.SetValue(holder, child.GetComponent<Text>());
        }
        return holder;
    }

    /// <summary>
    /// By default GetComponentsInChildren also searches the holder itself and skips inactive
    /// objects.
    /// </summary>
    static string[] Texts(MonoBehaviour holder) { return holder.GetComponentsInChildren<Text>().Select(t => t.text).ToArray(); }

    [Theory]
    [InlineData(true, "COMMENCER", "SON 7/10", "MODE LIBRE", "RECOMMENCER")]
    [InlineData(false, "START", "SOUND 7/10", "FREE MODE", "RETRY")]
    public void EachScreenFillsItsTextsInTheLanguage(bool isFrench, string start, string sound, string freeMode, string retry)
    {
        // The sound button reads this stored default volume of 7, which gives SON 7/10 or SOUND
        // 7/10.
        PlayerPrefs.SetInt(MainMenu.KEY_DEFAULT_SOUND, 7);
        TextMainMenu mainMenu = Screen<TextMainMenu>();
        TextLevelMenu levelMenu = Screen<TextLevelMenu>();
        TextInGame inGame = Screen<TextInGame>();
        mainMenu.SetLanguage(isFrench);
        levelMenu.SetLanguage(isFrench);
        inGame.SetLanguage(isFrench);

        Assert.Equal(start, mainMenu.buttonMenuStart.text);
        Assert.Equal(sound, mainMenu.buttonSound.text);
        Assert.Equal(freeMode, levelMenu.freeMode.text);
        Assert.Equal(GlobalText.GetTextStory(isFrench, LevelMenuButton.Top_Hidden), levelMenu.story10.text);
        Assert.Equal(retry, inGame.buttonMenuRetry.text);
        Assert.Equal(GlobalText.GetTextPowerUp(TypePowerUp.S_Blast_SlowDown, isFrench), inGame.shieldBlastSlowDown.text);
        Assert.Equal(GlobalText.GetTextTuto(20, isFrench), inGame.stepTutoPWS_T2.text);
        foreach (MonoBehaviour screen in new MonoBehaviour[] { mainMenu, levelMenu, inGame })
            Assert.DoesNotContain(string.Empty, Texts(screen));
        Assert.DoesNotContain("Error", log.ToString());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EveryKeyTheMenusAndViewsLookUpHasItsText(bool isFrench)
    {
        GlobalText.SetDefaultLanguage(isFrench);
        Assert.Equal(isFrench, GlobalText.IsFrenchLanguage());
        foreach (LevelMenuState state in Enum.GetValues(typeof(LevelMenuState)).Cast<LevelMenuState>().Where(s => s.ToString().StartsWith("PopUp")))
            for (int i = 0; i < 3; i++) Assert.NotEmpty(GlobalText.GetTextPopUpLevelMenu(state, i));
        foreach (UIButtonEvent button in new[] { UIButtonEvent.Retry, UIButtonEvent.MainMenu })
            for (int i = 0; i < 3; i++) Assert.NotEmpty(GlobalText.GetTextPopUp_PauseGame(button, i));
        // The first declared ReMapKey value is skipped; every later value must have remap text.
        foreach (ReMapKey key in Enum.GetValues(typeof(ReMapKey)).Cast<ReMapKey>().Skip(1))
            Assert.NotEmpty(GlobalText.GetTextReMapKey_PauseGame(key));
        foreach (UnlockEvent unlock in new[] { UnlockEvent.UnlockCheckPoint, UnlockEvent.UnlockRalph, UnlockEvent.UnlockTank, UnlockEvent.UnlockStory, UnlockEvent.UnlockHiddenLevel })
            Assert.NotEmpty(GlobalText.GetTextPopUp_EndGame(unlock));
        // Only level buttons whose names contain an underscore, such as Bottom_3, are checked, and
        // none may fall back to the name None.
        foreach (LevelMenuButton level in Enum.GetValues(typeof(LevelMenuButton)).Cast<LevelMenuButton>().Where(l => l.ToString().Contains("_")))
            Assert.NotEqual("None", GlobalText.GetNameLevel(level));
        for (int i = 0; i < 7; i++) Assert.NotEmpty(GlobalText.GetTextCinematicIntro(i, isFrench));
        for (int i = 0; i < 4; i++) Assert.NotEmpty(GlobalText.GetTextCinematicEnd(i, isFrench));
        for (int i = 0; i < 4; i++) Assert.NotEmpty(GlobalText.GetTextMercant(i, isFrench));
        for (int i = 0; i < 3; i++) Assert.NotEmpty(GlobalText.GetTextPopUpMainMenu(i));
        Assert.Equal(isFrench ? "Difficile" : "Hardcore", GlobalText.GetTextFromDifficulty(DifficultyMode.HARDCORE));
        Assert.Equal(isFrench ? "MANETTE" : "CONTROLLER", GlobalText.GetTextButtonControllerKeyBoard(true));
        Assert.DoesNotContain("Error", log.ToString());
    }
}
